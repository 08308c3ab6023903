/*
 * When a Player-layer collider enters, activates every object in Ena, optionally loads a scene,
 * then deactivates every object in Dis.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SwitchTrigger : MonoBehaviour
{
    public GameObject[] Ena;
    public GameObject[] Dis;
    public string Scene;

    public Vector3 StartPos;

    void OnTriggerEnter(Collider C)
    {
        if(C.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            foreach(GameObject Obj in Ena)
            {
                Obj.SetActive(true);
            }
            // An empty Scene means no load, and the value "This" reloads the active scene by name.
            if(Scene != "")
            {
                // A zero vector counts as unset, so a start position exactly at the origin is
                // never stored in Move.Pos.
                if(StartPos != Vector3.zero)
                {
                    Move.Pos = StartPos;
                }
                if(Scene == "This")
                {
                    SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                }
                else
                {
                    SceneManager.LoadScene(Scene);
                }
            }
            foreach(GameObject Obj in Dis)
            {
                Obj.SetActive(false);
            }
        }
    }
}
