// The scene, built in code as the host would load it: every object, component and serialized field
// that the scripts in src/ read. Clips are silent placeholders with a name and a length; there is
// no art.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// Build creates every object through Obj and UI and fills component fields by name through Add and
/// Set. Register only stores Build, and PlayerLoop runs it at load, holding back every Awake until
/// it returns.
/// </summary>
public static class TempleScene
{
    /// <summary>
    /// Program passes this same constant to PlayerLoop.Run, which looks the builder up by it, so
    /// Register must run first and the two names must match.
    /// </summary>
    public const string Name = "Temple";

    public static void Register() => PlayerLoop.AddScene(Name, Build);

    /// <summary>
    /// PlayerLoop sets its loading flag while this runs, so AddComponent and SetActive call no
    /// Awake here. That is what lets Add fill fields after AddComponent and still have them in
    /// place when each Awake first runs.
    /// </summary>
    static void Build()
    {
        GameObject game = Obj("GameController");
        GameObject errorCanvas = Obj("ErrorCanvas", active: false);
        GameObject errorName = Obj("ErrorName", errorCanvas);
        GameObject errorMessage = Obj("ErrorMessage", errorCanvas);
        errorName.AddComponent<Text>();
        errorMessage.AddComponent<Text>();
        Obj("ValueTransporter").AddComponent<ValueTransporter>();

        // Dianya walks along +x to the bell.
        GameObject player = Obj("Dianya", pos: new Vector3(-43, 0, 0));
        // A yaw of 90 turns local forward (0, 0, 1) into world (1, 0, 0), and every child offset
        // below is rotated the same way.
        player.transform.rotation = Quaternion.Euler(0, 90, 0);
        // Local (0, 1.5, 0.1) under that rotation lands at world (-42.9, 1.5, 0). EyeCamera below
        // uses the same offset, so it sits exactly at this eye.
        GameObject playerEye = Obj("DianyaEye", player, new Vector3(0, 1.5f, 0.1f));
        GameObject footL = Obj("FootL", player, new Vector3(-0.1f, 0, 0));
        GameObject footR = Obj("FootR", player, new Vector3(0.1f, 0, 0));
        foreach (GameObject foot in new[] { footL, footR })
        {
            foot.AddComponent<AudioSource>();
            Add<RandomSoundPlayer>(foot, "audioClips", new[] { Clip(foot.name + "-step1", 0.3f), Clip(foot.name + "-step2", 0.3f), Clip(foot.name + "-step3", 0.3f) });
        }
        // The Animator stub plays the first clip whose bool is true, so running wins if both bools
        // are set. Each clip's step events come from Steps.
        Add<Animator>(player, "clips", new[] { Steps("running", 0.7f), Steps("walking", 1f) });
        player.AddComponent<CharacterIKController>();
        player.AddComponent<AudioSource>();
        // The step events send 0 and then 1 to PlaySound on this object, and this array lists
        // FootL first and FootR second.
        Add<AnimatorEventReceiver>(player, "playSoundObjects", new[] { footL, footR });

        GameObject eyeCamera = Obj("EyeCamera", player, new Vector3(0, 1.5f, 0.1f));
        GameObject camera1 = Obj("SceneCamera1", pos: new Vector3(-19, 1.2f, 0));
        // A yaw of -90 turns this camera to face -x, back toward the player coming from x -43.
        // SceneCamera2 keeps the identity rotation and faces +z.
        camera1.transform.rotation = Quaternion.Euler(0, -90, 0);
        GameObject camera2 = Obj("SceneCamera2", pos: new Vector3(-22, 0.25f, -1.5f));
        foreach (GameObject camera in new[] { eyeCamera, camera1, camera2 })
        {
            camera.AddComponent<Camera>();
            Add<ObjectController>(camera, "objGameController", game);
        }
        GameObject terrainCamera = Obj("TerrainCamera"), backgroundCamera = Obj("BackgroundCamera", active: false), skyCamera = Obj("SkyCamera");
        foreach (GameObject camera in new[] { terrainCamera, backgroundCamera, skyCamera }) camera.AddComponent<Camera>();

        // 0 is the black fade, 2 to 4 the opening titles, 5 the flash, 6 the ending.
        GameObject[] canvases = new[] { "Fade", "Canvas1", "Title1", "Title2", "Title3", "Flash", "Ending" }.Select((name, i) => Obj(name, active: i == 0)).ToArray();
        for (int i = 0; i < canvases.Length; i++) canvases[i].AddComponent<CanvasGroup>().alpha = i == 0 ? 1 : 0;

        GameObject textWindow = Obj("TextWindow");
        textWindow.AddComponent<AudioSource>();
        GameObject windowText = UI("WindowText", textWindow, active: false);
        // All four window parts and the text object start inactive. The Text component is created
        // inside the argument list, so the field receives the component rather than its object.
        Add<TextWindowController>(textWindow, "windowBG", UI("WindowBG", textWindow, active: false), "windowFrameL", UI("WindowFrameL", textWindow, active: false),
            "windowFrameR", UI("WindowFrameR", textWindow, active: false), "windowRabbit", UI("WindowRabbit", textWindow, active: false), "text", windowText.AddComponent<Text>(),
            "audioClips", new[] { Clip("blip-dianya", 0.1f), Clip("blip-bell", 0.1f) }, "audioClipP", Clip("blip-p", 0.1f));

        // The counter's panel sits above the view until OpenCounter slides it down.
        GameObject counter = Obj("KleshasCounter");
        // UI sets anchoredPosition to (0, 200), so the panel's local position is (0, 200, 0) under
        // a counter at the origin.
        GameObject panel = UI("CounterPanel", counter, 200);
        GameObject image = UI("CounterImage", panel);
        GameObject description = UI("CounterDescription", panel);
        GameObject count = UI("CounterText", panel);
        image.AddComponent<Image>();
        description.AddComponent<Text>().text = "Kleshas";
        count.AddComponent<Text>().text = "108";
        Add<CounterController>(counter, "gameController", game, "panel", panel, "image", image, "description", description, "counter", count);

        // The piece starts off its rest pose at local zero.
        GameObject bell = Obj("Bell");
        GameObject bellCenter = Obj("BellCenter", bell, new Vector3(0, 2, 0));
        GameObject bellFront = Obj("BellFront", bell, new Vector3(-4, 2, 0));
        GameObject bellMain = Obj("BellMain", bell);
        GameObject bellPiece = Obj("BellPiece", bell, new Vector3(0.5f, 5.5f, 0.5f));
        bellPiece.transform.localRotation = Quaternion.Euler(20, 0, 15);
        GameObject bellPieceCenter = Obj("BellPieceCenter", bellPiece, new Vector3(0, 0.5f, 0));
        GameObject bellParticle = Obj("BellParticle", bell, active: false);
        bell.AddComponent<AudioSource>();
        foreach (GameObject part in new[] { bell, bellMain, bellPiece }) Add<ObjectController>(part, "objGameController", game);
        foreach (GameObject part in new[] { bellMain, bellPiece }) part.AddComponent<Renderer>().material.SetColor("_EmissionColor", Color.black);

        GameObject log = Obj("Log", pos: new Vector3(-8, 40, 0));
        log.AddComponent<AudioSource>();
        Add<ObjectController>(log, "objGameController", game);

        GameObject soundCenter = Obj("SoundCenter");
        soundCenter.AddComponent<AudioSource>();
        AudioSource musicSource = Obj("MusicSource").AddComponent<AudioSource>();
        AudioSource envSoundSource = Obj("EnvSoundSource").AddComponent<AudioSource>();
        // Creating the mixer adds it to AudioMixer.all, which PlayerLoop clears before each build,
        // so the screen block lists only this mixer and these two starting values.
        var mixer = new AudioMixer();
        mixer.SetFloat("Master", -80);
        mixer.SetFloat("SoundEffect", 0);

        GameObject sun = Obj("Sun");
        sun.AddComponent<Light>();
        sun.AddComponent<SunController>();

        GameObject volume = Obj("PostProcessVolume");
        PostProcessVolume postProcessVolume = volume.AddComponent<PostProcessVolume>();
        postProcessVolume.profile.settings.Add(new ColorGrading());
        postProcessVolume.profile.settings.Add(new LensDistortion());
        Add<PostProcessVolumeController>(volume, "postProcessVolume", postProcessVolume);

        // The ring is a child of a full-screen rect at the screen's centre.
        GameObject shockwaveCanvas = Obj("ShockwaveCanvas");
        shockwaveCanvas.AddComponent<CanvasGroup>().alpha = 0;
        GameObject fullScreen = UI("ShockwaveScreen", shockwaveCanvas);
        // ShockwaveCanvas sits at the origin, so this world position is also the local one: (960,
        // 540, 0) for the stub's 1920 by 1080 screen.
        fullScreen.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        fullScreen.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        GameObject ring = UI("ShockwaveRing", fullScreen, active: false);
        ring.AddComponent<Image>();

        // These controller objects exist before their components because ShockwaveController below
        // is given the ViewController object before ViewController itself is added.
        GameObject view = Obj("ViewController");
        GameObject shockwave = Obj("ShockwaveController");
        GameObject audio = Obj("AudioController");
        GameObject material = Obj("MaterialController");
        GameObject animation = Obj("AnimationController");
        GameController gameController = Add<GameController>(game, "uiErrorCanvas", errorCanvas, "uiErrorName", errorName, "uiErrorMessage", errorMessage);
        // AudioController receives the GameController component rather than its object. The same
        // GameController then gets the AudioController back in its audioController field.
        Set(gameController, "audioController", Add<AudioController>(audio, "gameController", gameController, "musicSource", musicSource, "music", new[] { Clip("theme", 180), Clip("ending", 20) },
            "envSoundSource", envSoundSource, "envSounds", new[] { Clip("ambience", 60) }, "audioMixer", mixer));
        Add<ShockwaveController>(shockwave, "gameController", game, "viewController", view, "canvas", shockwaveCanvas, "image", ring);
        Add<ViewController>(view, "objCameras", new[] { eyeCamera, camera1, camera2 }, "objCameraTerrain", terrainCamera, "objCameraBackground", backgroundCamera, "objCameraSky", skyCamera,
            "canvases", canvases, "objGameController", game, "objPostProcessVolumeController", volume, "objShockwaveController", shockwave);
        material.AddComponent<MaterialController>();
        Add<AnimationController>(animation, "playerObject", player);

        // objMusicSource takes the source's object, not the AudioSource. Each clip's length
        // follows from Clip, for example 8 s for the bell.
        Add<GameScript>(Obj("GameScript"), "gameController", game, "sunController", sun, "viewController", view, "materialController", material,
            "animationController", animation, "audioController", audio, "textWindowController", textWindow, "postProcessVolumeController", volume,
            "kleshasCounter", counter, "shockwaveController", shockwave, "objError", errorCanvas,
            "objCameraPlayerEye", eyeCamera, "objCameraScene1", camera1, "objCameraScene2", camera2, "objCameraBackground", backgroundCamera,
            "objSoundCenter", soundCenter, "objMusicSource", musicSource.gameObject, "objPlayer", player, "objPlayerEye", playerEye,
            "objBell", bell, "objBellCenter", bellCenter, "objBellFront", bellFront, "objBellMain", bellMain, "objBellPiece", bellPiece,
            "objBellPieceCenter", bellPieceCenter, "objBellParticle", bellParticle, "objLog", log,
            "acDrag", Clip("drag", 2), "acSwingL", Clip("swing-l", 1), "acSwingM", Clip("swing-m", 1), "acSonic", Clip("sonic", 1),
            "acGachan", Clip("gachan", 0.5f), "acMagic", Clip("magic", 1.5f), "acVoice", Clip("voice", 1), "acBell", Clip("bell", 8));
    }

