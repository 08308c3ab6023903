// Stand-in for Unity's engine: scene loading; the host registers how each scene is built in Engine.Scenes.
namespace UnityEngine.SceneManagement;

/// <summary>
/// Only the name here; Unity's Scene also has path, build index.
/// </summary>
public struct Scene
{
    public string name;
}

public static class SceneManager
{
    public static void LoadScene(string sceneName) => Engine.Load = sceneName;

    public static Scene GetActiveScene() => new Scene { name = Engine.Scene };
}
