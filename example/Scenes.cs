// Builds the scenes that the game's scripts name (Start, SampleScene, Settings) as the editor's scenes would hold them,
// with the public fields set as the Inspector would, and registers them with the UnityEngine stand-in.
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Each builder runs inside Engine.Open, and every new GameObject joins Engine.Objects from its
/// constructor, so the objects built here are live at once.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.Scenes["Start"] = Start;
        Engine.Scenes["SampleScene"] = SampleScene;
        Engine.Scenes["Settings"] = Settings;
    }

    /// <summary>
    /// The stub's casts treat a collider as a box of the object's scale, so scale also sets
    /// collider size; an unknown layer name gives layer -1.
    /// </summary>
    public static GameObject Block(string name, Vector3 position, Vector3 scale, string layer = "Default", bool trigger = false)
    {
        var block = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        block.transform.position = position;
        block.transform.localScale = scale;
        block.AddComponent<Collider>().isTrigger = trigger;
        return block;
    }

    static GameObject Child(string name, Transform parent)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent);
        return child;
    }

    static void BallAndCamera(bool music)
    {
        // Every bit except the Player and Ignore Raycast layers; for layers 8 and 2 it is ~(256 |
        // 4) = -261. Because << binds tighter than |, no extra brackets are needed.
        int world = ~(1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("Ignore Raycast"));
        var ball = new GameObject("Ball") { layer = LayerMask.NameToLayer("Player") };
        ball.AddComponent<Collider>();
        ball.AddComponent<Rigidbody>();
        // Four separate sources, so each field holds its own; GetComponent<AudioSource>() would
        // return only the first.
        var move = ball.AddComponent<Move>();
        (move.AS, move.RollSound, move.Crouch, move.Charge) = (ball.AddComponent<AudioSource>(), ball.AddComponent<AudioSource>(), ball.AddComponent<AudioSource>(), ball.AddComponent<AudioSource>());
        (move.Speed, move.SneakSpeed, move.RunSpeed, move.JumpHeight) = (5, 2, 10, 500);
        var squish = ball.AddComponent<Squish>();
        (squish.ChangeSpeed, squish.LM, squish.Bones) = (10, world, new Transform[6]);
        // Fills the six Bones slots with child transforms, which Program reads back.
        for (int i = 0; i < 6; i++)
        {
            squish.Bones[i] = Child("Bone" + i, ball.transform).transform;
        }
        // One material, so materials[0] exists for the texture read in Program.
        Child("Skin", ball.transform).AddComponent<SkinnedMeshRenderer>().materials = new[] { new Material() };
        // The floor's top is at y = 0 (centre -0.5, height 1), so this unit ball rests 0.05 above
        // it.
        ball.transform.position = new Vector3(0, 0.55f, 0);

        var camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        var follow = camera.AddComponent<CamControl>();
        (follow.ObjToFollow, follow.Max, follow.Min, follow.Back, follow.Up, follow.Speed, follow.AutoMode, follow.LM) = (ball.transform, 80, -30, 6, 2, 100, 1, world);

        new GameObject("Global").AddComponent<Global>().AM = new AudioMixer();
        // Settings passes false, so any music object there must have been kept from an earlier
        // scene.
        if (music)
        {
            var sound = new GameObject("Music");
            sound.AddComponent<MusicPersist>();
            sound.AddComponent<AudioSource>().Play();
        }
        Block("Floor", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40));
    }

    static void Start()
    {
        BallAndCamera(true);
        var stars = new GameObject("StarMake").AddComponent<StarMake>();
        stars.transform.position = new Vector3(0, 2, 5);
        stars.StarsCount = new GameObject("StarsCount").AddComponent<Text>();
        stars.G = new GameObject("Star");
        // Taken out of Engine.Objects, so Find and the dropped-star count see only its copies.
        Engine.KeepOut(stars.G);
        var timer = new GameObject("Timer").AddComponent<Timer>();
        timer.VerifyText = new GameObject("Verify").AddComponent<Text>();
        timer.Verify = timer.VerifyText.transform;
    }

    static void SampleScene()
    {
        BallAndCamera(true);
        // Triggers on Ignore Raycast, so casts using the world mask skip them.
        Block("Star", new Vector3(3, 1, 5), Vector3.one, "Ignore Raycast", true).AddComponent<Collectable>();
        Block("Star", new Vector3(-3, 1, 5), Vector3.one, "Ignore Raycast", true).AddComponent<Collectable>();
        Block("Trophy", new Vector3(0, 1, 10), Vector3.one, "Ignore Raycast", true).AddComponent<Collectable>().Trophy = true;

        var bullet = Block("Bullet", Vector3.zero, Vector3.one * 0.2f);
        bullet.AddComponent<Rigidbody>();
        var shot = bullet.AddComponent<ShootCycle>();
        (shot.isBullet, shot.Speed, shot.Delay) = (true, 20, 3);
        // The bullet is only a template: KeepOut drops it from Engine.Objects, so its scripts
        // never run; only its copies do.
        Engine.KeepOut(bullet);
        var turret = Block("Turret", new Vector3(10, 1, 10), Vector3.one).AddComponent<ShootCycle>();
        (turret.Bullet, turret.Delay, turret.Speed) = (bullet, 1, 2);

        // A 6 × 4 × 6 trigger centred at (0, 1, -10), spanning z from -13 to -7.
        var zone = Block("CameraZone", new Vector3(0, 1, -10), new Vector3(6, 4, 6), "Ignore Raycast", true).AddComponent<CameraForce>();
        (zone.doH, zone.doV, zone.doFOV, zone.H, zone.V, zone.FOV) = (true, true, true, 90, 30, 60);

        var bridge = new GameObject("Bridge");
        // The bridge starts inactive, while the gate starts active.
        bridge.SetActive(false);
        // StartPos uses the spawn height of 0.55, at z = -3.
        var change = Block("Switch", new Vector3(10, 1, -10), new Vector3(2, 2, 2), "Ignore Raycast", true).AddComponent<SwitchTrigger>();
        (change.Ena, change.Dis, change.Scene, change.StartPos) = (new[] { bridge }, new[] { new GameObject("Gate") }, "Start", new Vector3(0, 0.55f, -3));

        Block("Lava", new Vector3(-10, -0.5f, 0), new Vector3(4, 1, 4), "Lava");
        Block("StickyWall", new Vector3(-10, 3, 10), new Vector3(1, 6, 6), "Sticky");
        Block("FlipPlatform", new Vector3(10, 0, 0), new Vector3(4, 0.5f, 4)).AddComponent<Rigidbody>().gameObject.AddComponent<Flip>();
        // It has no Collider, so casts never hit it.
        var water = new GameObject("Water");
        water.AddComponent<MeshRenderer>().materials = new[] { new Material() };
        water.AddComponent<Flow>();
    }

    static void Settings()
    {
        BallAndCamera(false);
        Button("FOV", 10, 30, -10);
        Button("AutoCam", 1, 2, -6);
        Button("Cinema", 1, 5, -2);
        Button("Music", -10, 80, 2);
        Button("SFX", -10, 80, 6);
        // Full's range of 0 gives Adder false; every other button has a positive range.
        Button("Full", 1, 0, 10);
    }

    /// <summary>
    /// Base and button share the world position (x, 0, 6), so after SetParent the button's
    /// localPosition is zero; the buttons sit 4 apart, from x = -10 to 10.
    /// </summary>
    static void Button(string setting, int setTo, int range, float x)
    {
        var stand = new GameObject(setting + "Base");
        stand.transform.position = new Vector3(x, 0, 6);
        var button = Block(setting + "Button", new Vector3(x, 0, 6), new Vector3(2, 0.5f, 2)).AddComponent<ButtonPress>();
        button.transform.SetParent(stand.transform);
        (button.SettingToSet, button.SetTo, button.Adder, button.Range) = (setting, setTo, range > 0, range);
    }
}
