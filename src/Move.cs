/*
 * Controls a rolling player body from input each LateUpdate, using contact state that the
 * collision callbacks gather. FixedUpdate clears isUp before each physics step, and
 * OnCollisionStay sets it again for floor contacts, along with the wall flag, contact normal and
 * jump direction. Grounded or stuck movement sets velocity directly, while airborne movement adds
 * force. Sticky surfaces parent the player and switch off gravity until it jumps or the contact
 * ends. Holding Sneak charges a double-strength jump, and jumps pressed early are buffered for
 * 0.25 s.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class Move : MonoBehaviour
{
    private Rigidbody RB;

    public AudioSource AS;
    public AudioSource RollSound;
    public AudioSource Crouch;
    public AudioSource Charge;
    public float Speed;
    public float SneakSpeed;
    public float RunSpeed;
    public float JumpHeight;
    public Vector3 JumpForce;

    private float JumpBufferTime;
    private float MoveCooldown;
    private float MoveCooldown2;
    private float SneakTime;
    
    private bool JumpBuffered;
    
    /// <summary>
    /// Number of colliders currently touching, raised on enter and lowered on exit; zero means
    /// airborne.
    /// </summary>
    private int NumOC;
    private bool isUp;
    private bool OnWall;
    
    private Vector3 SpeedAdder;
    private Vector3 Direction;
    /// <summary>
    /// Static, so it survives scene loads; Start consumes it and resets it to zero, so zero means
    /// no spawn override.
    /// </summary>
    public static Vector3 Pos;

    // Start is called before the first frame update
    void Start()
    {
        if (Pos != Vector3.zero)
        {
            transform.position = Pos;
            Pos = Vector3.zero;
        }

        transform.parent = null;
        RB = GetComponent<Rigidbody>();
    }

    // LateUpdate is called once per frame
    void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            if (SceneManager.GetActiveScene().name == "Start")
            {
                SceneManager.LoadScene("SampleScene");
            }
        }
        if (Input.GetButtonDown("Quit"))
        {
            if (SceneManager.GetActiveScene().name == "Start" || SceneManager.GetActiveScene().name == "Settings")
            {
                Application.Quit();
            }
            else
            {
                SceneManager.LoadScene("Settings");
            }
        }

        // Airborne: clears the jump direction, floor flag, rolling sound and sneak charge.
        if (NumOC == 0)
        {
            JumpForce = Vector3.zero;
            isUp = false;
            RollSound.volume = 0;
            SneakTime = 0;

        }
        else
        {
            // At RunSpeed the roll sound plays at pitch 1 and volume 0.5.
            RollSound.volume = RB.velocity.magnitude/RunSpeed/2;
            RollSound.pitch = RB.velocity.magnitude/RunSpeed;

            if (Input.GetButton("Sneak"))
            {
                if (SneakTime == 0)
                {
                    Crouch.Play();
                }
                
                // Crossing 0.5 s of sneaking plays the charge and jumps to the 0.75 cap. After
                // release it decays, and once it drops below 0.5, 0.25 s later, it clears to 0.
                if (SneakTime < 0.5f && SneakTime + Time.deltaTime >= 0.5f)
                {
                    Charge.Play();
                    SneakTime = 0.75f;
                }

                SneakTime += Time.deltaTime;
            }
            else
            {
                SneakTime -= Time.deltaTime;
                if (SneakTime < 0.5f)
                {
                    SneakTime = 0;
                }
            }
            
        }
        SneakTime = Mathf.Clamp(SneakTime,0,0.75f);
        
        if (new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")).magnitude > 0.1f)
        {
                    // The -90 pitch makes transform.up horizontal, and this yaw points it along
                    // the stick direction relative to the camera; transform.up is the move
                    // direction below.
                    transform.eulerAngles = new Vector3(-90,
                        Mathf.Atan2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")) * Mathf.Rad2Deg + Camera.main.transform.eulerAngles.y + 180, 0);
        }
        else
        {
            transform.eulerAngles = new Vector3(-90, transform.eulerAngles.y,0);
        }
        
        
        float InputAmount = Mathf.Clamp01(new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")).magnitude);
        // Bool-to-int factors pick exactly one speed: Sneak overrides Run, and Run overrides the
        // base Speed.
        float SpeedToUse = (Speed * Convert.ToInt32(!Input.GetButton("Run")) * Convert.ToInt32(!Input.GetButton("Sneak"))) + (RunSpeed * Convert.ToInt32(Input.GetButton("Run")) * Convert.ToInt32(!Input.GetButton("Sneak"))) + (SneakSpeed * Convert.ToInt32(Input.GetButton("Sneak")));
        // Ground control applies when on a floor without a pending buffered jump, or while stuck
        // to a Sticky surface.
        if ((isUp && !JumpBuffered) || transform.parent != null)
        {
            if (MoveCooldown <= 0 || transform.parent != null)
            {
                if (transform.parent == null || !OnWall)
                {
                    // Keeps vertical velocity, adds the decaying impact velocity, and when
                    // parented pushes against the contact normal to stay attached.
                    RB.velocity = transform.up * InputAmount * SpeedToUse + new Vector3(SpeedAdder.x / 1.5f, RB.velocity.y, SpeedAdder.z / 1.5f) + -Direction * Convert.ToInt32(transform.parent != null);
                }
                else if (OnWall)
                {

                    if (!Input.GetButton("Sneak"))
                    {
                        // Damps velocity on a sticky wall each frame, and Sneak damps ten times
                        // harder. At deltaTime 0.02, y is divided by 1.08, or by 1.8 with Sneak.
                        RB.velocity = new Vector3(RB.velocity.x / (Time.deltaTime * 2 + 1), RB.velocity.y/ (Time.deltaTime * 4 + 1),
                                          RB.velocity.z / (Time.deltaTime * 2 + 1)) - Direction;
                    }
                    else
                    {
                        RB.velocity = new Vector3(RB.velocity.x / (Time.deltaTime * 20 + 1), RB.velocity.y/ (Time.deltaTime * 40 + 1),
                                          RB.velocity.z / (Time.deltaTime * 20 + 1)) - Direction;

                    }
                }
            }
            else
            {
                RB.velocity = new Vector3(0,RB.velocity.y,0);
            }
        }
        else
        {
            // Adding input to the current velocity gives a smaller result when the input opposes
            // motion. That case brakes with triple force unless MoveCooldown2 is running;
            // otherwise the body accelerates only below twice RunSpeed horizontally.
            Vector3 VelocityToUse = (new Vector3(Camera.main.transform.forward.x, 0, Camera.main.transform.forward.z)
                .normalized * Input.GetAxisRaw("Vertical")) + (RB.velocity + Camera.main.transform.right * Input.GetAxisRaw("Horizontal"));
            if (VelocityToUse.magnitude < RB.velocity.magnitude)
            {
                if (MoveCooldown2 <= 0)
                {
                    RB.AddForce(transform.up * InputAmount * SpeedToUse * 90 * Time.deltaTime);
                }
            }
            else if (new Vector2(RB.velocity.x, RB.velocity.z).magnitude < RunSpeed*2)
            {
                RB.AddForce(transform.up * InputAmount * SpeedToUse * 30 * Time.deltaTime);
            }
        }

        // A buffered jump re-enters this block each frame, so a press just before landing fires on
        // the first contact that sets JumpForce.
        if (Input.GetButtonDown("Jump") || JumpBuffered == true)
        {
            if (JumpForce != Vector3.zero || transform.parent != null)
            {
                JumpBuffered = false;
                AS.pitch = Random.Range(0.75f, 0.85f);
                AS.Play();
                MoveCooldown = 0;
                if (!isUp)
                {
                    MoveCooldown2 = 0.25f;
                    // Jumping off a non-floor contact cancels any downward speed first and briefly
                    // blocks air braking.
                    RB.velocity = new Vector3(RB.velocity.x, Mathf.Clamp(RB.velocity.y, 0, Mathf.Infinity),
                        RB.velocity.z);
                }

                transform.parent = null;
                RB.useGravity = true;
            }
            else if (JumpBuffered == false)
            {
                JumpBufferTime = 0.25f;
                JumpBuffered = true;
            }
            
            if (SneakTime >= 0.5f)
            {
                RB.AddRelativeForce(JumpForce*2);
            }
            else
            {
                RB.AddRelativeForce(JumpForce);                
            }
        }

        // The buffer expires 0.25 s after the press.
        if (JumpBufferTime >= 0)
        {
            JumpBufferTime -= Time.deltaTime;
        }
        else
        {
            JumpBuffered = false;
        }
        
        if (MoveCooldown >= 0)
        {
            MoveCooldown -= Time.deltaTime;
        }
        if (MoveCooldown2 >= 0)
        {
            MoveCooldown2 -= Time.deltaTime;
        }

        // Impact velocity decays toward zero at a rate of 5 per second.
        SpeedAdder = Vector3.Lerp(SpeedAdder, Vector3.zero, 5 * Time.deltaTime);

        if (Input.GetButtonDown("Restart"))
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }

    private void FixedUpdate()
    {
        // Runs before each physics step's collision callbacks, so isUp reflects only contacts from
        // the latest step.
        isUp = false;
    }

    private void OnCollisionStay(Collision Hit)
    {
        foreach (ContactPoint Point in Hit.contacts)
        {
            if (!isUp)
            {
                // For non-floor contacts, the jump points along the contact normal biased upward.
                // A wall normal (1,0,0) gives about (0.55,0.83,0) in world space, converted to
                // local space.
                JumpForce = transform.InverseTransformPoint((transform.position + ((Point.normal + (Vector3.up*1.5f)).normalized))) * JumpHeight;
            }
            
            // NotFloor contacts still set the jump direction and Direction, but never the floor or
            // wall flags.
            if (Hit.gameObject.layer != LayerMask.NameToLayer("NotFloor"))
            {
                if (Point.normal.y > 0.5f)
                {
                    isUp = true;
                }
                // With several contacts, the last one processed decides OnWall and Direction.
                if (Mathf.Abs(Point.normal.y) < 0.25f)
                {
                    OnWall = true;
                }
                else
                    OnWall = false;
            }
            Direction = Point.normal;
        }

        if (isUp)
        {
            // Under the -90 pitch, local z points world up, so a floor jump goes straight up.
            JumpForce = new Vector3(0,0,JumpHeight);
        }
    }

    private void OnCollisionEnter(Collision H)
    {
        if (H.gameObject.layer == LayerMask.NameToLayer("Lava"))
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
        NumOC++;
        // Captured impact velocity feeds the grounded velocity and then decays in LateUpdate.
        SpeedAdder = RB.velocity;
        AS.pitch = Random.Range(0.75f, 0.85f);
        AS.Play();
        if (H.gameObject.layer == LayerMask.NameToLayer("Sticky"))
        {
            transform.SetParent(H.gameObject.transform);
            RB.useGravity = false;
        }
    }

    private void OnCollisionExit(Collision H)
    {
        NumOC -= 1;
        // Leaving the surface the player is stuck to releases it and restores gravity.
        if (H.gameObject.transform == transform.parent)
        {
            transform.parent = null;
            RB.useGravity = true;
        }
    }
}
