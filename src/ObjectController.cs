/*
 * Animates a GameObject's position and rotation over time and can jitter it, on request from other
 * scripts. Each public method resyncs a cached pose from the live transform, stores the target,
 * duration and easing options, and raises an init flag. The next unpaused Update stamps the start
 * time and start value. Update then advances the position move, then either the look-at or the
 * plain rotation move, keeping local and world copies of the pose in step. It writes that pose to
 * the transform, adding random offsets during vibration. With nothing pending or running, Update
 * returns early and leaves the transform alone.
 */
using UnityEngine;

public class ObjectController : MonoBehaviour
{
    /// <summary>
    /// Recomputed on every unpaused frame as true when no move, look-at or vibration is pending or
    /// running, so a value set in the Inspector is overwritten before it is read.
    /// </summary>
    [SerializeField] bool disabled = false;


    // Control
    [SerializeField] GameObject objGameController;
    GameController gameController;


    // Original Transform
    [Header("Original Transform")]
    [SerializeField] Vector3 objectGlobalPosition = Vector3.zero;
    /// <summary>
    /// These fields, with the position above, hold the clean pose in both the world frame and the
    /// parent's frame. Update rederives one copy from the other after changing either. The
    /// transform is written from them and read back only in UpdateFromTransform.
    /// </summary>
    [SerializeField] Quaternion objectGlobalRotation;
    [SerializeField] Vector3 objectLocalPosition = Vector3.zero;
    [SerializeField] Quaternion objectLocalRotation;


    // Move Position
    [Header("Move Position")]
    [SerializeField] Vector3 positionMoveStartValue = Vector3.zero;
    /// <summary>
    /// Target in the frame chosen by positionMoveIsLocal. The start value above is either given by
    /// SetPositionFromTo or captured from the cached pose when the move begins.
    /// </summary>
    [SerializeField] Vector3 positionMoveTargetValue = Vector3.zero;
    [SerializeField] bool positionMoveNow = false;
    [SerializeField] bool positionMoveIsLocal = false;
    /// <summary>
    /// Set by the public position methods and consumed on the next unpaused Update, which turns it
    /// into positionMoveNow and records the start time. Rotation and look-at use the same
    /// init-then-now pattern.
    /// </summary>
    bool positionMoveInit = false;
    bool positionMoveIsSineCurve = false;
    bool positionMoveIsPowerCurve = false;
    float positionMoveExponent = 1;
    float positionMoveTime = 0;
    float positionMoveStartTime = 0;
    bool positionMoveStartIsDefined = false;

    // Move Rotation
    [Header("Move Rotation")]
    [SerializeField] Quaternion rotationMoveStartValue = Quaternion.identity;
    [SerializeField] Quaternion rotationMoveTargetValue = Quaternion.identity;
    [SerializeField] bool rotationMoveNow = false;
    [SerializeField] bool rotationMoveIsLocal = false;
    bool rotationMoveInit = false;

    bool rotationMoveIsSineCurve = false;
    bool rotationMoveIsPowerCurve = false;
    float rotationMoveExponent = 1;
    float rotationMoveTime = 0;
    float rotationMoveStartTime = 0;
    bool rotationMoveStartIsDefined = false;


    // Look At
    [Header("Look At")]
    [SerializeField] bool lookAt = false;
    [SerializeField] GameObject targetOfLookAt = null;
    /// <summary>
    /// Rotation the look-at transition starts from. It is captured as the world rotation when the
    /// transition begins, unless StartLookAtFrom set it, and it is always blended in world space.
    /// </summary>
    [SerializeField] Quaternion lookAtMoveStartValue = Quaternion.identity;

    bool lookAtMoveInit = false;
    bool lookAtMoveNow = false;
    bool lookAtMoveIsSineCurve = false;
    bool lookAtMoveIsPowerCurve = false;
    float lookAtMoveExponent = 1;
    float lookAtMoveTime = 0;
    float lookAtMoveStartTime = 0;
    bool lookAtMoveStartIsDefined = false;


