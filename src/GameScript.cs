/*
 * Plays a scripted cutscene as a frame-by-frame state machine. Each Update checks scriptPosition,
 * runs the matching step once, and moves the counter on when that step's gate opens. Start
 * resolves the components on the inspector-assigned objects and reads the run count (undo) from
 * the ValueTransporter singleton, and that count picks one of two scripts. A count above zero
 * plays a shorter sequence that ends in Application.Quit, while zero plays a longer sequence that
 * ends by reloading the active scene. A gate is one of these: an absolute time on the accumulated
 * clock now, a delay armed by Wait and tested by WaitReleaseCheck, the text window's windowState
 * reading 0, the music ending or a key press, or objError becoming active.
 */
using UnityEngine;
using System;

public class GameScript : MonoBehaviour {
	[Header("Controllers")]
	[SerializeField] GameObject gameController;
	[SerializeField] GameObject sunController;
	[SerializeField] GameObject viewController;
	[SerializeField] GameObject materialController;
	[SerializeField] GameObject animationController;
	[SerializeField] GameObject audioController;
	[SerializeField] GameObject textWindowController;
	[SerializeField] GameObject postProcessVolumeController;
	[SerializeField] GameObject kleshasCounter;
	[SerializeField] GameObject shockwaveController;
	[Header("Objects")]
	[SerializeField] GameObject objError;
	[Space(10)]
	[SerializeField] GameObject objCameraPlayerEye;
	[SerializeField] GameObject objCameraScene1;
	[SerializeField] GameObject objCameraScene2;
	[SerializeField] GameObject objCameraBackground;
	[Space(10)]
	[SerializeField] GameObject objSoundCenter;
	[SerializeField] GameObject objMusicSource;
	[Space(10)]
	[SerializeField] GameObject objPlayer;
	[SerializeField] GameObject objPlayerEye;
	[SerializeField] GameObject objBell;
	[SerializeField] GameObject objBellCenter;
	[SerializeField] GameObject objBellFront;
	[SerializeField] GameObject objBellMain;
	[SerializeField] GameObject objBellPiece;
	[SerializeField] GameObject objBellPieceCenter;
	[SerializeField] GameObject objBellParticle;
	[SerializeField] GameObject objLog;
	[Header("Sounds")]
	[SerializeField] AudioClip acDrag;
	[SerializeField] AudioClip acSwingL;
	[SerializeField] AudioClip acSwingM;
	[SerializeField] AudioClip acSonic;
	[SerializeField] AudioClip acGachan;
	[SerializeField] AudioClip acMagic;
	[SerializeField] AudioClip acVoice;
	[SerializeField] AudioClip acBell;
	[Header("Debug")]
	[SerializeField] bool debugMode;
	/// <summary>
	/// Run index that chooses the script. In debug mode this inspector value is written to the
	/// transporter instead of read from it, and the 0 to 2 range only limits the inspector slider.
	/// </summary>
	[SerializeField, Range(0, 2)] int undo;

	// ゲーム内スクリプト
	private ValueTransporter valueTransporter;
	// コントローラー
	private GameController cGame;
	private SunController cSun;
	private ViewController cView;
	private MaterialController cMaterial;
	private AnimationController cAnimation;
	private CharacterIKController cCharacterIK;
	private TextWindowController cTextWindow;
	private AudioController cAudio;
	private PostProcessVolumeController cPostProcessVolume;
	private CounterController cCounter;
	private ShockwaveController cShockwave;
	// オブジェクト
	private ObjectController cObjCameraPlayerEye;
	private ObjectController cObjCameraScene1;
	private ObjectController cObjCameraScene2;
	private ObjectController cObjBell;
	private ObjectController cObjBellMain;
	private ObjectController cObjBellPiece;
	private ObjectController cObjLog;
	// sounds
	private AudioSource asMusic;
	private AudioSource asSoundCenter;
	private AudioSource asPlayer;
	private AudioSource asBell;
	private AudioSource asLog;

