/*
 * Each frame, copies the saved music and SFX levels into the mixer and reapplies the fullscreen
 * setting when it changes.
 */
using UnityEngine;
using UnityEngine.Audio;

public class Global : MonoBehaviour
{
    public AudioMixer AM;

    private int Set;
    
    // Update is called once per frame
    void Update()
    {
        AM.SetFloat("MusicV", PlayerPrefs.GetInt("Music", 0));
        AM.SetFloat("SFXV", PlayerPrefs.GetInt("SFX", 0));

        // Set starts at 0, matching the default, so nothing is applied until Full changes; 0 means
        // fullscreen.
        if (Set != PlayerPrefs.GetInt("Full", 0))
        {
            Set = PlayerPrefs.GetInt("Full", 0);
            if (PlayerPrefs.GetInt("Full",0) == 0)
            {
                Screen.SetResolution(Screen.width, Screen.height, true);
            }
            else
            {
                Screen.SetResolution(Screen.width, Screen.height, false);
            }
        }
    }
}