    // Vibration
    [Header("Vibration")]
    [SerializeField] bool vibration = false;
    bool vibratePosition = false;
    bool vibrateRotation = false;
    float vibrationTime = 0;
    float vibrationStartTime = 0;
    float vibrationStrength = 0;

    /// <summary>
    /// The sign picks the amplitude ramp: positive grows from 0 to full over the vibration,
    /// negative shrinks from full to 0, and 0 keeps full amplitude throughout.
    /// </summary>
    int vibrationTransition = 0;
    bool vibrationTransitionIsSineCurve = false;
    bool vibrationTransitionIsPowerCurve = false;
    float vibrationTransitionExponent = 1;


    // Flag
    bool positionMoving;
    bool rotationMoving;



    //-------------------------------------------------------------------------------



    void Start()
    {
        gameController = objGameController.GetComponent<GameController>();

        // Seeds the cached pose so the first move starts from where the object was placed.
        UpdateFromTransform();
    }



    void Update()
    {
        // While the game controller reports a pause, no state advances and the transform is not
        // written, so pending init flags wait until play resumes.
        if (gameController.GetPause()) {
            return;
        }



        positionMoving = positionMoveInit || positionMoveNow;
        // Look-at counts as rotation activity even after its transition ends, because it keeps
        // tracking the target every frame.
        rotationMoving = rotationMoveInit || rotationMoveNow || lookAt;

        disabled = !positionMoving && !rotationMoving && !vibration;
        if (disabled) {
            return;
        }



        // 動きの初期化
        if (positionMoveInit) {

            // Clearing init here makes the start stamp happen exactly once. The start value comes
            // from the cached pose, which the requesting method has just synced, unless
            // SetPositionFromTo supplied it.
            positionMoveInit = false;
            positionMoveNow = true;
            positionMoveStartTime = Time.time;
            if (!positionMoveStartIsDefined) {
                if (positionMoveIsLocal) {
                    positionMoveStartValue = objectLocalPosition;
                }
                else {
                    positionMoveStartValue = objectGlobalPosition;
                }
            }
        }



        // 移動
        if (positionMoveNow) {
            if (positionMoveIsLocal) {

                // A duration of zero or less snaps straight to the target on this frame and ends
                // the move.
                if (positionMoveTime > 0) {

                    // 割合
                    float t = (Time.time - positionMoveStartTime) / positionMoveTime;

                    // t is the fraction of the duration elapsed: with a 2 s move, 0.5 s in gives t
                    // = 0.25. Past 1 the move ends exactly on the target; up to 1 the fraction is
                    // eased and lerped.
                    if (t > 1) {
                        objectLocalPosition = positionMoveTargetValue;
                        positionMoveNow = false;
                    }
                    else {
                        // The Util.LinearToCosine shaping runs first, then the power curve, so
                        // both can combine. With only the power curve and exponent 2, t = 0.25
                        // becomes 0.0625.
                        if (positionMoveIsSineCurve) { t = Util.LinearToCosine(t); }
                        if (positionMoveIsPowerCurve) { t = Mathf.Pow(t, positionMoveExponent); }
                        objectLocalPosition = Vector3.Lerp(positionMoveStartValue, positionMoveTargetValue, t);
                    }
                }

                else {
                    objectLocalPosition = positionMoveTargetValue;
                    positionMoveNow = false;
                }
                // Keep the world copy in step, so a later switch to world mode, a look-at or the
                // idle write uses the moved position.
                objectGlobalPosition = LocalPositionOnGlobalSystem(objectLocalPosition);
            }

            else {
                if (positionMoveTime > 0) {

                    // 割合
                    float t = (Time.time - positionMoveStartTime) / positionMoveTime;

                    if (t > 1) {
                        objectGlobalPosition = positionMoveTargetValue;
                        positionMoveNow = false;
                    }
                    else {
                        if (positionMoveIsSineCurve) { t = Util.LinearToCosine(t); }
                        if (positionMoveIsPowerCurve) { t = Mathf.Pow(t, positionMoveExponent); }
                        objectGlobalPosition = Vector3.Lerp(positionMoveStartValue, positionMoveTargetValue, t);
                    }
                }

                else {
                    objectGlobalPosition = positionMoveTargetValue;
                    positionMoveNow = false;
                }
                // Mirror of the local branch: the world position drives the move and the local
                // copy is rederived from the parent's current pose.
                objectLocalPosition = GlobalPositionOnLocalSystem(objectGlobalPosition);
            }
        }



        // 回転
        if (lookAt) {

            // Recomputed every frame from the target's live position and this object's cached
            // world position, so both the transition end point and the steady state follow a
            // moving target.
            Quaternion dir = Quaternion.LookRotation(targetOfLookAt.transform.position - objectGlobalPosition);

            // 動きの初期化
            if (lookAtMoveInit) {
                lookAtMoveInit = false;
                lookAtMoveNow = true;
                lookAtMoveStartTime = Time.time;
                if (!lookAtMoveStartIsDefined) {
                    // Look-at always blends in world space, so the start is the world rotation
                    // even when rotation moves are set to local.
                    lookAtMoveStartValue = objectGlobalRotation;
                }
            }

            // 動き中
            if (lookAtMoveNow) {

                if (lookAtMoveTime > 0) {

                    // 割合
                    float t = (Time.time - lookAtMoveStartTime) / lookAtMoveTime;

                    // 動き終了時
                    if (t > 1) {
                        objectGlobalRotation = dir;
                        lookAtMoveNow = false;
                    }

                    // 動きを反映
                    else {
                        if (lookAtMoveIsSineCurve) { t = Util.LinearToCosine(t); }
                        if (lookAtMoveIsPowerCurve) { t = Mathf.Pow(t, lookAtMoveExponent); }
                        // Blends toward the live direction, not a fixed one, so the transition
                        // ends wherever the target is at that moment.
                        objectGlobalRotation = Quaternion.Lerp(lookAtMoveStartValue, dir, t);
                    }
                }

                else {
                    objectGlobalRotation = dir;
                    lookAtMoveNow = false;
                }
            }
            // ターゲットの方を向くとき
            else {
                // After the transition, the object snaps to face the target every frame.
                objectGlobalRotation = dir;
            }

            // Look-at leaves rotationMoveNow and its timing untouched; only the cached rotation is
            // overwritten.
            objectLocalRotation = GlobalRotationOnLocalSystem(objectGlobalRotation);
        }
        else {

            // 動きの初期化
            if (rotationMoveInit) {

                // Reached only while look-at is off. A rotation requested during look-at therefore
                // stays pending here until StopLookAt, and its clock starts then.
                rotationMoveInit = false;
                rotationMoveNow = true;
                rotationMoveStartTime = Time.time;
                if (!rotationMoveStartIsDefined) {
                    if (rotationMoveIsLocal) {
                        rotationMoveStartValue = objectLocalRotation;
                    }
                    else {
                        rotationMoveStartValue = objectGlobalRotation;
                    }
                }
            }

            // 動き中
            if (rotationMoveNow) {

                // ローカル系
                if (rotationMoveIsLocal) {

                    if (rotationMoveTime > 0) {

                        // 割合
                        float t = (Time.time - rotationMoveStartTime) / rotationMoveTime;

                        // 動き終了時
                        if (t > 1) {
                            objectLocalRotation = rotationMoveTargetValue;
                            rotationMoveNow = false;
                        }

                        // 動きを反映
                        else {
                            if (rotationMoveIsSineCurve) { t = Util.LinearToCosine(t); }
                            if (rotationMoveIsPowerCurve) { t = Mathf.Pow(t, rotationMoveExponent); }
                            // Quaternion.Lerp with the eased t, under the same snap-at-end and
                            // zero-duration rules as the position move.
                            objectLocalRotation = Quaternion.Lerp(rotationMoveStartValue, rotationMoveTargetValue, t);
                        }
                    }

                    else {
                        objectLocalRotation = rotationMoveTargetValue;
                        rotationMoveNow = false;
                    }
                    // The local rotation drives the move; the world copy is rederived from the
                    // parent's current rotation.
                    objectGlobalRotation = LocalRotationOnGlobalSystem(objectLocalRotation);
                }

                // グローバル系
                else {

                    if (rotationMoveTime > 0) {

                        // 割合
                        float t = (Time.time - rotationMoveStartTime) / rotationMoveTime;

                        // 動き終了時
                        if (t > 1) {
                            objectGlobalRotation = rotationMoveTargetValue;
                            rotationMoveNow = false;
                        }

                        // 動きを反映
                        else {
                            if (rotationMoveIsSineCurve) { t = Util.LinearToCosine(t); }
                            if (rotationMoveIsPowerCurve) { t = Mathf.Pow(t, rotationMoveExponent); }
                            objectGlobalRotation = Quaternion.Lerp(rotationMoveStartValue, rotationMoveTargetValue, t);
                        }
                    }

                    else {
                        objectGlobalRotation = rotationMoveTargetValue;
                        rotationMoveNow = false;
                    }
                    objectLocalRotation = GlobalRotationOnLocalSystem(objectGlobalRotation);
                }
            }
        }



        // 振動
        if (vibration) {

            // 振動終了
            if (Time.time > vibrationStartTime + vibrationTime) {
                // On expiry the transform is put back on the clean cached pose before the flag's
                // change takes effect next frame.
                vibration = false;
                transform.localPosition = objectLocalPosition;
                transform.localRotation = objectLocalRotation;
            }

            // 振動中
            else {

                // 振幅のトランジション
                float transition = 1;
                if (vibrationTransition != 0) {
                    // Fraction of the vibration elapsed: 0.3 s into a 1.2 s vibration gives 0.25,
                    // or 0.75 when the ramp is reversed. The same easing options as for moves are
                    // applied after that.
                    transition = (Time.time - vibrationStartTime) / vibrationTime;
                    if (vibrationTransition < 0) { transition = 1 - transition; }

                    if (vibrationTransitionIsSineCurve) { transition = Util.LinearToCosine(transition); }
                    if (vibrationTransitionIsPowerCurve) { transition = Mathf.Pow(transition, vibrationTransitionExponent); }
                }



                // 位置
                if (vibratePosition) {

                    // 乱数の範囲
                    float powRange = 0.01f * transition / 2;

                    // 乱数による振動
                    Vector3 pos = new Vector3(
                    Random.Range(-powRange * vibrationStrength, powRange * vibrationStrength),
                    Random.Range(-powRange * vibrationStrength, powRange * vibrationStrength),
                    Random.Range(-powRange * vibrationStrength, powRange * vibrationStrength));

                    // Each axis gets an independent offset, redrawn every frame, added to the
                    // local pose. Strength 10 at full amplitude gives 0.01 × 1 / 2 × 10, so up to
                    // ±0.05 units.
                    transform.localPosition = objectLocalPosition + pos;
                }
                // ローカル座標の更新
                else {
                    transform.localPosition = objectLocalPosition;
                }



                // 姿勢
                if (vibrateRotation) {

                    // 乱数の範囲
                    float powRange = 1f * transition / 2;

                    // 乱数による振動
                    Vector3 rot = new Vector3(
                    Random.Range(-powRange * vibrationStrength, powRange * vibrationStrength),
                    Random.Range(-powRange * vibrationStrength, powRange * vibrationStrength),
                    Random.Range(-powRange * vibrationStrength, powRange * vibrationStrength));
                    // The per-axis range is half the strength in degrees, so strength 10 at full
                    // amplitude jitters each Euler angle by up to ±5°. The jitter is applied in
                    // the object's own frame, after the clean rotation.
                    Quaternion quaternion = Quaternion.Euler(rot);

                    transform.localRotation = objectLocalRotation * quaternion;
                }
                // ローカル姿勢の更新
                else {
                    transform.localRotation = objectLocalRotation;
                }
            }
        }
        // 振動していない
        else {

            // 位置
            if (positionMoveIsLocal && transform.parent == null) {
                // With no parent the two frames coincide, so local mode writes the local value.
                // Otherwise the world copy is written, which places a parented object correctly
                // because both copies are kept in step.
                transform.localPosition = objectLocalPosition;
            }
            else {
                transform.position = objectGlobalPosition;
            }



            // 姿勢
            if (rotationMoveIsLocal && transform.parent == null) {
                transform.localRotation = objectLocalRotation;
            }
            else {
                transform.rotation = objectGlobalRotation;
            }
        }
    }



