/*
 * Drives a set of switchable gameplay cameras and keeps terrain, background and sky cameras in
 * step with whichever one is active. It also runs timed tweens for the main camera's field of
 * view, the post-process brightness and the alpha of a list of UI canvases. The public methods
 * only record a target, a duration and a start flag. Update consumes each flag on the next frame,
 * captures the start time and value, and interpolates until the normalized time passes 1. FOV,
 * camera sync and brightness stop while the game is paused. Canvas fades keep running on their own
 * clock.
 */
using UnityEngine;

#pragma warning disable 0649

public class ViewController : MonoBehaviour
{
    [Header("Objects")]
    [SerializeField]
    private GameObject[] objCameras;
    [SerializeField]
    private GameObject objCameraTerrain;
    [SerializeField]
    private GameObject objCameraBackground;
    [SerializeField]
    private GameObject objCameraSky;
    [Space(10)]
    [SerializeField]
    private GameObject[] canvases;
    [Space(10)]
    [SerializeField]
    private GameObject objGameController;
    [SerializeField]
    private GameObject objPostProcessVolumeController;
    [SerializeField]
    private GameObject objShockwaveController;

    [Header("Misc")]
    [Range(30.0f, 120.0f)]
    [SerializeField]
    private float defaultHorizontalFOV = 70.0f;
    [SerializeField]
    private float terrainCenterX;
    [SerializeField]
    private float terrainCenterY;
    [SerializeField]
    private float terrainCenterZ = 2000.0f;
    [Range(1.0f, 1000.0f)]
    [SerializeField]
    private float terrainScaleFactor = 100.0f;

    /// <summary>
    /// Index into objCameras and cameras of the camera treated as main; every sync and FOV tween
    /// reads it, and it stays 0 until ChangeCamera or ChangeCameraWithFOV sets it.
    /// </summary>
    private int mainIndex;
    private float[] fovOfCameras;
    private Camera[] cameras;
    private Camera cameraTerrain;
    private Camera cameraBackground;
    private Camera cameraSky;
    private GameController gameController;
    private PostProcessVolumeController postProcessVolumeController;
    private ShockwaveController shockwaveController;
    /// <summary>
    /// FOV tween state: the Start flag is a request consumed by Update, Now means interpolation is
    /// running, and fovMoveStartIsDefined tells Update to keep the start value set by
    /// ChangeFOVFromTo instead of sampling the current FOV.
    /// </summary>
    private bool fovMoveStart;
    private bool fovMoveNow;
    private bool fovMoveIsSineCurve;
    private float fovMoveTime;
    private float fovMoveStartTime;
    private float fovMoveStartValue;
    private float fovMoveTargetValue;
    private bool fovMoveStartIsDefined;
    /// <summary>
    /// Brightness tween state, following the same request-then-run pattern as the FOV fields, on
    /// postProcessVolumeController.brightness.
    /// </summary>
    private bool brightnessTransitionStart;
    private bool brightnessTransitionNow;
    private float brightnessTransitionTime;
    private float brightnessTransitionStartTime;
    private float brightnessTransitionStartValue;
    private float brightnessTransitionTargetValue;
    /// <summary>
    /// Per-canvas tween state, indexed in parallel with canvases; Start sizes every array to
    /// canvases.Length.
    /// </summary>
    private bool[] canvasTransitionStart;
    private bool[] canvasTransitionNow;
    private float[] canvasTransitionTime;
    private float[] canvasTransitionStartTime;
    private float[] canvasTransitionStartValue;
    private float[] canvasTransitionTargetValue;
    /// <summary>
    /// Private clock for canvas fades, advanced in Update by the last nonzero frame delta, so fades
    /// still progress when Time.deltaTime is zero.
    /// </summary>
    private float now;
    private float deltaTime;

