/*
 * Lets a Player-layer collision push this pad down and write an integer setting to PlayerPrefs. In
 * set mode, Update holds the pad down while the stored value equals SetTo, so pads sharing a key
 * act as one choice. In adder mode the pad adds SetTo and rises again after half a second.
 */
using UnityEngine;

public class ButtonPress : MonoBehaviour
{
    public string SettingToSet;
    public int SetTo;
    public bool Adder;
    public int Range;

    // Update is called once per frame
    private void Update()
    {
        if (SettingToSet != "" && !Adder)
        {
            if (PlayerPrefs.GetInt(SettingToSet, 0) == SetTo)
            {
                transform.localPosition = new Vector3(0,-0.5f,0);
            }
            else
            {
                transform.localPosition = Vector3.zero;
            }
        }

    }

    private void Raise()
    {
        transform.localPosition = Vector3.zero;
    }

    private void OnCollisionEnter(Collision H)
    {
        if (H.gameObject.layer == LayerMask.NameToLayer("Player") && transform.localPosition != new Vector3(0,-0.5f,0))
        {
            transform.localPosition = new Vector3(0,-0.5f,0);
            if (Adder)
            {
                // The sum is stored only if its absolute value stays within Range. For example,
                // stored 3, SetTo 1 and Range 3 give 4, so nothing changes.
                if (SettingToSet != "")
                    if (Mathf.Abs(PlayerPrefs.GetInt(SettingToSet, 0) + SetTo) <= Range)
                        PlayerPrefs.SetInt(SettingToSet, PlayerPrefs.GetInt(SettingToSet, 0) + SetTo);
                Invoke("Raise", 0.5f);
            }
            else
            {
                if (SettingToSet != "")
                    PlayerPrefs.SetInt(SettingToSet, SetTo);
            }
        }
    }
}