    //-------------------------------------------------------- 共通処理関数 --------------------------------------------------------


    // 親の位置を取得
    Vector3 GetPositionOfLocalSystem() {

        // World position of the frame that local values are measured in: the parent's, or the
        // origin for a root object. GetRotationOfLocalSystem does the same for rotation, using
        // identity.
        Vector3 posParent = Vector3.zero;
        if (transform.parent != null) {
            posParent = transform.parent.position;
        }

        return posParent;
    }


    // 親の姿勢を取得
    Quaternion GetRotationOfLocalSystem() {

        Quaternion rotParent = Quaternion.identity;
        if (transform.parent != null) {
            rotParent = transform.parent.rotation;
        }

        return rotParent;
    }


    // グローバル座標をローカル座標系の座標に変換
    Vector3 GlobalPositionOnLocalSystem(Vector3 global) {

        // Removes the parent's position, then undoes its rotation. A parent at (1,0,0) rotated 90°
        // about Y and a world point (1,0,2) give the offset (0,0,2) and the local point (-2,0,0).
        Vector3 offset = global - GetPositionOfLocalSystem();
        Quaternion qInv = Quaternion.Inverse(GetRotationOfLocalSystem());

        return qInv * offset;
    }


    // ローカル座標をグローバル座標系の座標に変換
    Vector3 LocalPositionOnGlobalSystem(Vector3 local) {

        // Inverse of GlobalPositionOnLocalSystem: rotate by the parent, then add its position.
        return GetPositionOfLocalSystem() + GetRotationOfLocalSystem() * local;
    }