    void Start()
    {
        // Every gameplay camera gets the same vertical FOV, derived from defaultHorizontalFOV and
        // the aspect of camera mainIndex (0 here). cameras[0] is filled on the first pass before
        // any read of it.
        fovOfCameras = new float[objCameras.Length];
        cameras = new Camera[objCameras.Length];

        for (int i = 0; i < objCameras.Length; i++)
        {
            cameras[i] = objCameras[i].GetComponent<Camera>();
            fovOfCameras[i] = HorizontalToVerticalFov(defaultHorizontalFOV, cameras[mainIndex].aspect);
            cameras[i].fieldOfView = fovOfCameras[i];
        }
        cameraTerrain = objCameraTerrain.GetComponent<Camera>();
        cameraBackground = objCameraBackground.GetComponent<Camera>();
        cameraSky = objCameraSky.GetComponent<Camera>();
        gameController = objGameController.GetComponent<GameController>();
        postProcessVolumeController = objPostProcessVolumeController.GetComponent<PostProcessVolumeController>();
        shockwaveController = objShockwaveController.GetComponent<ShockwaveController>();

        // Seeds the tween endpoints with the default FOV, so a tween that starts with a defined
        // start value but was never configured holds still.
        fovMoveStartValue = HorizontalToVerticalFov(defaultHorizontalFOV, cameras[mainIndex].aspect);
        fovMoveTargetValue = fovMoveStartValue;

        // Start and target both equal the current brightness, so brightness stays unchanged until
        // ChangeBrightness is called.
        brightnessTransitionTargetValue = postProcessVolumeController.brightness;
        brightnessTransitionStartValue = brightnessTransitionTargetValue;

        canvasTransitionStart = new bool[canvases.Length];
        canvasTransitionNow = new bool[canvases.Length];
        canvasTransitionTime = new float[canvases.Length];
        canvasTransitionStartTime = new float[canvases.Length];
        canvasTransitionStartValue = new float[canvases.Length];
        canvasTransitionTargetValue = new float[canvases.Length];
    }

    void Update()
    {
        // While paused, the camera rig and brightness freeze, but the canvas loop below still
        // runs.
        if (!gameController.GetPause())
        {
            float fov = cameras[mainIndex].fieldOfView;

            // The request is consumed here so the start time and value come from the frame the
            // tween begins. A second request mid-tween restarts from the current FOV. When several
            // calls land in one frame, the last one's fields win.
            if (fovMoveStart)
            {
                fovMoveStart = false;
                fovMoveNow = true;
                fovMoveStartTime = Time.time;
                if (!fovMoveStartIsDefined)
                {
                    fovMoveStartValue = fov;
                }
            }
            if (fovMoveNow)
            {
                if (fovMoveTime > 0)
                {
                    // Normalized progress: with sec = 2 and a start at Time.time 10, Time.time 11
                    // gives 0.5, halfway between start and target. Past 1 the FOV snaps to the
                    // target and the tween ends.
                    float time = (Time.time - fovMoveStartTime) / fovMoveTime;
                    if (time > 1.0f)
                    {
                        fov = fovMoveTargetValue;
                        fovMoveNow = false;
                    }
                    else
                    {
                        if (fovMoveIsSineCurve)
                        {
                            // Remaps linear progress through Util.LinearToCosine before the lerp
                            // when the sine flag was passed.
                            time = Util.LinearToCosine(time);
                        }
                        fov = Util.LerpFloat(fovMoveStartValue, fovMoveTargetValue, time);
                    }
                }
                else
                {
                    // A duration of zero or less skips interpolation and applies the target on the
                    // first frame.
                    fov = fovMoveTargetValue;
                    fovMoveNow = false;
                }
                cameras[mainIndex].fieldOfView = fov;
            }

            Vector3 pos = cameras[mainIndex].transform.position;
            // The terrain camera flies through a scaled-down copy of the world. Example: main at
            // (500, 0, 1000) with scale 100 and center (0, 0, 2000) gives (5, 0, 2010).
            Vector3 posTerrain = new Vector3(terrainCenterX, terrainCenterY, terrainCenterZ) + pos / terrainScaleFactor;

            objCameraTerrain.transform.position = posTerrain;
            objCameraTerrain.transform.rotation = cameras[mainIndex].transform.rotation;
            cameraTerrain.fieldOfView = cameras[mainIndex].fieldOfView;

            // Multiplying on the left turns the main rotation a further -90 degrees about world
            // up, so the background camera always looks 90 degrees to one side of the main view.
            objCameraBackground.transform.rotation = Quaternion.AngleAxis(-90.0f, Vector3.up) * cameras[mainIndex].transform.rotation;
            cameraBackground.fieldOfView = cameras[mainIndex].fieldOfView;

            objCameraSky.transform.rotation = cameras[mainIndex].transform.rotation;
            cameraSky.fieldOfView = cameras[mainIndex].fieldOfView;

            // Same start-capture logic as the FOV tween; the start value is always the brightness
            // at the moment the tween begins.
            if (brightnessTransitionStart)
            {
                brightnessTransitionStart = false;
                brightnessTransitionNow = true;
                brightnessTransitionStartTime = Time.time;
                brightnessTransitionStartValue = postProcessVolumeController.brightness;
            }
            if (brightnessTransitionNow)
            {
                if (brightnessTransitionTime > 0)
                {
                    float time = (Time.time - brightnessTransitionStartTime) / brightnessTransitionTime;
                    if (time > 1.0f)
                    {
                        postProcessVolumeController.brightness = brightnessTransitionTargetValue;
                        brightnessTransitionNow = false;
                    }
                    else
                    {
                        postProcessVolumeController.brightness = Util.LerpFloat(brightnessTransitionStartValue, brightnessTransitionTargetValue, time);
                    }
                }
                else
                {
                    postProcessVolumeController.brightness = brightnessTransitionTargetValue;
                    brightnessTransitionNow = false;
                }
            }
        }

        for (int i = 0; i < canvases.Length; i++)
        {
            // Inactive canvases are skipped, so a pending fade on one waits until something
            // activates it. Each canvas needs a CanvasGroup.
            if (canvases[i].activeInHierarchy)
            {
                CanvasGroup canvasGroup = canvases[i].GetComponent<CanvasGroup>();

                if (canvasTransitionStart[i])
                {
                    canvasTransitionStart[i] = false;
                    canvasTransitionNow[i] = true;
                    // Canvas fades are timed with the private clock now rather than Time.time,
                    // unlike the FOV and brightness tweens.
                    canvasTransitionStartTime[i] = now;
                    canvasTransitionStartValue[i] = canvasGroup.alpha;
                }
                if (canvasTransitionNow[i])
                {
                    if (canvasTransitionTime[i] > 0)
                    {
                        float time = (now - canvasTransitionStartTime[i]) / canvasTransitionTime[i];
                        if (time > 1.0f)
                        {
                            canvasGroup.alpha = canvasTransitionTargetValue[i];
                            canvasTransitionNow[i] = false;

                            // A fade that ends at exactly zero alpha deactivates the canvas; any
                            // other target leaves it active.
                            if (canvasGroup.alpha == 0.0f)
                            {
                                canvases[i].SetActive(false);
                            }
                        }
                        else
                        {
                            canvasGroup.alpha = Util.LerpFloat(canvasTransitionStartValue[i], canvasTransitionTargetValue[i], time);
                        }
                    }
                    else
                    {
                        canvasGroup.alpha = canvasTransitionTargetValue[i];
                        canvasTransitionNow[i] = false;

                        if (canvasGroup.alpha == 0.0f)
                        {
                            canvases[i].SetActive(false);
                        }
                    }
                }
            }
        }

        // A near-zero delta reuses the previous frame's delta, so now keeps advancing. Before the
        // first nonzero frame it adds 0.
        if (!Mathf.Approximately(Time.deltaTime, 0))
        {
            deltaTime = Time.deltaTime;
        }
        now += deltaTime;
    }

