/*
 * Shows the saved Stars count and spawns one G a unit above this object each frame until that many
 * have been spawned.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarMake : MonoBehaviour
{
    public Text StarsCount;
    public GameObject G;
    int StarsMade;

    void Update()
    {
        StarsCount.text = "= " + PlayerPrefs.GetInt("Stars",0);

        if (StarsMade < PlayerPrefs.GetInt("Stars",0))
        {
            Instantiate(G,transform.position + Vector3.up,transform.rotation);
            StarsMade++;
        }
    }
}
