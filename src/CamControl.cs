/*
 * Drives an orbiting third-person camera around ObjToFollow each LateUpdate. It places itself at
 * the target, sets yaw from the mouse, the target's velocity or a fixed wanted angle, and steps up
 * and back. It then pitches around the target by the clamped UpDown angle and pulls in when box
 * and ray casts against LM find geometry behind. PullIn, TimePressed and Pre carry over between
 * frames, and AutoMode, FOV and FollowSpeed are reloaded from PlayerPrefs at the end of each
 * frame, so they take effect on the next one.
 */
using UnityEngine;

public class CamControl : MonoBehaviour
{
    public Transform ObjToFollow;
    private float UpDown = 0;
    public float Max;
    public float Min;
    public float Back;
    public float Up;
    public float Speed;
    public int AutoMode;
    public bool doWantedHRot;
    public bool doWantedVRot;
    public float WantedHRotation;
    public float WantedVRotation;
    public float FollowSpeed = 0;
    public float FOV;
    public LayerMask LM;

    Vector3 Pre;

    private void Start()
    {
        UpDown = 15;
    }
    
    private float PullIn;

    float TimePressed;

    // LateUpdate is called once per frame
    void LateUpdate()
    {
        // Temporary object that holds the smoothed follow position; it is destroyed at the end of
        // this method after its position is stored in Pre as the next frame's lerp start.
        GameObject g = new GameObject();

        if (FollowSpeed > 0)
        {
            g.transform.position = Vector3.Lerp(Pre, ObjToFollow.position, FollowSpeed*Time.deltaTime);
            transform.position = g.transform.position;
        }
        else
        {
            transform.position = ObjToFollow.position;
        }
        
        // Strips pitch and roll left by last frame's orbit and tilt, so yaw changes below act on a
        // level transform.
        transform.eulerAngles = new Vector3(0, transform.eulerAngles.y,0);
        
        if (!doWantedHRot)
        {
            if (AutoMode < 3)
            {
                // TimePressed runs from 0 to 1, so mouse sensitivity ramps from 0.5x to 1.5x of
                // Speed while the mouse keeps moving.
                transform.Rotate(0,Input.GetAxis("Mouse X")*(Speed*(TimePressed+0.5f))*Time.deltaTime,0);
            }

            if (AutoMode > 0)
            {
                if (ObjToFollow.GetComponent<Rigidbody>().velocity.magnitude > 0.1f)
                {
                    // The local x of a point one unit along the target's travel direction is
                    // positive when it moves to the camera's right, so this turns the camera
                    // toward the direction of travel, scaled by AutoMode.
                    transform.Rotate(0,
                        transform.InverseTransformPoint(transform.position + ObjToFollow.GetComponent<Rigidbody>().velocity.normalized).x *
                        (Speed * AutoMode * (TimePressed+0.5f)) * Time.deltaTime, 0);
                }
            }
        }
        else
        {
            transform.rotation = Quaternion.RotateTowards(Quaternion.Euler(transform.eulerAngles), Quaternion.Euler(new Vector3(0,WantedHRotation,0)), 180 * Time.deltaTime);
        }
        
        transform.eulerAngles = new Vector3(0, transform.eulerAngles.y,0);

        // Local-space offset: Up above and Back behind the target, before pitching.
        transform.Translate(0, Up, -Back);

        if (!doWantedVRot)
        {
            if (AutoMode < 3)
            {
                UpDown += -Input.GetAxis("Mouse Y") * (Speed*(TimePressed+0.5f)) * Time.deltaTime;
            }

            if (AutoMode > 0)
            {
                if (ObjToFollow.GetComponent<Rigidbody>().velocity.magnitude > 0.1f)
                {
                    UpDown += -transform.InverseTransformPoint(transform.position + ObjToFollow.GetComponent<Rigidbody>().velocity / 100).y *
                              (Speed * (AutoMode / 2f) * (TimePressed+0.5f)) * Time.deltaTime;
                }

                // Eases UpDown back toward 15 degrees. For example, at 45 with deltaTime 0.02 it
                // drops by about 0.59 this frame.
                UpDown -= (UpDown - 15) / 1.01f * Time.deltaTime;
            }
        }
        else
        {
            UpDown = Mathf.Lerp(UpDown, WantedVRotation, 10 * Time.deltaTime);
        }
        UpDown = Mathf.Clamp(UpDown,Min,Max);
        
        // Pitches by orbiting the target about the camera's own right axis, keeping its distance.
        transform.RotateAround(ObjToFollow.position,transform.right, UpDown);

        // A 0.5 half-extent box is cast from the target toward the camera. A thinner ray hit that
        // needs more pull-in snaps PullIn at once, and otherwise PullIn eases toward the box
        // distance. For example, Back 5 and a ray hit at 2 give PullIn 3.5.
        if (Physics.BoxCast(ObjToFollow.position, Vector3.one*0.5f, -transform.forward, out var CamHit, Quaternion.identity, Back+0.5f, LM))
        {
            if (Physics.Raycast(ObjToFollow.position, -transform.forward, out var RayHit, Back+0.5f, LM))
            {
                if (PullIn < Back - RayHit.distance+0.5f)
                {
                    PullIn = Back - RayHit.distance + 0.5f;
                }
                else
                {
                    PullIn = Mathf.Lerp(PullIn, Back-CamHit.distance+0.5f, 3*Time.deltaTime);
                }
            }
            else
            {
                PullIn = Mathf.Lerp(PullIn, Back-CamHit.distance+0.5f, 3*Time.deltaTime);
            }
            
            transform.Translate(0,0,PullIn);
        }
        else
        {
            // With no box hit, a ray from the target raised by Up either sets PullIn directly or
            // lets it relax back to 0.
            if (Physics.Raycast(ObjToFollow.position + (Vector3.up * (Up)), -transform.forward, out var Hit, Back+0.5f, LM))
            {
                PullIn = Back - Hit.distance + 0.5f;
            }
            else
            {
                PullIn = Mathf.Lerp(PullIn, 0, 3*Time.deltaTime);
            }
            
            transform.Translate(0,0,PullIn);            
        }

        // Applied after all positioning, so it changes the aim by 10 degrees without moving the
        // camera.
        transform.Rotate(-10, 0, 0);

        Pre = g.transform.position;

        // Mouse acceleration builds at 4 per second and reaches its cap of 1 after 0.25 s of
        // movement; it resets as soon as the mouse stops.
        if (new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")).magnitude > 0.1f)
        {
            TimePressed += Time.deltaTime * 4;
        }
        else
        {
            TimePressed = 0;
        }

        TimePressed = Mathf.Clamp01(TimePressed);
        
        Destroy(g);
        
        // Stored FOV is an offset from 80. AutoCam 0 gives AutoMode 1, which combines mouse and
        // velocity steering; 3 or more disables the mouse. A stored Cinema of 0 makes the camera
        // snap to the target.
        FOV = PlayerPrefs.GetInt("FOV", 0) + 80;
        
        if (!doWantedHRot && !doWantedVRot) Camera.main.fieldOfView = FOV;
        
        AutoMode = PlayerPrefs.GetInt("AutoCam",0)+1;
        FollowSpeed = PlayerPrefs.GetInt("Cinema",0);
    }
}