    /// <summary>
    /// Halves the horizontal angle, converts it to radians, and divides its tangent by the aspect
    /// ratio to get the vertical half-angle.
    /// </summary>
    float HorizontalToVerticalFov(float h, float aspect)
    {
        // 2 * Rad2Deg turns the half-angle back into a full angle in degrees.
        // Example: h = 90 at aspect 16/9 gives 2 * atan(1 / 1.778) ≈ 58.7 degrees vertical.
        return 2 * Mathf.Rad2Deg * Mathf.Atan(Mathf.Tan((h * 0.5f) * Mathf.Deg2Rad) / aspect);
    }

    /// <summary>
    /// Inverse of HorizontalToVerticalFov, multiplying the tangent by aspect instead: v = 58.7 at
    /// aspect 16/9 returns about 90.
    /// </summary>
    float VerticalToHorizontalFov(float v, float aspect)
    {
        return 2 * Mathf.Rad2Deg * Mathf.Atan(Mathf.Tan((v * 0.5f) * Mathf.Deg2Rad) * aspect);
    }

    /// <summary>
    /// Out-of-range indices are ignored. The chosen camera is activated and handed to the shockwave
    /// controller, all others are deactivated, and null slots are skipped. The FOV is left as it
    /// was.
    /// </summary>
    public void ChangeCamera(int index)
    {
        if (index < 0 || index >= objCameras.Length)
        {
            return;
        }

        mainIndex = index;

        for (int i = 0; i < objCameras.Length; i++)
        {
            if(objCameras[i] == null)
            {
                continue;
            }

            if (i == mainIndex)
            {
                objCameras[i].SetActive(true);
                shockwaveController.mainCamera = objCameras[i];
                shockwaveController.cam = objCameras[i].GetComponent<Camera>();
            }
            else
            {
                objCameras[i].SetActive(false);
            }
        }
    }