    // グローバル姿勢をローカル座標系の姿勢に変換
    Quaternion GlobalRotationOnLocalSystem(Quaternion global) {

        // Left-multiplying by the inverse parent rotation strips the parent's contribution;
        // LocalRotationOnGlobalSystem reverses it.
        return Quaternion.Inverse(GetRotationOfLocalSystem()) * global;
    }


    // ローカル姿勢をグローバル座標系の姿勢に変換
    Quaternion LocalRotationOnGlobalSystem(Quaternion local) {

        return GetRotationOfLocalSystem() * local;
    }


    // 変数を現在のオブジェクトの transform に合わせる
    void UpdateFromTransform() {

        // 位置
        if (!vibration || !vibratePosition) {
            // The guard skips resync while the transform carries vibration offsets, so the
            // jittered value never becomes the clean pose. The move mode decides which copy is
            // read and which is derived.
            if (positionMoveIsLocal) {
                objectLocalPosition = transform.localPosition;
                objectGlobalPosition = LocalPositionOnGlobalSystem(objectLocalPosition);
            }
            else {
                objectGlobalPosition = transform.position;
                objectLocalPosition = GlobalPositionOnLocalSystem(objectGlobalPosition);
            }
        }



        // 回転
        if (!vibration || !vibrateRotation) {
            // Under look-at the world rotation is read, matching the world-space blend that
            // look-at uses.
            if (rotationMoveIsLocal && !lookAt) {
                objectLocalRotation = transform.localRotation;
                objectGlobalRotation = LocalRotationOnGlobalSystem(objectLocalRotation);
            }
            else {
                objectGlobalRotation = transform.rotation;
                objectLocalRotation = GlobalRotationOnLocalSystem(objectGlobalRotation);
            }
        }
    }



