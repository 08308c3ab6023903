/*
 * On every scene change, instances sort themselves out by name so one detached, DontDestroyOnLoad
 * music object survives and the other copies are destroyed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MusicPersist : MonoBehaviour
{
    private string LevelName;

    void Check()
    {
        if (!GameObject.Find("PersistMusic"))
        {
            name = "PersistMusicT";
            transform.parent = null;
            DontDestroyOnLoad(gameObject);
        }

        if (name == "PersistMusic")
        {
            // A surviving copy removes itself when it is the only MusicPersist, so music carries
            // on only into scenes that have their own.
            if (FindObjectsOfType<MusicPersist>().Length < 2)
            {
                Destroy(gameObject);
                return;
            }
            foreach (var Music in FindObjectsOfType<MusicPersist>())
            {
                if (Music != this)
                {
                    Destroy(Music.gameObject);
                }
            }
        }
        else if (name == "PersistMusicT")
        {
            name = "PersistMusic";
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        // LevelName starts null, so the first Update also runs Check.
        if (LevelName != SceneManager.GetActiveScene().name)
        {
            Check();
            LevelName = SceneManager.GetActiveScene().name;
        }
    }
}
