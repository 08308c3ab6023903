/*
 * While any collider stays in this trigger, fixed rotation targets and, optionally, a field of
 * view are forced onto the main camera's CamControl; exit releases both.
 */
using UnityEngine;

public class CameraForce : MonoBehaviour
{
    public bool doH;
    public bool doV;
    public bool doFOV;
    public float H;
    public float V;
    public float FOV;
    
    private void OnTriggerStay()
    {
        Camera.main.GetComponent<CamControl>().doWantedHRot = doH;
        Camera.main.GetComponent<CamControl>().doWantedVRot = doV;
        Camera.main.GetComponent<CamControl>().WantedHRotation = H;
        Camera.main.GetComponent<CamControl>().WantedVRotation = V;
        if (doFOV) Camera.main.fieldOfView = FOV;
    }

    private void OnTriggerExit()
    {
        Camera.main.GetComponent<CamControl>().doWantedHRot = false;
        Camera.main.GetComponent<CamControl>().doWantedVRot = false;
        // The field of view is restored whether or not doFOV was set.
        Camera.main.fieldOfView = Camera.main.GetComponent<CamControl>().FOV;
    }
}