    //---------------------------------------------------------- 公開関数 ----------------------------------------------------------

    // 位置を指定
    public void SetPosition(Vector3 pos, float sec, bool sine, bool power, float exponent, bool local) {

        // Resync first so the start captured on the next Update begins from the object's actual
        // pose. This includes changes other code made to the transform while this controller was
        // idle.
        UpdateFromTransform();

        // Cleared so the start is captured from the cached pose; any value left by an earlier
        // SetPositionFromTo is ignored.
        positionMoveStartIsDefined = false;

        positionMoveTargetValue = pos;

        positionMoveIsLocal = local;
        positionMoveTime = sec;
        positionMoveIsSineCurve = sine;
        positionMoveIsPowerCurve = power;
        positionMoveExponent = exponent;

        // Raising init restarts timing even if a move is in progress; the new move then continues
        // from the current cached position.
        positionMoveInit = true;
    }



    // 位置を指定（始点からの移動）
    public void SetPositionFromTo(Vector3 posFrom, Vector3 posTo, float sec, bool sine, bool power, float exponent, bool local) {

        UpdateFromTransform();

        // With the start given explicitly, the object jumps to posFrom on the first frame and
        // moves on toward posTo.
        positionMoveStartIsDefined = true;

        positionMoveStartValue = posFrom;
        positionMoveTargetValue = posTo;

        positionMoveIsLocal = local;
        positionMoveTime = sec;
        positionMoveIsSineCurve = sine;
        positionMoveIsPowerCurve = power;
        positionMoveExponent = exponent;

        positionMoveInit = true;
    }



