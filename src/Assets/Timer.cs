/*
 * Mirrors Verify on the x axis during frames 60 to 119 of every 120-frame cycle and leaves it
 * unscaled otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour
{
    public Transform Verify;
    public Text VerifyText;
    void Update()
    {
        if(Time.frameCount % (60 * 2) > 59)
        {
            Verify.localScale = new Vector3(-1,1,1);
        }
        else
        {
            Verify.localScale = Vector3.one;
        }
    }
}
