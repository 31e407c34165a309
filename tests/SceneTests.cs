/*
 * Covers the sun, cameras, moving objects, walking and the transporter that survives a reload.
 * Each test loads the scene without its script, calls a controller found by name, then runs
 * Play.Seconds or one PlayerLoop.Frame and checks the transforms, render settings and components
 * that changed.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SunTests
{
    [Fact]
    public void SunIsDownAtSixAndUpOnTheEpilogueMorning()
    {
        Play.Load(script: false);
        var sun = Play.Get<SunController>("Sun");
        // At load the sun light is black and the ambient light holds this night value.
        Assert.Equal(new Color(0.105f, 0.1f, 0.11f), RenderSettings.ambientLight);
        Assert.Equal(Color.black, Play.Get<Light>("Sun").color);

        // A morning time and place take effect on the next frame: the sun colour has full red,
        // partial green and some reflection intensity.
        sun.SetDateTime(new DateTime(2025, 1, 1, 8, 25, 0));
        sun.SetGeoLocation(43.4f, 143.9f, -45);
        PlayerLoop.Frame();
        Assert.Equal(1f, Play.Get<Light>("Sun").color.r);
        Assert.InRange(Play.Get<Light>("Sun").color.g, 0.376f, 0.774f);
        Assert.InRange(RenderSettings.reflectionIntensity, 0.17f, 0.5f);

        // AutoTimeAdd with 120 moves the clock about 120 s for each second of play, so
        // Play.Seconds(1) must land between 110 s and 130 s.
        sun.AutoTimeAdd(true, 120);
        Play.Seconds(1);
        Assert.InRange((sun.GetDateTime() - new DateTime(2025, 1, 1, 8, 25, 0)).TotalSeconds, 110, 130);
    }

    [Fact]
    public void GeoLocationIsClamped()
    {
        Play.Load(script: false);
        var sun = Play.Get<SunController>("Sun");
        sun.SetGeoLocation(100, -200, 400);
        // Each value is clamped separately: 100 becomes 90, -200 becomes -180 and 400 becomes 360.
        Assert.Equal(new Vector3(90, -180, 360), sun.GetGeoLocation());
    }

    [Fact]
    public void ADayPastTheMonthsEndIsTakenAsItsLastDay()
    {
        Play.Load(script: false);
        var sun = Play.Get<SunController>("Sun");
        sun.SetDateTime(new DateTime(2025, 1, 31, 12, 0, 0));
        // The month is written straight into the private field, so the day stays 31. On the next
        // frame month 2, day 31 becomes the 28th, February's last day in that non-leap year, and
        // at noon the sun is lit.
        typeof(SunController).GetField("dtMonth", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sun, 2);
        PlayerLoop.Frame();
        Assert.Equal(new DateTime(2025, 2, 28, 12, 0, 0), sun.GetDateTime());
        Assert.NotEqual(Color.black, Play.Get<Light>("Sun").color);
    }
}

public class ViewTests
{
    static ViewController View => Play.Get<ViewController>("ViewController");

    [Fact]
    public void ChangeCameraActivatesOneAndPointsTheShockwaveAtIt()
    {
        Play.Load(script: false);
        // The calls with 3 and -1 leave camera 2 as the active one, and the shockwave controller's
        // cam is set to its Camera.
        View.ChangeCamera(2);
        View.ChangeCamera(3);
        View.ChangeCamera(-1);
        Assert.False(Play.Find("EyeCamera").activeInHierarchy);
        Assert.False(Play.Find("SceneCamera1").activeInHierarchy);
        Assert.True(Play.Find("SceneCamera2").activeInHierarchy);
        Assert.Same(Play.Get<Camera>("SceneCamera2"), Play.Get<ShockwaveController>("ShockwaveController").cam);
    }

    [Fact]
    public void FovMovesReachTheirVerticalAngle()
    {
        Play.Load(script: false);
        Camera eye = Play.Get<Camera>("EyeCamera");
        // The angle given is horizontal and is stored as a vertical angle: 2·atan(tan 45° · 9/16)
        // = 2·atan(0.5625) ≈ 58.72°. All checked values fit a 16:9 screen.
        View.ChangeFOV(90, 1, true);
        Play.Seconds(0.5f);
        Assert.InRange(eye.fieldOfView, 44f, 58f);
        Play.Seconds(0.6f);
        Assert.Equal(58.72f, eye.fieldOfView, 2);

        // The first frame shows the start value, 60, converted to 2·atan(tan 30° · 9/16) ≈ 35.98°,
        // and after 1.1 s it reaches 58.72° for 90.
        View.ChangeFOVFromTo(60, 90, 1, false);
        PlayerLoop.Frame();
        Assert.Equal(35.98f, eye.fieldOfView, 2);
        Play.Seconds(1.1f);
        Assert.Equal(58.72f, eye.fieldOfView, 2);

        // The angle applies at once: 100 gives 2·atan(tan 50° · 9/16) ≈ 67.67°.
        View.ChangeCameraWithFOV(1, 100);
        Assert.Equal(67.67f, Play.Get<Camera>("SceneCamera1").fieldOfView, 2);
    }

    [Fact]
    public void BrightnessFadesAndCanvasFadesGoOnWhilePaused()
    {
        Play.Load(script: false);
        var post = Play.Get<PostProcessVolumeController>("PostProcessVolume");
        // Brightness moves to 0.4 over 1 s, so it is near 0.2 at the halfway point.
        View.ChangeBrightness(0.4f, 1);
        Play.Seconds(0.5f);
        Assert.InRange(post.brightness, 0.15f, 0.25f);
        Play.Seconds(0.6f);
        Assert.Equal(0.4f, post.brightness);

        View.CloseCanvas(0, 0.5f);
        Play.Seconds(0.6f);
        Assert.False(Play.Find("Fade").activeInHierarchy);

        // While paused, canvas fades still run to alpha 1, but a brightness change is not applied,
        // even one with time 0.
        Play.Get<GameController>("GameController").SetPause(true);
        View.OpenCanvas(5, 0.5f);
        View.ChangeBrightness(0, 0);
        Play.Seconds(0.6f);
        Assert.Equal(1, Play.Get<CanvasGroup>("Flash").alpha);
        Assert.Equal(0.4f, post.brightness);
    }
}

public class ObjectTests
{
    [Fact]
    public void MovesReachTheirTargetsOverTimeGlobalAndLocal()
    {
        Play.Load(script: false);
        Transform log = Play.Find("Log").transform, piece = Play.Find("BellPiece").transform;
        // Log starts at (-8, 40, 0), so halfway through its 1 s move to y 10 it sits near y 25.
        Play.Get<ObjectController>("Log").SetPosition(new Vector3(0, 10, 0), 1, false, false, 1, false);
        Play.Get<ObjectController>("Log").SetRotation(0, 90, 0, 1, true, false, 1, false);
        Play.Get<ObjectController>("BellPiece").SetPosition(Vector3.zero, 1, true, false, 1, true);
        Play.Get<ObjectController>("BellPiece").SetRotation(0, 0, 0, 0.5f, false, true, 2, true);
        Play.Seconds(0.5f);
        Assert.InRange(log.position.y, 20f, 30f);
        Play.Seconds(0.6f);
        Play.Near(new Vector3(0, 10, 0), log.position);
        Play.Near(Vector3.right, log.forward);
        Play.Near(Vector3.zero, piece.localPosition);
        Play.Near(Vector3.forward, piece.localRotation * Vector3.forward);
        Play.Near(Vector3.up, piece.localRotation * Vector3.up);

        // Dianya, the eye camera's parent, faces +x.
        Play.Get<ObjectController>("EyeCamera").SetRotation(30, 0, 0, 0, false, false, 1, true);
        PlayerLoop.Frame();
        Play.Near(new Vector3(0.866f, 0.5f, 0), Play.Find("EyeCamera").transform.forward);
    }

    [Fact]
    public void AddsAreRelativeAndLookAtFacesTheTarget()
    {
        Play.Load(script: false);
        var log = Play.Get<ObjectController>("Log");
        // With time 0 the adds apply within one frame. Log moves from (-8, 40, 0) to (-8, 41, 0),
        // and a yaw of 90 with a pitch of 30 gives forward (0.866, 0.5, 0).
        log.PositionAdd(new Vector3(0, 1, 0), 0, false, false, 1, false);
        log.RotationAdd(30, 90, 0, 0, false, false, 1, false);
        PlayerLoop.Frame();
        Play.Near(new Vector3(-8, 41, 0), log.transform.position);
        Play.Near(new Vector3(0.866f, 0.5f, 0), log.transform.forward);

        log.SetPositionFromTo(Vector3.zero, new Vector3(0, 10, 0), 0, false, false, 1, false);
        log.SetRotationFromTo(0, 0, 0, 0, 90, 0, 0, false, false, 1, false);
        PlayerLoop.Frame();
        // Adds over 1 s start from the pose just set. Halfway through, the yaw is 90 + 45 = 135°,
        // so forward is about (0.71, 0, -0.71) and y is about 10.5.
        log.PositionAdd(new Vector3(0, 1, 0), 1, false, false, 1, false);
        log.RotationAdd(0, 90, 0, 1, false, false, 1, false);
        Play.Seconds(0.5f);
        Assert.InRange(log.transform.position.y, 10.3f, 10.7f);
        Assert.True(log.transform.forward.z < -0.5f, $"forward {log.transform.forward}");

        Transform camera = Play.Find("SceneCamera2").transform, target = Play.Find("BellCenter").transform;
        // After 0.6 s, past the 0.5 s turn, the camera's forward equals the unit direction to
        // BellCenter.
        Play.Get<ObjectController>("SceneCamera2").StartLookAt(target.gameObject, 0.5f, true, false, 1);
        Play.Seconds(0.6f);
        Play.Near((target.position - camera.position).normalized, camera.forward);
    }

    [Fact]
    public void ShakeEndsOnTheCachedPoseAndNothingMovesWhilePaused()
    {
        Play.Load(script: false);
        Transform camera = Play.Find("SceneCamera1").transform;
        Vector3 position = camera.position;
        // The shake moves the camera off its pose, then ends exactly on the cached position, still
        // facing -x.
        Play.Get<ObjectController>("SceneCamera1").StartVibration(0.5f, 10, true, true, 0, false, false, 1);
        Play.Seconds(0.1f);
        Assert.NotEqual(position, camera.position);
        Play.Seconds(0.5f);
        Play.Near(position, camera.position, 0);
        Play.Near(Vector3.right * -1, camera.forward);

        // Shaking reads the pose back: the eye camera's parent is turned, so its local rotation must be too.
        var eye = Play.Get<ObjectController>("EyeCamera");
        // A world angle of 30 gives forward (0, sin 30°, cos 30°). The shake that follows, with
        // its second argument 0, must keep that forward.
        eye.SetRotation(30, 0, 0, 0, false, false, 1, false);
        PlayerLoop.Frame();
        eye.StartVibration(1, 0, false, true, 0, false, false, 1);
        PlayerLoop.Frame();
        Play.Near(new Vector3(0, 0.5f, 0.866f), eye.transform.forward);

        // While paused, a SetPosition with time 0 is held for 0.5 s and applied on the first frame
        // after unpausing.
        Play.Get<GameController>("GameController").SetPause(true);
        Play.Get<ObjectController>("SceneCamera1").SetPosition(Vector3.zero, 0, false, false, 1, false);
        Play.Seconds(0.5f);
        Assert.Equal(position, camera.position);
        Play.Get<GameController>("GameController").SetPause(false);
        PlayerLoop.Frame();
        Assert.Equal(Vector3.zero, camera.position);
    }
}

public class WalkingTests
{
    [Fact]
    public void SpeedBandsDriveTheAnimatorAndDianyaMovesAlongHerFacing()
    {
        Play.Load(script: false);
        var walk = Play.Get<AnimationController>("AnimationController");
        Animator animator = Play.Get<Animator>("Dianya");
        // Each tuple holds a speed, the expected walking and running flags and the speed shown. -2
        // shows as -1 and still walks, 0.1 stands still, 1 walks and 3 also runs.
        foreach ((float speed, bool walking, bool running, float shown) in new[] { (-2f, true, false, -1f), (0.1f, false, false, 0.1f), (1f, true, false, 1f), (3f, true, true, 3f) })
        {
            walk.speedForward = speed;
            PlayerLoop.Frame();
            Assert.Equal(walking, animator.bools["walking"]);
            Assert.Equal(running, animator.bools["running"]);
            Assert.Equal(shown, animator.floats["speed"]);
        }

        // ToWalking moves Dianya 1 unit along her facing, +x, in 1 s.
        walk.ToWalking();
        Vector3 start = Play.Find("Dianya").transform.position;
        Play.Seconds(1);
        Play.Near(start + new Vector3(1, 0, 0), Play.Find("Dianya").transform.position);
    }
}

public class TransporterTests
{
    [Fact]
    public void FirstTransporterSurvivesAReloadAndCarriesTheCount()
    {
        Play.Load(script: false);
        // The transporter from the first load survives the reload as the same object, and no
        // second copy remains.
        GameObject first = ValueTransporter.Instance;
        first.GetComponent<ValueTransporter>().AddUndo();
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        PlayerLoop.Frame();
        Assert.True(first);
        Assert.True(first == ValueTransporter.Instance);
        Assert.Single(PlayerLoop.objects, o => o.name == "ValueTransporter");
        // The undo added before the reload reaches GameScript's private undo field after one more
        // frame.
        PlayerLoop.Frame();
        Assert.Equal(1, Play.Field<int>(Play.Get<GameScript>("GameScript"), "undo"));
    }
}