    public void ChangeCameraWithFOV(int index, float horizontalDegrees)
    {
        if (index < 0 || index >= objCameras.Length)
        {
            return;
        }

        // Only horizontal angles strictly between 0 and 180 degrees are accepted; at 180 the
        // half-angle tangent is unbounded.
        if (horizontalDegrees <= 0 || horizontalDegrees >= 180.0f)
        {
            return;
        }

        mainIndex = index;

        // Uses the aspect of the newly selected camera and applies the result at once, with no
        // tween.
        float fov = HorizontalToVerticalFov(horizontalDegrees, cameras[mainIndex].aspect);

        for (int i = 0; i < objCameras.Length; i++)
        {
            if (objCameras[i] == null)
            {
                continue;
            }

            if (i == mainIndex)
            {
                objCameras[i].SetActive(true);
                cameras[i].fieldOfView = fov;
                fovOfCameras[i] = fov;
                shockwaveController.mainCamera = objCameras[i];
                shockwaveController.cam = objCameras[i].GetComponent<Camera>();
            }
            else
            {
                objCameras[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Tweens the main camera's FOV from wherever it is when Update picks up the request to the
    /// given horizontal angle. The angle is not range-checked here.
    /// </summary>
    public void ChangeFOV(float horizontalDegrees, float sec, bool sine)
    {
        float fov = HorizontalToVerticalFov(horizontalDegrees, cameras[mainIndex].aspect);
        fovMoveStartIsDefined = false;
        fovMoveTargetValue = fov;
        // Records the target as the camera's stored FOV right away, before the tween has finished.
        fovOfCameras[mainIndex] = fov;
        fovMoveTime = sec;
        fovMoveIsSineCurve = sine;
        fovMoveStart = true;
    }

    /// <summary>
    /// Unlike ChangeFOV, the start value is fixed here, so the FOV jumps to the from angle when the
    /// tween begins. fovOfCameras is not updated.
    /// </summary>
    public void ChangeFOVFromTo(float horizontalDegreesFrom, float horizontalDegreesTo, float sec, bool sine)
    {
        fovMoveStartIsDefined = true;
        fovMoveStartValue = HorizontalToVerticalFov(horizontalDegreesFrom, cameras[mainIndex].aspect);
        fovMoveTargetValue = HorizontalToVerticalFov(horizontalDegreesTo, cameras[mainIndex].aspect);
        fovMoveTime = sec;
        fovMoveIsSineCurve = sine;
        fovMoveStart = true;
    }

    /// <summary>
    /// Brightness tweens from its value on the frame Update starts the transition; sec of zero or
    /// less applies the target at once.
    /// </summary>
    public void ChangeBrightness(float target, float sec)
    {
        brightnessTransitionTargetValue = target;
        brightnessTransitionTime = sec;
        brightnessTransitionStart = true;
    }

    public void ChangeCanvasAlpha(int index, float target, float sec)
    {
        if (index < 0 || index >= canvases.Length || canvases[index] == null)
        {
            return;
        }

        // Activated first so the canvas loop in Update will process the fade.
        canvases[index].SetActive(true);
        canvasTransitionTargetValue[index] = target;
        canvasTransitionTime[index] = sec;
        canvasTransitionStart[index] = true;
    }

    public void OpenCanvas(int index, float sec)
    {
        if (index < 0 || index >= canvases.Length || canvases[index] == null)
        {
            return;
        }

        // Activates the canvas and fades it to full opacity, starting from its current CanvasGroup
        // alpha.
        canvases[index].SetActive(true);
        canvasTransitionTargetValue[index] = 1.0f;
        canvasTransitionTime[index] = sec;
        canvasTransitionStart[index] = true;
    }

    public void CloseCanvas(int index, float sec)
    {
        if (index < 0 || index >= canvases.Length || canvases[index] == null)
        {
            return;
        }

        // Does not activate the canvas: a canvas that is already inactive keeps this request
        // pending. A completed fade to 0 deactivates it.
        canvasTransitionTargetValue[index] = 0.0f;
        canvasTransitionTime[index] = sec;
        canvasTransitionStart[index] = true;
    }

    /// <summary>
    /// Returns the main camera's GameObject; nothing here guards against a null entry at mainIndex.
    /// </summary>
    public GameObject GetMainCamera()
    {
        return objCameras[mainIndex];
    }
}