	/// <summary>
	/// Index of the next step to run in Update. Each branch adds one only when its gate passes, so
	/// inserting a step means renumbering every later branch of the same script.
	/// </summary>
	private int scriptPosition;
	/// <summary>
	/// Value of now after which WaitReleaseCheck reports the delay as over; only Wait sets it.
	/// </summary>
	private float waitReleaseTime;
	private bool waiting;

	/// <summary>
	/// Seconds accumulated by Update from frame deltas since Start. The first-run script compares
	/// it against absolute times, and Wait measures delays against it.
	/// </summary>
	private float now;
	/// <summary>
	/// Last nonzero frame delta, kept so that now keeps advancing on frames where Time.deltaTime is
	/// zero.
	/// </summary>
	private float deltaTime;

	/// <summary>
	/// Every step in Update dereferences the references resolved here. If a component is missing on
	/// any assigned object, the reference stays null and the step that uses it throws a
	/// NullReferenceException when it runs.
	/// </summary>
	void Start() {
		// コントローラー
		cGame = gameController.GetComponent<GameController>();
		cSun = sunController.GetComponent<SunController>();
		cView = viewController.GetComponent<ViewController>();
		cMaterial = materialController.GetComponent<MaterialController>();
		cAnimation = animationController.GetComponent<AnimationController>();
		cCharacterIK = objPlayer.GetComponent<CharacterIKController>();
		cTextWindow = textWindowController.GetComponent<TextWindowController>();
		cAudio = audioController.GetComponent<AudioController>();
		cPostProcessVolume = postProcessVolumeController.GetComponent<PostProcessVolumeController>();
		cCounter = kleshasCounter.GetComponent<CounterController>();
		cShockwave = shockwaveController.GetComponent<ShockwaveController>();
		// オブジェクト
		cObjCameraScene1 = objCameraScene1.GetComponent<ObjectController>();
		cObjCameraScene2 = objCameraScene2.GetComponent<ObjectController>();
		cObjCameraPlayerEye = objCameraPlayerEye.GetComponent<ObjectController>();
		cObjBell = objBell.GetComponent<ObjectController>();
		cObjBellMain = objBellMain.GetComponent<ObjectController>();
		cObjBellPiece = objBellPiece.GetComponent<ObjectController>();
		cObjLog = objLog.GetComponent<ObjectController>();
		// sounds
		asMusic = objMusicSource.GetComponent<AudioSource>();
		asSoundCenter = objSoundCenter.GetComponent<AudioSource>();
		asPlayer = objPlayer.GetComponent<AudioSource>();
		asBell = objBell.GetComponent<AudioSource>();
		asLog = objLog.GetComponent<AudioSource>();

		now = 0f;
		scriptPosition = 0;
		waitReleaseTime = 0f;

		// On normal runs undo comes from the transporter rather than the inspector, so the count
		// read here reflects AddUndo calls made before the scene reload at the end of the
		// first-run script.
		valueTransporter = ValueTransporter.Instance.GetComponent<ValueTransporter>();
		if (!debugMode) {
			// 呪術何回目か
			undo = valueTransporter.GetUndo();
		} else {
			valueTransporter.SetUndo(undo);
			Debug.LogWarning("THIS IS DEBUG MODE, DON'T RELEASE.");
		}

		// Called before any script step runs. Step 49 of the first-run script later waits for
		// objError to be active in the hierarchy.
		cGame.CloseError();

		// Logs the one-based take number, so undo 0 prints TAKE 1.
		Debug.Log("TAKE " + (undo+1));
	}

