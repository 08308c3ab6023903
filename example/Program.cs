// The start: loads the Start scene and plays one fixed sequence through every job of the game,
// printing for each step the figures that the game's own scripts computed.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Steps the game through global engine state, so each step inherits the input, contacts and
/// PlayerPrefs left by earlier steps.
/// </summary>
public static class Program
{
    /// <summary>
    /// Searched again on each use, so after a scene reopens it gives the new ball, or null if no
    /// Move is active.
    /// </summary>
    public static Move Ball => Object.FindObjectOfType<Move>();
    public static Rigidbody Body => Ball.GetComponent<Rigidbody>();
    public static GameObject Named(string name) => GameObject.Find(name);

    public static void Play(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            // At 0.02 s, equal to Time.fixedDeltaTime, each frame runs exactly one FixedUpdate and
            // one physics step.
            Engine.Frame(0.02f);
        }
    }

    public static void Press(string button, int frames = 1)
    {
        // GetButtonDown compares with the previous frame, so Press("Run", 2) reads as down in the
        // first frame and only as held in the second.
        Input.Set(button, 1);
        Play(frames);
        // Releasing lets a later Press count as a new press.
        Input.Set(button, 0);
    }

    /// <summary>
    /// Pads the frame count to 4, the scene to 11 and the step to 14 characters; "SampleScene"
    /// fills its column exactly.
    /// </summary>
    static void Say(string step, string figures) => Console.WriteLine($"[{Time.frameCount,4}] {Engine.Scene,-11} {step,-14} {figures}");

    public static void Main()
    {
        // Open looks scenes up in Engine.Scenes, so this must come first.
        Scenes.Register();
        Engine.Open("Start");
        Play(2);
        Say("title", $"stars text '{Object.FindObjectOfType<StarMake>().StarsCount.text}', music '{Object.FindObjectOfType<MusicPersist>().name}'");
        // GetKeyDown(KeyCode.T) reads the input named "T". A scene requested during a frame opens
        // at its end, and the next frame runs Start in it.
        Press("T");
        Play(1);
        Say("T", $"opened {Engine.Scene}, ball at {Ball.transform.position}, camera at {Camera.main.transform.position}, FOV {Camera.main.fieldOfView}");

        // The first step sends OnCollisionEnter and later ones OnCollisionStay until Leave; the
        // floor gets the normal reversed.
        Physics.Touch(Ball.gameObject, Named("Floor"), Vector3.up);
        Input.Set("Vertical", 1);
        Play(3);
        Say("roll", $"velocity {Body.velocity}, roll sound volume {Ball.RollSound.volume:F2} pitch {Ball.RollSound.pitch:F2}");
        Press("Run", 2);
        Say("run", $"velocity {Body.velocity}");
        Press("Sneak", 2);
        Say("sneak", $"velocity {Body.velocity}");
        Input.Set("Vertical", 0);
        Press("Jump");
        Say("jump", $"velocity {Body.velocity}, jump sound playing {Ball.AS.isPlaying}");
        // Nothing integrates motion, so zeroing keeps earlier velocity out of the next reading.
        Body.velocity = Vector3.zero;
        Input.Set("Sneak", 1);
        Play(30);
        Press("Jump");
        Input.Set("Sneak", 0);
        Say("charged jump", $"charge sound playing {Ball.Charge.isPlaying}, velocity {Body.velocity}");
        Body.velocity = Vector3.zero;

        // Takes the star at x = 3 and the trophy; the star at x = -3 stays for the lava count.
        foreach (var prize in Object.FindObjectsOfType<Collectable>().Where(c => c.transform.position.x > 0 || c.Trophy))
        {
            Physics.Touch(Ball.gameObject, prize.gameObject, Vector3.zero);
            Play(1);
            Say("collect", $"{prize.name} gone {!prize.gameObject}, Stars {PlayerPrefs.GetInt("Stars", 0)}, Trophys {PlayerPrefs.GetInt("Trophys", 0)}");
        }

        Play(40);
        // The Bullet template was kept out of Engine.Objects, so only copies are found; First
        // throws if none exists yet.
        var bullet = Object.FindObjectsOfType<ShootCycle>().First(s => s.isBullet);
        Say("turret", $"turret turned {Named("Turret").transform.eulerAngles}, bullet at {bullet.transform.position} velocity {bullet.GetComponent<Rigidbody>().velocity}");
        Physics.Touch(bullet.gameObject, Ball.gameObject, Vector3.up);
        Play(1);
        Say("bullet hits", $"bullet gone {!bullet.gameObject}");

        Physics.Touch(Ball.gameObject, Named("CameraZone"), Vector3.zero);
        Play(30);
        Say("camera zone", $"camera turned {Camera.main.transform.eulerAngles}, FOV {Camera.main.fieldOfView}");
        // The next step sends OnTriggerExit and drops the contact.
        Physics.Leave(Ball.gameObject, Named("CameraZone"));
        Play(1);
        Say("zone left", $"FOV {Camera.main.fieldOfView}");

        Physics.Leave(Ball.gameObject, Named("Floor"));
        // The wall face is at x = -9.5 (centre -10, width 1), 0.7 from the ball; the normal points
        // from wall to ball.
        Ball.transform.position = new Vector3(-8.8f, 3, 10);
        Body.velocity = new Vector3(0, -5, 0);
        Physics.Touch(Ball.gameObject, Named("StickyWall"), new Vector3(1, 0, 0));
        Play(2);
        Say("stick", $"parent {Ball.transform.parent.name}, gravity {Body.useGravity}, velocity {Body.velocity}");
        Press("Sneak");
        Say("stick, sneak", $"velocity {Body.velocity}");
        var bones = Ball.GetComponent<Squish>().Bones;
        Say("squeezed", $"bones near the wall {string.Join(" ", bones.Select(b => b.localPosition))}");
        Press("Jump");
        Say("jump off", $"parent {Ball.transform.parent?.name ?? "none"}, gravity {Body.useGravity}, velocity {Body.velocity}");

        Physics.Leave(Ball.gameObject, Named("StickyWall"));
        // With no floor contact and no simulated fall, the ball stays at y = 20 unless a script
        // moves it.
        Ball.transform.position = new Vector3(0, 20, 0);
        Body.velocity = new Vector3(0, -15, 0);
        Play(3);
        var skin = Ball.GetComponentInChildren<SkinnedMeshRenderer>().materials[0];
        Say("in the air", $"bone scales {string.Join(" ", bones.Select(b => b.localScale))}, texture offset {skin.GetTextureOffset("_BaseColorMap")}");

        var water = Named("Water").GetComponent<MeshRenderer>().materials[0];
        Say("flip, water", $"platform spin {Named("FlipPlatform").GetComponent<Rigidbody>().angularVelocity}, water offset {water.GetTextureOffset("_BaseColorMap")} scale {water.GetTextureScale("_BaseColorMap")}");

        Physics.Touch(Ball.gameObject, Named("Lava"), Vector3.up);
        Play(2);
        Say("lava", $"reloaded {Engine.Scene}, stars left {Object.FindObjectsOfType<Collectable>().Length} of 3");

        // Read before the touch: after a scene change the switch is no longer found, but these
        // objects still report activeSelf.
        var (bridge, gate) = (Object.FindObjectOfType<SwitchTrigger>().Ena[0], Object.FindObjectOfType<SwitchTrigger>().Dis[0]);
        Physics.Touch(Ball.gameObject, Named("Switch"), Vector3.zero);
        Play(1);
        Say("switch", $"bridge on {bridge.activeSelf}, gate on {gate.activeSelf}, opened {Engine.Scene}");
        Play(2);
        // Single throws unless exactly one active MusicPersist exists; the Star template is kept
        // out of the count.
        Say("back at start", $"ball at {Ball.transform.position}, music '{Object.FindObjectsOfType<MusicPersist>().Single().name}', stars text '{Object.FindObjectOfType<StarMake>().StarsCount.text}', stars dropped {Engine.Objects.Count(o => o.name == "Star")}");
        Say("verify mark", $"scale x {Named("Verify").transform.localScale.x}");
        Play(60);
        Say("verify mark", $"scale x {Named("Verify").transform.localScale.x}");

        Press("T");
        Play(1);
        Press("Quit");
        Play(1);
        Say("Quit", $"opened {Engine.Scene}, music objects {Object.FindObjectsOfType<MusicPersist>().Length}");
        Physics.Touch(Ball.gameObject, Named("FOVButton"), Vector3.up);
        Play(1);
        // The button sits at its base's position, so its localPosition starts at (0, 0, 0).
        Say("FOV button", $"FOV setting {PlayerPrefs.GetInt("FOV", 0)}, camera FOV {Camera.main.fieldOfView}, button at {Named("FOVButton").transform.localPosition}");
        Play(25);
        Say("FOV button", $"popped back to {Named("FOVButton").transform.localPosition}");
        Physics.Touch(Ball.gameObject, Named("FullButton"), Vector3.up);
        Play(2);
        // GetFloat leaves music at 0 if MusicV was never set.
        Object.FindObjectOfType<Global>().AM.GetFloat("MusicV", out float music);
        Say("Full button", $"Full {PlayerPrefs.GetInt("Full", 0)}, full screen {Screen.fullScreen}, mixer MusicV {music}");

        Input.Set("Quit", 1);
        // Ends only when Application.Quit clears Engine.Running.
        while (Engine.Running)
        {
            Play(1);
        }
        Say("Quit", "the run ends");
    }
}