    // 回転を指定
    public void SetRotation(float pitch, float yaw, float roll, float sec, bool sine, bool power, float exponent, bool local) {

        UpdateFromTransform();

        rotationMoveStartIsDefined = false;

        Quaternion rotationX = Quaternion.AngleAxis(-pitch, Vector3.right);
        Quaternion rotationY = Quaternion.AngleAxis(yaw, Vector3.up);
        Quaternion rotationZ = Quaternion.AngleAxis(roll, Vector3.forward);
        // Pitch is negated, and the product Y·X·Z rotates a vector by roll first, then pitch, then
        // yaw.
        rotationMoveTargetValue = Quaternion.identity * rotationY * rotationX * rotationZ;

        rotationMoveIsLocal = local;
        rotationMoveTime = sec;
        rotationMoveIsSineCurve = sine;
        rotationMoveIsPowerCurve = power;
        rotationMoveExponent = exponent;

        rotationMoveInit = true;
    }



    // 回転を指定（始点からの回転）
    public void SetRotationFromTo(float pitchFrom, float yawFrom, float rollFrom, float pitchTo, float yawTo, float rollTo, float sec, bool sine, bool power, float exponent, bool local) {

        UpdateFromTransform();

        rotationMoveStartIsDefined = true;

        Quaternion rotationXFrom = Quaternion.AngleAxis(-pitchFrom, Vector3.right);
        Quaternion rotationYFrom = Quaternion.AngleAxis(yawFrom, Vector3.up);
        Quaternion rotationZFrom = Quaternion.AngleAxis(rollFrom, Vector3.forward);
        rotationMoveStartValue = Quaternion.identity * rotationYFrom * rotationXFrom * rotationZFrom;

        Quaternion rotationXTo = Quaternion.AngleAxis(-pitchTo, Vector3.right);
        Quaternion rotationYTo = Quaternion.AngleAxis(yawTo, Vector3.up);
        Quaternion rotationZTo = Quaternion.AngleAxis(rollTo, Vector3.forward);
        rotationMoveTargetValue = Quaternion.identity * rotationYTo * rotationXTo * rotationZTo;

        rotationMoveIsLocal = local;
        rotationMoveTime = sec;
        rotationMoveIsSineCurve = sine;
        rotationMoveIsPowerCurve = power;
        rotationMoveExponent = exponent;

        rotationMoveInit = true;
    }



    // 位置の差分
    public void PositionAdd(Vector3 pos, float sec, bool sine, bool power, float exponent, bool local) {

        UpdateFromTransform();

        positionMoveStartIsDefined = false;

        // The relative target is fixed now from the freshly synced pose. At local (1,2,0), adding
        // (0,1,0) targets (1,3,0), and later pose changes do not move that target.
        positionMoveTargetValue = (local) ? (objectLocalPosition + pos) : (objectGlobalPosition + pos);

        positionMoveIsLocal = local;
        positionMoveTime = sec;
        positionMoveIsSineCurve = sine;
        positionMoveIsPowerCurve = power;
        positionMoveExponent = exponent;

        positionMoveInit = true;
    }