    /// <summary>
    /// pos is local, so for a child it is measured in its parent's position and rotation. With no
    /// parent, the object is a root and pos is world.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, Vector3 pos = default, bool active = true)
    {
        var obj = new GameObject(name);
        obj.transform.parent = parent?.transform;
        obj.transform.localPosition = pos;
        obj.SetActive(active);
        return obj;
    }

    static GameObject UI(string name, GameObject parent, float y = 0, bool active = true)
    {
        GameObject obj = Obj(name, parent, active: active);
        // AddComponent<RectTransform> replaces the plain transform and keeps only its parent, so
        // position comes from anchoredPosition alone. This must happen before any child is
        // parented here, or the child would keep the discarded transform as its parent.
        obj.AddComponent<RectTransform>().anchoredPosition = new Vector2(0, y);
        return obj;
    }

    /// <summary>Wires serialized fields by name, as the scene file would.</summary>
    static T Set<T>(T component, params object[] fields)
    {
        // fields alternates names and values. An odd count ends in IndexOutOfRangeException on the
        // last name.
        for (int i = 0; i < fields.Length; i += 2)
        {
            // A misspelled name, or a private field declared in a base class of T, gives null, and
            // SetValue then throws NullReferenceException. A value of the wrong type throws
            // ArgumentException.
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
        }
        return component;
    }

    /// <summary>
    /// Returns the filled component, so it can be passed as another field's value.
    /// </summary>
    static T Add<T>(GameObject obj, params object[] fields) where T : Component, new() => Set(obj.AddComponent<T>(), fields);

    /// <summary>
    /// This makes one channel at 44100 Hz with seconds times 44100 samples. AudioClip.Create
    /// divides back, so Clip("bell", 8) gives 352800 samples and an 8 s length.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    /// <summary>A walk or run state whose events sound the left foot, then the right.</summary>
    static AnimationClip Steps(string state, float length) => new AnimationClip
    {
        name = state,
        length = length,
        events = new[] { Step(length * 0.25f, 0), Step(length * 0.75f, 1) },
    };

    /// <summary>
    /// Steps places these at a quarter and three quarters of a clip, 0.175 s and 0.525 s for the
    /// 0.7 s running clip. The Animator stub sends PlaySound with this foot number to every
    /// MonoBehaviour on the player.
    /// </summary>
    static AnimationEvent Step(float time, int foot) => new AnimationEvent { time = time, functionName = "PlaySound", intParameter = foot };
}
