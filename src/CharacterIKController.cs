/*
 * Turns a character's head and body toward a target object through the Animator's look-at IK,
 * fading the look-at weight in and out instead of snapping it. Update compares followObject with
 * the value it saw last frame, starts a fade from the current weight when they differ, and
 * advances that fade along a power curve. OnAnimatorIK then applies the weight and target
 * position. StartFollow and StopFollow only change followObject, so their effect begins on the
 * next Update.
 */
using UnityEngine;

public class CharacterIKController : MonoBehaviour
{
    [SerializeField]
    private GameObject targetObject;
    [SerializeField]
    private bool followObject;
    [SerializeField]
    [Range(0.0f, 2.0f)]
    private float transitionTime = 0.2f;
    [SerializeField]
    [Range(0.0f, 2.0f)]
    private float transitionPower = 0.5f;

    private Animator animator;
    private Vector3 targetPos;
    private float weight;
    private float transitionStartTime;
    private float transitionStartValue;
    private bool followTransitionNow;
    private bool unfollowTransitionNow;
    /// <summary>
    /// Holds followObject as Update last saw it, so a change is handled once instead of restarting
    /// the fade every frame.
    /// </summary>
    private bool followObjectBuffer;

    void Start ()
    {
        animator = GetComponent<Animator>();
        transitionStartValue = weight;
    }
    
    void Update ()
    {
        if (targetObject != null)
        {
            targetPos = targetObject.transform.position;

            if (followObject && !followObjectBuffer)
            {
                followTransitionNow = true;
                unfollowTransitionNow = false;
                followObjectBuffer = true;
                transitionStartTime = Time.time;
                transitionStartValue = weight;
            }
            else if (!followObject && followObjectBuffer)
            {
                followTransitionNow = false;
                unfollowTransitionNow = true;
                followObjectBuffer = false;
                transitionStartTime = Time.time;
                transitionStartValue = weight;
            }
            else if (!followObject && !followObjectBuffer && weight>0 && followTransitionNow)
            {
                followTransitionNow = false;
                unfollowTransitionNow = true;
                transitionStartTime = Time.time;
                transitionStartValue = weight;
            }
        }

        // Losing the target starts one fade-out; the unfollow flag stops it restarting each frame.
        // Clearing the buffer lets the next target fade in.
        if (targetObject == null && !unfollowTransitionNow)
        {
            followTransitionNow = false;
            unfollowTransitionNow = true;
            followObjectBuffer = false;
            transitionStartTime = Time.time;
            transitionStartValue = weight;
        }
        
        if (followTransitionNow)
        {
            if (transitionTime > 0)
            {
                // Fades in from the recorded weight toward 1 along elapsed^power: with a time of
                // 0.2, a power of 0.5 and a start of 0, 0.05 s in gives sqrt(0.25) = 0.5.
                weight = Mathf.Pow((Time.time - transitionStartTime) / transitionTime, transitionPower) * (1.0f-transitionStartValue)+transitionStartValue;
                if (weight > 1.0f)
                {
                    weight = 1.0f;
                    followTransitionNow = false;
                }
            }
            else
            {
                weight = 1.0f;
                followTransitionNow = false;
            }
        }
        else if (unfollowTransitionNow)
        {
            if (transitionTime > 0)
            {
                // Fades out by scaling the recorded weight down along the same curve; 0.05 s in
                // from 0.8 gives (1 - 0.5) × 0.8 = 0.4. Reaching 0 also resets the target
                // position.
                weight = (1.0f - Mathf.Pow((Time.time - transitionStartTime) / transitionTime, transitionPower)) * transitionStartValue;
                if (weight < 0.0f)
                {
                    weight = 0.0f;
                    unfollowTransitionNow = false;
                    targetPos = Vector3.zero;
                }
            }
            else
            {
                weight = 0.0f;
                unfollowTransitionNow = false;
                targetPos = Vector3.zero;
            }
        }
    }

    void OnAnimatorIK (int layerIndex)
    {
        // Applies the weight with a body weight of 0.2, a head weight of 2.5, and eyes and clamp
        // at 0. Unity calls OnAnimatorIK only for layers with the IK pass enabled.
        animator.SetLookAtWeight(weight, 0.2f, 2.5f, 0.0f, 0.0f);
        animator.SetLookAtPosition(targetPos);
    }

    public void StartFollow (GameObject target)
    {
        // A null target stops following but keeps the old targetObject, so its position is still
        // tracked during the fade-out.
        if (target == null)
        {
            followObject = false;
        }
        else
        {
            targetObject = target;
            followObject = true;
        }
    }

    public void StopFollow ()
    {
        followObject = false;
    }
}
