/*
 * Behaviour tests for the ball game, driven through the Program helpers (Ball, Body, Named, Press,
 * Play) and the Engine and Physics test hooks. Each test opens a scene fresh, then feeds input,
 * contacts and PlayerPrefs values, advances a set number of frames and asserts positions,
 * velocities, prefs and scene changes. Open already advances one frame, so frame counts in the
 * tests add to that one. Expected numbers are written as the arithmetic they come from, so a
 * changed speed or factor shows up directly in the failing expression.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Program;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// Resets all shared state before loading, so no test sees another's objects, start position or
    /// scene.
    /// </summary>
    static void Open(string scene)
    {
        Engine.Reset();
        // Move.Pos is the spawn point a reload uses (see the lava test), so it is zeroed to keep
        // spawns predictable.
        Move.Pos = Vector3.zero;
        Scenes.Register();
        Engine.Open(scene);
        // One frame is played so the scene's objects have run once before any test acts.
        Play(1);
    }

    /// <summary>
    /// Vectors are compared by the length of their difference, within 0.001, since float steps
    /// rarely land exactly.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"expected {expected}, got {actual}");

    /// <summary>
    /// Simulates the ball touching a named object; the normal points from that surface toward the
    /// ball.
    /// </summary>
    static void Touch(string name, Vector3 normal) => Physics.Touch(Ball.gameObject, Named(name), normal);

    /// <summary>
    /// Keeps only ShootCycle objects flagged isBullet, so the firing object is not counted.
    /// </summary>
    static ShootCycle[] Bullets => Object.FindObjectsOfType<ShootCycle>().Where(s => s.isBullet).ToArray();

    [Fact]
    public void RollMovesTheBallRelativeToTheCameraAtItsSpeed()
    {
        Open("SampleScene");
        // With the camera yawed 90 degrees, forward input maps to world +x, which is why the
        // expected velocities lie on x.
        Camera.main.transform.eulerAngles = new Vector3(0, 90, 0);
        Touch("Floor", Vector3.up);
        Input.Set("Vertical", 1);
        Play(2);
        Near(new Vector3(5, 0, 0), Body.velocity);
        Input.Set("Run", 1);
        Play(2);
        Near(new Vector3(10, 0, 0), Body.velocity);
        Assert.Equal(0.5f, Ball.RollSound.volume, 3);
        Assert.Equal(1f, Ball.RollSound.pitch, 3);
        Input.Set("Sneak", 1);
        Play(1);
        Near(new Vector3(2, 0, 0), Body.velocity);
        Physics.Leave(Ball.gameObject, Named("Floor"));
        Input.Set("Run", 0);
        Input.Set("Sneak", 0);
        Play(1);
        Body.velocity = Vector3.zero;
        Play(1);
        // Expected air velocity after one frame from rest: 5 × 30 × 0.02 × 0.02 = 0.06 along x.
        Near(new Vector3(5 * 30 * 0.02f * 0.02f, 0, 0), Body.velocity);
    }

    [Fact]
    public void JumpPushesOffTheSurfaceAndAChargedJumpDoublesIt()
    {
        Open("SampleScene");
        Touch("Floor", Vector3.up);
        Play(2);
        Press("Jump");
        // A jump off a floor with an up normal expects a velocity of 10 along that normal.
        Near(new Vector3(0, 10, 0), Body.velocity);
        Body.velocity = Vector3.zero;
        Input.Set("Sneak", 1);
        // Holding Sneak charges the jump; the charge sound must not start by frame 20 of holding
        // but must by frame 30.
        Play(20);
        Assert.False(Ball.Charge.isPlaying);
        Play(10);
        Assert.True(Ball.Charge.isPlaying);
        Press("Jump");
        Near(new Vector3(0, 20, 0), Body.velocity);
    }

    [Fact]
    public void JumpPressedInTheAirIsKeptForAQuarterSecondAndLostAfter()
    {
        // A jump pressed 5 frames before landing must still fire (y = 10); one pressed 15 frames
        // before must be dropped (y = 0).
        foreach (var (wait, kept) in new[] { (5, 10f), (15, 0f) })
        {
            Open("SampleScene");
            Press("Jump");
            Play(wait);
            Touch("Floor", Vector3.up);
            Play(2);
            Assert.Equal(kept, Body.velocity.y, 3);
        }
    }

    [Fact]
    public void StickyWallHoldsTheBallSlidingSlowlyUntilLeftOrJumpedOff()
    {
        Open("SampleScene");
        var wall = Named("StickyWall");
        Ball.transform.position = new Vector3(-8.8f, 3, 10);
        Body.velocity = new Vector3(0, -5, 0);
        Touch("StickyWall", new Vector3(1, 0, 0));
        Play(2);
        Assert.Same(wall.transform, Ball.transform.parent);
        Assert.False(Body.useGravity);
        // Expected wall slide: x is -1, against the wall normal, and the downward -5 is divided by
        // 1.08, about -4.63.
        Near(new Vector3(-1, -5 / 1.08f, 0), Body.velocity);
        Press("Sneak");
        // Sneak slows the slide by a further factor of 1.8: -5 / 1.08 / 1.8 is about -2.57.
        Assert.Equal(-5 / 1.08f / 1.8f, Body.velocity.y, 3);
        Physics.Leave(Ball.gameObject, wall);
        Play(1);
        Assert.Null(Ball.transform.parent);
        Assert.True(Body.useGravity);
        Touch("StickyWall", new Vector3(1, 0, 0));
        Play(2);
        Press("Jump");
        Assert.Null(Ball.transform.parent);
        // Jumping off pushes away from the wall, so x must turn positive.
        Assert.True(Body.velocity.x > 0);
    }

    [Fact]
    public void SceneKeysAndLavaReloadAndTheBallStartsAtPos()
    {
        Open("Start");
        // T on the Start scene must load SampleScene.
        Press("T");
        Assert.Equal("SampleScene", Engine.Scene);
        var first = Ball;
        Press("Restart");
        Play(1);
        Assert.NotSame(first, Ball);
        var second = Ball;
        Touch("Lava", Vector3.up);
        // Set after the lava touch but before the reload frame, so the new ball must spawn here,
        // and Move.Pos must be zero again afterwards.
        Move.Pos = new Vector3(1, 2, 3);
        Play(2);
        Assert.NotSame(second, Ball);
        Assert.Equal("SampleScene", Engine.Scene);
        Near(new Vector3(1, 2, 3), Ball.transform.position);
        Near(Vector3.zero, Move.Pos);
    }

    [Fact]
    public void QuitOpensSettingsFromTheLevelAndEndsTheRunFromStartOrSettings()
    {
        Open("SampleScene");
        // Quit from the level opens Settings and keeps running; from Settings or Start it must end
        // the run.
        Press("Quit");
        Assert.Equal("Settings", Engine.Scene);
        Assert.True(Engine.Running);
        Play(1);
        Press("Quit");
        Assert.False(Engine.Running);
        Open("Start");
        Press("Quit");
        Assert.False(Engine.Running);
        Assert.Equal("Start", Engine.Scene);
    }

    [Fact]
    public void CameraFollowsBehindAndAboveTurnedByTheMouseWithTheFOVSetting()
    {
        Open("SampleScene");
        // The camera sits at the offset (0, 2, -6) pitched 15 degrees, about (0, 3.49, -5.28) from
        // the ball.
        Near(Ball.transform.position + Quaternion.Euler(15, 0, 0) * new Vector3(0, 2, -6), Camera.main.transform.position);
        Assert.Equal(80, Camera.main.fieldOfView);
        PlayerPrefs.SetInt("FOV", 20);
        Input.Set("Mouse X", 1);
        Play(1);
        // Expected field of view is 80 plus the FOV setting: 80 + 20 = 100; one frame of Mouse X 1
        // yaws the camera 1 degree.
        Assert.Equal(100, Camera.main.fieldOfView);
        Assert.Equal(1, Camera.main.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void CameraSettingsTurnItWithTheBallAndSmoothTheFollow()
    {
        Open("SampleScene");
        PlayerPrefs.SetInt("AutoCam", 1);
        Body.velocity = new Vector3(5, 0, 0);
        Play(2);
        // With AutoCam, two frames of the ball moving along +x must yaw the camera about 3 degrees
        // toward that motion.
        Assert.Equal(3, Camera.main.transform.eulerAngles.y, 1);
        Open("SampleScene");
        PlayerPrefs.SetInt("Cinema", 1);
        Ball.transform.position = new Vector3(10, 0.55f, 0);
        Play(2);
        // With Cinema, the follow lags, so two frames after the ball moves to x = 10 the camera
        // must still be below x = 1.
        Assert.True(Camera.main.transform.position.x < 1);
    }

    [Fact]
    public void WallBehindTheBallPullsTheCameraIn()
    {
        Open("SampleScene");
        Scenes.Block("Wall", new Vector3(0, 1, -4), new Vector3(20, 20, 1));
        Play(1);
        // The free camera would sit about 5.28 behind the ball, so it must come forward past -3.5
        // to clear the wall at z = -4.
        Assert.True(Camera.main.transform.position.z > -3.5f);
    }

    [Fact]
    public void CameraZoneTurnsTheCameraAndTakesItsFOVUntilLeft()
    {
        Open("SampleScene");
        Touch("CameraZone", Vector3.zero);
        Play(30);
        // After 30 frames in the zone the camera takes its 90 degree yaw, 20 degree pitch and FOV
        // 60.
        Assert.Equal(90, Camera.main.transform.eulerAngles.y, 1);
        Assert.Equal(20, Camera.main.transform.eulerAngles.x, 0);
        Assert.Equal(60, Camera.main.fieldOfView);
        Physics.Leave(Ball.gameObject, Named("CameraZone"));
        Play(1);
        Assert.Equal(80, Camera.main.fieldOfView);
        // Leaving must restore FOV 80 and clear doWantedHRot.
        Assert.False(Camera.main.GetComponent<CamControl>().doWantedHRot);
    }

    [Fact]
    public void CollectingAStarOrTrophyCountsItAndRemovesIt()
    {
        Open("SampleScene");
        var star = Object.FindObjectsOfType<Collectable>().First(c => !c.Trophy);
        Physics.Touch(Ball.gameObject, star.gameObject, Vector3.zero);
        Play(1);
        // A destroyed Unity object converts to false, so this asserts the star was removed.
        Assert.True(!star.gameObject);
        Assert.Equal(1, PlayerPrefs.GetInt("Stars", 0));
        // The per-star key is matched by its literal text, so changing its format breaks this
        // check.
        Assert.Equal(1, PlayerPrefs.GetInt("Collected: (3.00, 1.00, 5.00)", 0));
        Touch("Trophy", Vector3.zero);
        Play(1);
        Assert.Equal(1, PlayerPrefs.GetInt("Trophys", 0));
        // A trophy counts under Trophys and must leave the star count at 1.
        Assert.Equal(1, PlayerPrefs.GetInt("Stars", 0));
    }

    [Fact]
    public void ReloadKeepsACollectedStarGone()
    {
        Open("SampleScene");
        Touch("Star", Vector3.zero);
        Play(1);
        Press("Restart");
        Play(1);
        // Two collectables after the reload means the collected star did not come back.
        Assert.Equal(2, Object.FindObjectsOfType<Collectable>().Length);
    }

    [Fact]
    public void ContactThatIsNotThePlayersCollectsNothingAndPressesNoButton()
    {
        Open("SampleScene");
        // Contacts where neither side is the ball must neither collect a star nor press a button.
        Physics.Touch(Named("Turret"), Named("Star"), Vector3.zero);
        Play(1);
        Assert.False(!Named("Star"));
        Assert.Equal(0, PlayerPrefs.GetInt("Stars", 0));
        Open("Settings");
        Physics.Touch(Named("Floor"), Named("FOVButton"), Vector3.up);
        Play(1);
        Assert.Equal(0, PlayerPrefs.GetInt("FOV", 0));
        Near(Vector3.zero, Named("FOVButton").transform.localPosition);
    }

    [Fact]
    public void StarDisplayShowsTheCountAndDropsAStarForEach()
    {
        Open("Start");
        PlayerPrefs.SetInt("Stars", 2);
        Play(3);
        Assert.Equal("= 2", Object.FindObjectOfType<StarMake>().StarsCount.text);
        var drops = Engine.Objects.Where(o => o.name == "Star").ToList();
        Assert.Equal(2, drops.Count);
        // Each counted star is spawned as an object named Star; the first is expected at (0, 3,
        // 5).
        Near(new Vector3(0, 3, 5), drops[0].transform.position);
    }

    [Fact]
    public void ButtonsSetTheirSettingAndStayDownOrPopBack()
    {
        Open("Settings");
        var fov = Named("FOVButton").transform;
        Touch("FOVButton", Vector3.up);
        Play(1);
        Assert.Equal(10, PlayerPrefs.GetInt("FOV", 0));
        // A pressed button sinks 0.5 along local y and adds 10 to the FOV setting.
        Near(new Vector3(0, -0.5f, 0), fov.localPosition);
        Play(25);
        // The FOV button must pop back within 25 frames, while the Full button must stay down
        // after 30.
        Near(Vector3.zero, fov.localPosition);
        Touch("FullButton", Vector3.up);
        Play(30);
        Assert.Equal(1, PlayerPrefs.GetInt("Full", 0));
        Near(new Vector3(0, -0.5f, 0), Named("FullButton").transform.localPosition);
    }

    [Fact]
    public void AdderStopsAtItsRange()
    {
        Open("Settings");
        PlayerPrefs.SetInt("FOV", 30);
        Touch("FOVButton", Vector3.up);
        Play(1);
        // Already at 30, a further press must leave FOV at 30.
        Assert.Equal(30, PlayerPrefs.GetInt("FOV", 0));
    }

    [Fact]
    public void GlobalAppliesVolumesToTheMixerAndFullScreen()
    {
        Open("SampleScene");
        PlayerPrefs.SetInt("Music", -10);
        PlayerPrefs.SetInt("SFX", -20);
        PlayerPrefs.SetInt("Full", 1);
        Play(1);
        var mixer = Object.FindObjectOfType<Global>().AM;
        mixer.GetFloat("MusicV", out float music);
        mixer.GetFloat("SFXV", out float sfx);
        // The Music and SFX ints must reach the mixer's MusicV and SFXV as the same float values.
        Assert.Equal((-10f, -20f), (music, sfx));
        Assert.False(Screen.fullScreen);
        PlayerPrefs.SetInt("Full", 0);
        Play(1);
        Assert.True(Screen.fullScreen);
    }

    [Fact]
    public void MusicLivesOnThroughLoadsUntilASceneHasNone()
    {
        Open("Start");
        var music = Object.FindObjectOfType<MusicPersist>();
        Press("T");
        Play(1);
        // The music object from Start must survive the load as the only one, the same instance.
        Assert.Same(music, Object.FindObjectsOfType<MusicPersist>().Single());
        Press("Quit");
        Play(1);
        // Quit from the level opens Settings, and the music object must be gone there.
        Assert.Empty(Object.FindObjectsOfType<MusicPersist>());
    }

    [Fact]
    public void TurretFiresAtTheBallAfterDelayThenEverySpeedSeconds()
    {
        Open("SampleScene");
        // With Open's frame, nothing is fired by frame 49, and exactly one bullet exists by frame
        // 51.
        Play(48);
        Assert.Empty(Bullets);
        Play(2);
        var bullet = Bullets.Single();
        var turret = Named("Turret").transform.position;
        Near(turret, bullet.transform.position);
        // The bullet leaves from the turret at speed 20 along the direction to the ball.
        Near((Ball.transform.position - turret).normalized * 20, bullet.GetComponent<Rigidbody>().velocity);
        Physics.Touch(bullet.gameObject, Ball.gameObject, Vector3.up);
        Play(1);
        Assert.True(!bullet.gameObject);
        Play(100);
        var second = Bullets.Single();
        Play(150);
        // The second bullet must appear within 100 more frames and be gone within 150 more.
        Assert.True(!second.gameObject);
    }

    [Fact]
    public void SwitchEnablesDisablesAndLoadsItsScene()
    {
        Open("SampleScene");
        var first = Ball;
        // A Scene of "This" must reload the current scene rather than load one of that name.
        Object.FindObjectOfType<SwitchTrigger>().Scene = "This";
        Touch("Switch", Vector3.zero);
        Play(2);
        Assert.Equal("SampleScene", Engine.Scene);
        Assert.NotSame(first, Ball);
        var change = Object.FindObjectOfType<SwitchTrigger>();
        Touch("Switch", Vector3.zero);
        Play(1);
        Assert.True(change.Ena[0].activeSelf);
        Assert.False(change.Dis[0].activeSelf);
        Assert.Equal("Start", Engine.Scene);
        Play(1);
        // After the switch loads Start, the ball is expected at (0, 0.55, -3).
        Near(new Vector3(0, 0.55f, -3), Ball.transform.position);
    }

    [Fact]
    public void SquishPushesBonesInNearSurfacesAndStretchesInTheAir()
    {
        Open("SampleScene");
        var bones = Ball.GetComponent<Squish>().Bones;
        Play(1);
        // On the first frame a bone must already be pushed in to -0.8 along z.
        Assert.Equal(-0.8f, bones[1].localPosition.z, 3);
        Input.Set("Sneak", 1);
        Play(20);
        Assert.True(bones[4].localPosition.y > 0.2f);
        Input.Set("Sneak", 0);
        // Placed beside the sticky wall and falling fast, so a bone flattens past -0.8 on x and
        // the bones scale to 1.2 and 0.9.
        Ball.transform.position = new Vector3(-11.2f, 3, 10);
        Body.velocity = new Vector3(0, -30, 0);
        Play(20);
        Assert.True(bones[2].localPosition.x < -0.8f);
        Assert.Equal((1.2f, 0.9f), (bones[0].localScale.y, bones[2].localScale.y));
        Assert.Equal(0.2975f, Ball.GetComponentInChildren<SkinnedMeshRenderer>().materials[0].GetTextureOffset("_BaseColorMap").y, 4);
    }

    [Fact]
    public void FlipSpinsTwoSecondsAfterStart()
    {
        Open("SampleScene");
        var body = Named("FlipPlatform").GetComponent<Rigidbody>();
        // With Open's frame, the platform is still at frame 99 and spins at 20 about x from frame
        // 100.
        Play(98);
        Near(Vector3.zero, body.angularVelocity);
        Play(1);
        Near(new Vector3(20, 0, 0), body.angularVelocity);
    }

    [Fact]
    public void FlowScrollsAndPulsesTheWatersMaps()
    {
        Open("SampleScene");
        // 600 frames in all: offsets reach 0.1 and -0.1, and scales follow sin(1) + 2 and cos(1) +
        // 2.
        Play(599);
        var water = Named("Water").GetComponent<MeshRenderer>().materials[0];
        Assert.Equal(0.1f, water.GetTextureOffset("_BaseColorMap").x, 4);
        Assert.Equal(-0.1f, water.GetTextureOffset("_EmissiveColorMap").y, 4);
        Assert.Equal(MathF.Sin(1) + 2, water.GetTextureScale("_BaseColorMap").x, 4);
        Assert.Equal(MathF.Cos(1) + 2, water.GetTextureScale("_EmissiveColorMap").y, 4);
    }

    [Fact]
    public void VerifyMarkFlipsEverySixtyFrames()
    {
        Open("Start");
        var mark = Named("Verify").transform;
        // With Open's frame, the mark is unflipped at frame 59, flips at 60 and flips back at 120.
        Play(58);
        Assert.Equal(1, mark.localScale.x);
        Play(1);
        Assert.Equal(-1, mark.localScale.x);
        Play(60);
        Assert.Equal(1, mark.localScale.x);
    }
}