	/// <summary>
	/// The branches form one else-if chain, so at most one step runs per frame. A step whose gate
	/// is closed leaves scriptPosition unchanged and is tested again next frame. now is advanced
	/// only after the chain, so a step sees the clock as it stood at the end of the previous frame.
	/// </summary>
	void Update() {
		//イベントスクリプト
		if (undo > 0) {
			// Step 0 has no gate and runs on the first frame. It does all the repeat-run setup at
			// once: it moves the player 30 units along x, hides the bell, sets a fixed sun date
			// and location, and arms a one-second delay for step 1.
			if (scriptPosition == 0) {
				objPlayer.transform.position += new Vector3(30f, 0f, 0f);
				objBell.SetActive(false);
				cSun.SetDateTime(new DateTime(2025, 1, 1, 8, 25, 0));
				cSun.SetGeoLocation(43.4f, 143.9f, -45);
				cAnimation.ToWalking();
				cView.ChangeCamera(0);
				Wait(1f);
				scriptPosition++;
			} else if (scriptPosition == 1 && WaitReleaseCheck()) {
				cView.ChangeBrightness(0f, 0f);
				cView.CloseCanvas(0, 5f);
				cAudio.ChangeMasterVolume(1f, 5f);
				cAudio.StartEnvSounds(0, true, 0.7f, 0.5f, 5f);
				cAudio.StartMusic(0, true, 1f, 1f, 5f);
				Wait(7f);
				scriptPosition++;
			} else if (scriptPosition == 2 && WaitReleaseCheck()) {
				cView.ChangeCamera(1);
				cObjCameraScene1.SetPosition(new Vector3(1.5f, 1f, 0f), 0f, false, false, 1f, false);
				Wait(2f);
				scriptPosition++;
			} else if (scriptPosition == 3 && WaitReleaseCheck()) {
				cAnimation.ToWaiting();
				Wait(1f);
				scriptPosition++;
			} else if (scriptPosition == 4 && WaitReleaseCheck()) {
				cObjCameraScene1.StartLookAt(objPlayerEye, 1f, true, false, 1f);
				cObjCameraScene1.PositionAdd(new Vector3(0f, 0.38f, 0f), 1f, true, false, 1f, false);
				cView.ChangeFOV(60f, 1f, true);
				Wait(1f);
				scriptPosition++;
			} else if (scriptPosition == 5 && WaitReleaseCheck()) {
				// The window content is chosen by this key inside TextWindowController. This
				// script only waits for windowState to read 0 in the next step.
				cTextWindow.OpenWindow("Script-100-Dianya", 1f);
				scriptPosition++;
			} else if (scriptPosition == 6 && cTextWindow.windowState == 0) {
				cObjCameraScene1.StopLookAt();
				cView.ChangeCameraWithFOV(0, 90);
				cView.ChangeFOV(40f, 3f, true);
				cObjCameraPlayerEye.SetRotationFromTo(-15, 90, 0, 5, 90, 0, 3f, true, false, 1f, false);
				Wait(4f);
				scriptPosition++;
			} else if (scriptPosition == 7 && WaitReleaseCheck()) {
				cTextWindow.OpenWindow("Script-101-Dianya", 1f);
				scriptPosition++;
			} else if (scriptPosition == 8 && cTextWindow.windowState == 0) {
				cTextWindow.OpenWindow("Script-102-Dianya", 1f);
				scriptPosition++;
			} else if (scriptPosition == 9 && cTextWindow.windowState == 0) {
				// Starts 18-second camera, field-of-view and volume changes in parallel. The
				// 20-second Wait lets them run their course before step 10.
				cView.ChangeCameraWithFOV(2, 60f);
				cView.ChangeFOVFromTo(60, 90, 18f, true);
				cObjCameraScene2.SetPositionFromTo(new Vector3(-2f, 1.5f, 0f), new Vector3(-30, 24, 0), 18f, true, false, 1f, false);
				cObjCameraScene2.SetRotationFromTo(0, 90, 0, 18f, 90, 0, 18f, true, false, 1f, false);
				cAudio.ChangeMusicVolume(0f, 18f);
				cAudio.ChangeEnvSoundVolume(0f, 18f);
				cAnimation.ToWalking();
				cSun.AutoTimeAdd(true, 120f);
				Wait(20f);
				scriptPosition++;
			} else if (scriptPosition == 10 && WaitReleaseCheck()) {
				cView.OpenCanvas(5, 0.25f);
				cAnimation.ToWaiting();
				asSoundCenter.PlayOneShot(acSwingL);
				Wait(0.25f);
				scriptPosition++;
			} else if (scriptPosition == 11 && WaitReleaseCheck()) {
				objCameraBackground.SetActive(true);
				Wait(0.05f);
				scriptPosition++;
			} else if (scriptPosition == 12 && WaitReleaseCheck()) {
				cView.CloseCanvas(5, 2f);
				Wait(2.5f);
				scriptPosition++;
			} else if (scriptPosition == 13 && WaitReleaseCheck()) {
				cView.OpenCanvas(6, 2f);
				cAudio.StartMusic(1, false, 1f, 1f, 0f);
				Wait(1f);
				scriptPosition++;
			} else if (scriptPosition == 14 && WaitReleaseCheck()) {
				// Step 14 has two gates. The one-second Wait from step 13 must pass first, and
				// then the step is retried every frame until the music source stops playing or the
				// player presses Space, Return, keypad Enter, Z or the left mouse button.
				// GetKeyDown is true only on the frame of the press, so a key held down from
				// earlier does not trigger it.
				if (!asMusic.isPlaying || Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Z) || Input.GetMouseButtonDown(0)) {
					cView.CloseCanvas(6, 2f);
					cView.OpenCanvas(0, 2f);
					cAudio.ChangeMasterVolume(0f, 2f);
					Wait(3f);
					scriptPosition++;
				}
			} else if (scriptPosition == 15 && WaitReleaseCheck()) {
				// Last step of the repeat script. scriptPosition is not advanced here, so in the
				// editor, where Application.Quit does nothing, this branch runs again every frame.
				Application.Quit();
			}
		} else {
			// 1周目スキップシーン
			if (scriptPosition == 0) {
				cAnimation.ToWalking();
				cView.ChangeCamera(0);
				scriptPosition++;
			} else if (scriptPosition == 1 && now >= 1f) {
				cView.ChangeCanvasAlpha(0, 0.5f, 3f);
				cView.ChangeBrightness(0.4f, 3f);
				cAudio.ChangeMasterVolume(1f, 3f);
				scriptPosition++;
			} else if (scriptPosition == 2 && now >= 4f) {
				cView.OpenCanvas(2, 1f);
				cAudio.StartEnvSounds(0, true, 0.7f, 0.5f, 5f);
				cAudio.StartMusic(0, true, 1f, 1f, 5f);
				scriptPosition++;
			} else if (scriptPosition == 3 && now >= 7f) {
				cView.CloseCanvas(2, 1f);
				scriptPosition++;
			} else if (scriptPosition == 4 && now >= 8f) {
				cView.OpenCanvas(3, 1f);
				scriptPosition++;
			} else if (scriptPosition == 5 && now >= 12f) {
				cView.CloseCanvas(3, 1f);
				scriptPosition++;
			} else if (scriptPosition == 6 && now >= 13f) {
				cView.OpenCanvas(4, 1f);
				scriptPosition++;
			} else if (scriptPosition == 7 && now >= 17f) {
				cView.CloseCanvas(4, 1f);
				scriptPosition++;
			} else if (scriptPosition == 8 && now >= 18f) {
				cView.CloseCanvas(0, 1f);
				cView.ChangeBrightness(0.8f, 1f);
				scriptPosition++;
			} else if (scriptPosition == 9 && now >= 20f) {
				cView.ChangeCamera(1);
				scriptPosition++;
			} else if (scriptPosition == 10 && now >= 21f) {
				cAnimation.ToWaiting();
                // Gives the character's IK component objBellCenter as its follow target from this
                // point on.
                cCharacterIK.StartFollow(objBellCenter);
				scriptPosition++;
			} else if (scriptPosition == 11 && now >= 21.5) {
				cObjCameraScene1.PositionAdd(new Vector3(0f, 0.38f, 0f), 3f, true, false, 1f, false);
				cObjCameraScene1.StartLookAt(objPlayerEye, 3f, true, false, 1f);
				scriptPosition++;
			} else if (scriptPosition == 12 && now >= 24f) {
				cTextWindow.OpenWindow("Script-000-Dianya", 1f);
				scriptPosition++;
			} else if (scriptPosition == 13 && cTextWindow.windowState == 0) {
				cObjCameraScene1.StopLookAt();
				cView.ChangeCamera(0);
				// Puts the player-eye camera at a fixed rotation before the 0.2-second pause, so
				// the look-at started in step 14 begins from that pose.
				cObjCameraPlayerEye.SetRotation(-15, 90, 0, 0, false, false, 1f, false);
				Wait(0.2f);
				scriptPosition++;
			} else if (scriptPosition == 14 && WaitReleaseCheck()) {
				cObjCameraPlayerEye.StartLookAt(objBellCenter, 3f, true, false, 1f);
				Wait(1.5f);
				scriptPosition++;
			} else if (scriptPosition == 15 && WaitReleaseCheck()) {
				cTextWindow.OpenWindow("Script-001-Dianya", 1f);
				scriptPosition++;
			} else if (scriptPosition == 16 && cTextWindow.windowState == 0) {
				cView.ChangeFOV(40f, 2f, true);
				cObjCameraPlayerEye.StartLookAt(objBellPieceCenter, 2, true, false, 1f);
				Wait(1.5f);
				scriptPosition++;
			} else if (scriptPosition == 17 && WaitReleaseCheck()) {
				cTextWindow.OpenWindow("Script-002-Dianya", 1f);
				scriptPosition++;
			} else if (scriptPosition == 18 && cTextWindow.windowState == 0) {
				cView.ChangeCameraWithFOV(1, 80f);
				cObjCameraScene1.SetPosition(new Vector3(-25, 8, -5), 0, false, false, 1f, false);
				cObjCameraScene1.StartLookAt(objBellFront, 0, false, false, 1f);
				cObjBellMain.StartVibration(4.8f, 1, true, true, -1, false, false, 1f);
				cObjBellPiece.StartVibration(4.8f, 1, true, true, -1, false, false, 1f);
				objBellParticle.SetActive(true);
				asBell.PlayOneShot(acDrag);
				Wait(0.3f);
				scriptPosition++;
			} else if (scriptPosition == 19 && WaitReleaseCheck()) {
				cAnimation.ToSurprised();
				Wait(0.5f);
				scriptPosition++;
			} else if (scriptPosition == 20 && WaitReleaseCheck()) {
				cAnimation.FromSurprised();
				Wait(1.2f);
				scriptPosition++;
			} else if (scriptPosition == 21 && WaitReleaseCheck()) {
				cObjBell.SetPosition(new Vector3(0, 20, 0), 6f, true, false, 1f, false);
				Wait(6f);
				scriptPosition++;
			} else if (scriptPosition == 22 && WaitReleaseCheck()) {
				cObjCameraScene1.StartLookAt(objBellMain, 1f, true, false, 1);
				cView.ChangeFOV(60f, 1f, true);
				Wait(1f);
				scriptPosition++;
			} else if (scriptPosition == 23 && WaitReleaseCheck()) {
				cObjBellPiece.SetRotation(0, 0, 0, 0.5f, false, true, 2f, true);
				asBell.PlayOneShot(acSwingL);
				Wait(1f);
				scriptPosition++;
			} else if (scriptPosition == 24 && WaitReleaseCheck()) {
				cObjBellPiece.SetPosition(Vector3.zero, 1f, true, false, 1f, true);
				asBell.PlayOneShot(acSonic);
				Wait(0.8f);
				scriptPosition++;
			} else if (scriptPosition == 25 && WaitReleaseCheck()) {
				asBell.PlayOneShot(acGachan);
				Wait(0.2f);
				scriptPosition++;
			} else if (scriptPosition == 26 && WaitReleaseCheck()) {
				// Asks MaterialController to blend both bell parts' emission from their current
				// colors to this color scaled by intensity 1.5, over one second with sine easing.
				// Step 27 then takes them back to black the same way.
				cMaterial.ChangeEmissionColor(new GameObject[] {objBellMain, objBellPiece}, new Color(0.8f, 0.6f, 1f), 1.5f, 1, true);
				asBell.PlayOneShot(acMagic);
				Wait(1f);
				scriptPosition++;
			} else if (scriptPosition == 27 && WaitReleaseCheck()) {
				cMaterial.ChangeEmissionColor(new GameObject[] {objBellMain, objBellPiece}, Color.black, 1f, 1, true);
				Wait(2f);
				scriptPosition++;
			} else if (scriptPosition == 28 && WaitReleaseCheck()) {
				cView.ChangeFOV(50f, 0f, false);
				cObjCameraScene1.StopLookAt();
				cObjCameraScene1.SetPosition(new Vector3(30, 40, -15), 0, false, false, 1f, false);
				cObjCameraScene1.SetRotation(-33, -70, 0, 0, false, false, 1f, false);
				// Steps 28 to 35 alternate the two speakers' dialogues. Each step waits for the
				// window opened by the previous one to report windowState 0 before switching
				// cameras and opening the next.
				cTextWindow.OpenWindow("Script-003-Bell", 0.5f, 1);
				asBell.PlayOneShot(acVoice);
				scriptPosition++;
			} else if (scriptPosition == 29 && cTextWindow.windowState == 0) {
				cView.ChangeCameraWithFOV(2, 90f);
				cObjCameraScene2.SetPosition(new Vector3(-22f, 0.25f, -1.5f), 0, false, false, 1f, false);
				cObjCameraScene2.SetRotation(25, 70, 0, 0, false, false, 1f, false);
				cTextWindow.OpenWindow("Script-004-Dianya", 1f);
				scriptPosition++;
			} else if (scriptPosition == 30 && cTextWindow.windowState == 0) {
				cView.ChangeCamera(1);
				cTextWindow.OpenWindow("Script-005-Bell", 0.5f, 1);
				asBell.PlayOneShot(acVoice);
				scriptPosition++;
			} else if (scriptPosition == 31 && cTextWindow.windowState == 0) {
				cTextWindow.OpenWindow("Script-006-Bell", 0.5f, 1);
				scriptPosition++;
			} else if (scriptPosition == 32 && cTextWindow.windowState == 0) {
				cView.ChangeCameraWithFOV(2, 100f);
				cObjCameraScene2.RotationAdd(5, 0, 0, 5f, true, false, 1f, false);
				cTextWindow.OpenWindow("Script-007-Dianya", 1f);
				cObjLog.SetPosition(new Vector3(-8f, 22, 0), 5, true, false, 1f, false);
				cObjLog.SetRotation(0, 90, 0, 5, true, false, 1f, false);
				asLog.PlayOneShot(acSonic);
				cAudio.ChangeMusicVolume(0f, 5f);
				cAudio.ChangeEnvSoundVolume(0.2f, 5f);
				// Step 33 is gated only on the window. The five-second delay armed here is
				// therefore tested by step 34, which runs only after those five seconds have
				// passed, even if the dialogue closes sooner.
				Wait(5f);
				scriptPosition++;
			} else if (scriptPosition == 33 && cTextWindow.windowState == 0) {
				cView.ChangeCamera(1);
				scriptPosition++;
			} else if (scriptPosition == 34 && WaitReleaseCheck()) {
	            cAudio.StopMusic();
				cAudio.ChangeMusicVolume(0.8f, 0f);
				cTextWindow.OpenWindow("Script-008-Bell", 0.5f, 1);
				asBell.PlayOneShot(acVoice);
				scriptPosition++;
			} else if (scriptPosition == 35 && cTextWindow.windowState == 0) {
				cObjCameraScene1.SetPosition(new Vector3(-3, 28, -10), 1, true, false, 1f, false);
				cObjCameraScene1.SetRotation(-26, 0, 0, 1, true, false, 1f, false);
				cView.ChangeFOV(90f, 1f, true);
				cView.ChangeBrightness(1f, 1f);
            	// The counter object is activated before OpenCounter is called on its component.
            	kleshasCounter.SetActive(true);
				cCounter.OpenCounter(2f);
				Wait(2.5f);
				scriptPosition++;
			} else if (scriptPosition == 36 && WaitReleaseCheck()) {
				// Steps 36 to 38, 41 to 43 and 46 to 48 repeat the same three log positions at x
				// -12, -4.15 and -8 with the same sounds. The second and third rounds also wait
				// for the dialogue opened in between to close.
				cObjLog.SetPosition(new Vector3(-12f, 22, 0), 0.79f, true, false, 1f, false);
				asLog.PlayOneShot(acSwingL);
				Wait(0.8f);
				scriptPosition++;
			} else if (scriptPosition == 37 && WaitReleaseCheck()) {
				cObjLog.SetPosition(new Vector3(-4.15f, 22, 0), 0.99f, false, true, 2f, false);
				cAudio.ChangeSoundEffectVolume(1.1f, 1f);
				Wait(1f);
				scriptPosition++;
			} else if (scriptPosition == 38 && WaitReleaseCheck()) {
				cObjLog.SetPosition(new Vector3(-8f, 22, 0), 2, false, true, 0.5f, false);
				asBell.PlayOneShot(acBell);
				cObjCameraScene1.StartVibration(2.95f, 1f, true, false, 0, false, false, 1f);
				cPostProcessVolume.SoundWaveDistortion(4f, 20, 8);
				cAnimation.ToDefence();
				
				// Takes the longer screen side and passes twice that length to the shockwave. For
				// example, a 1920 by 1080 screen gives length 1920 and passes 3840.
				int length = Screen.width > Screen.height ? Screen.width : Screen.height;
				cShockwave.Shockwave(objBellCenter, 256, length*2, 0.3f, 0.7f, 3f);
				cCounter.SquaredKleshas(8);

				Wait(3f);
				scriptPosition++;
			} else if (scriptPosition == 39 && WaitReleaseCheck()) {
				cView.ChangeCamera(2);
				cObjCameraScene2.SetRotation(30, 70, 0, 0, false, false, 1f, false);
				// This script never sets the pitch back, so later PlayOneShot calls on asPlayer,
				// such as the one in step 44, also play at pitch 0.5.
				asPlayer.pitch = 0.5f;
				asPlayer.PlayOneShot(acDrag);
				cObjCameraScene2.StartVibration(5f, 1f, true, false, -1, false, true, 0.5f);
				Wait(5f);
				scriptPosition++;
			} else if (scriptPosition == 40 && WaitReleaseCheck()) {
				cAnimation.FromDefence();
				cTextWindow.OpenWindow("Script-009-Dianya", 1f);
				Wait(1f);
				scriptPosition++;
			} else if (scriptPosition == 41 && WaitReleaseCheck() && cTextWindow.windowState == 0) {
				cObjLog.SetPosition(new Vector3(-12f, 22, 0), 0.79f, true, false, 1f, false);
				asLog.PlayOneShot(acSwingL);
				Wait(0.8f);
				scriptPosition++;
			} else if (scriptPosition == 42 && WaitReleaseCheck()) {
				cObjLog.SetPosition(new Vector3(-4.15f, 22, 0), 0.99f, false, true, 2f, false);
				cAnimation.ToDefence();
				Wait(1f);
				scriptPosition++;
			} else if (scriptPosition == 43 && WaitReleaseCheck()) {
				cObjLog.SetPosition(new Vector3(-8f, 22, 0), 2, false, true, 0.5f, false);
				asBell.PlayOneShot(acBell);
				cObjCameraScene2.StartVibration(8f, 1f, true, false, -1, false, true, 0.5f);
				cPostProcessVolume.SoundWaveDistortion(4f, 20, 8);
				
				int length = Screen.width > Screen.height ? Screen.width : Screen.height;
				cShockwave.Shockwave(objBellCenter, 256, length*2, 0.3f, 0.7f, 3f);
				cCounter.SquaredKleshas(8);

				Wait(2f);
				scriptPosition++;
			} else if (scriptPosition == 44 && WaitReleaseCheck()) {
				asPlayer.PlayOneShot(acDrag);
				Wait(6f);
				scriptPosition++;
			} else if (scriptPosition == 45 && WaitReleaseCheck()) {
				cAnimation.FromDefence();
				cTextWindow.OpenWindow("Script-010-Dianya", 1f);
				Wait(1f);
				scriptPosition++;
			} else if (scriptPosition == 46 && WaitReleaseCheck() && cTextWindow.windowState == 0) {
				cObjLog.SetPosition(new Vector3(-12f, 22, 0), 0.79f, true, false, 1f, false);
				asLog.PlayOneShot(acSwingL);
				Wait(0.8f);
				scriptPosition++;
			} else if (scriptPosition == 47 && WaitReleaseCheck()) {
				cObjLog.SetPosition(new Vector3(-4.15f, 22, 0), 0.99f, false, true, 2f, false);
				cAnimation.ToDefence();
				Wait(1f);
				scriptPosition++;
			} else if (scriptPosition == 48 && WaitReleaseCheck()) {
				cObjLog.SetPosition(new Vector3(-8f, 22, 0), 2, false, true, 0.5f, false);
				asBell.PlayOneShot(acBell);
				cObjCameraScene2.StartVibration(8f, 1f, true, false, -1, false, true, 0.5f);
				cPostProcessVolume.SoundWaveDistortion(4f, 20, 8);
				
				int length = Screen.width > Screen.height ? Screen.width : Screen.height;
				cShockwave.Shockwave(objBellCenter, 256, length*2, 0.3f, 0.7f, 3f);
				cCounter.SquaredKleshas(8);

				// No Wait is armed here. Step 49 instead waits until objError is active in the
				// hierarchy, and this class never activates it itself.
				scriptPosition++;
			} else if (scriptPosition == 49 && objError.activeInHierarchy) {
				Wait(2f);
				scriptPosition++;
			} else if (scriptPosition == 50 && WaitReleaseCheck()) {
				cTextWindow.OpenWindow("Script-011-Dianya", 1f);
				scriptPosition++;
			} else if (scriptPosition == 51 && cTextWindow.windowState == 0) {
				cView.OpenCanvas(0, 2f);
				Wait(3f);
				scriptPosition++;
			} else if (scriptPosition == 52 && WaitReleaseCheck()){
				// AddUndo is called on the transporter before the active scene is reloaded by
				// name. The new instance's Start then reads undo from the transporter, and
				// scriptPosition and now begin again from zero.
				valueTransporter.AddUndo();
                UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			}
		}

		// Keeps the previous delta when this frame's delta is approximately zero, for example
		// while Time.timeScale is 0, so now does not stall. Before the first nonzero frame,
		// deltaTime is 0 and now stays where it is.
		if (!Mathf.Approximately(Time.deltaTime, 0f)) {
			deltaTime = Time.deltaTime;
		}
		now += deltaTime;
	}

	/// <summary>
	/// Arms a delay measured on now. Example: Wait(1.5f) at now 10 sets the release point to 11.5.
	/// Calling Wait again replaces any delay still pending.
	/// </summary>
	void Wait(float sec) {
		waitReleaseTime = now + sec;
		waiting = true;
	}

	/// <summary>
	/// Returns true only when now is strictly greater than the release point, so with a release
	/// point of 11.5, a frame where now equals 11.5 still counts as waiting. Before any Wait, the
	/// release point is 0, so the check passes as soon as now is above 0.
	/// </summary>
	bool WaitReleaseCheck() {
		waiting = (now > waitReleaseTime ? false : true);
		return !waiting;
	}
}