    // 回転の差分
    public void RotationAdd(float pitch, float yaw, float roll, float sec, bool sine, bool power, float exponent, bool local) {

        UpdateFromTransform();

        rotationMoveStartIsDefined = false;

        Quaternion rotationX = Quaternion.AngleAxis(-pitch, Vector3.right);
        Quaternion rotationY = Quaternion.AngleAxis(yaw, Vector3.up);
        Quaternion rotationZ = Quaternion.AngleAxis(roll, Vector3.forward);
        // The delta is multiplied on the right, so in both modes it turns the object about its own
        // axes. The local flag only chooses whether the current and target rotations are relative
        // to the parent.
        rotationMoveTargetValue =  (local) ? (objectLocalRotation * Quaternion.identity * rotationY * rotationX * rotationZ) : (objectGlobalRotation * Quaternion.identity * rotationY * rotationX * rotationZ);

        rotationMoveIsLocal = local;
        rotationMoveTime = sec;
        rotationMoveIsSineCurve = sine;
        rotationMoveIsPowerCurve = power;
        rotationMoveExponent = exponent;

        rotationMoveInit = true;
    }



    // 見る動作開始
    public void StartLookAt(GameObject target, float sec, bool sine, bool power, float exponent) {

        UpdateFromTransform();

        lookAtMoveStartIsDefined = false;

        // The target is dereferenced every frame while look-at is on.
        targetOfLookAt = target;

        lookAtMoveTime = sec;
        lookAtMoveIsSineCurve = sine;
        lookAtMoveIsPowerCurve = power;
        lookAtMoveExponent = exponent;

        lookAtMoveInit = true;
        // Enabling look-at also takes over rotation: plain rotation moves are not advanced until
        // StopLookAt.
        lookAt = true;
    }



    // 見るのを始める前から見ていた状態を指定
    public void StartLookAtFrom(float pitchFrom, float yawFrom, float rollFrom, GameObject target, float sec, bool sine, bool power, float exponent) {

        UpdateFromTransform();

        lookAtMoveStartIsDefined = true;

        Quaternion rotationXFrom = Quaternion.AngleAxis(-pitchFrom, Vector3.right);
        Quaternion rotationYFrom = Quaternion.AngleAxis(yawFrom, Vector3.up);
        Quaternion rotationZFrom = Quaternion.AngleAxis(rollFrom, Vector3.forward);
        // Same angle convention as SetRotation, but taken as a world rotation because look-at
        // blends in world space.
        lookAtMoveStartValue = Quaternion.identity * rotationYFrom * rotationXFrom * rotationZFrom;

        targetOfLookAt = target;

        lookAtMoveTime = sec;
        lookAtMoveIsSineCurve = sine;
        lookAtMoveIsPowerCurve = power;
        lookAtMoveExponent = exponent;

        lookAtMoveInit = true;
        lookAt = true;
    }



    // 見ることを止める
    public void StopLookAt() {

        // Rotation stays at the last cached value. Any plain rotation requested meanwhile begins
        // on the next Update.
        lookAt = false;
    }



    // 振動開始
    public void StartVibration(float sec, float strength, bool position, bool rotation, int transition, bool sine, bool power, float exponent) {
        
        UpdateFromTransform();

        vibrationTime = sec;
        vibrationStrength = strength;
        vibratePosition = position;
        vibrateRotation = rotation;
        // Timing starts at this call, unlike moves, which stamp their start in the next Update.
        vibrationStartTime = Time.time;

        vibrationTransition = transition;
        vibrationTransitionIsSineCurve = sine;
        vibrationTransitionIsPowerCurve = power;
        vibrationTransitionExponent = exponent;

        vibration = true;
    }



    // 振動終了
    public void StopVibration() {
        // Only clears the flag. Unlike expiry it does not reset the transform; the next Update
        // that gets past its idle check writes the clean pose.
        vibration = false;
    }
}
