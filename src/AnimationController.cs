/*
 * Drives a character's Animator from one forward speed and moves the character along its own
 * forward axis by that speed each frame. The To* speed methods only store a value, and Update
 * turns it into walking and running flags plus a speed blend on the next frame. The pose methods
 * set Animator booleans directly. Start fetches the Animator from playerObject, which Update and
 * the pose methods rely on.
 */
using UnityEngine;

// Rootモーション非使用
public class AnimationController : MonoBehaviour
{
    public GameObject playerObject;
    public float speedForward;

    private Animator playerAnimator;
    private float speedThreshold = 0.2f;

    void Start ()
    {
        playerAnimator = playerObject.GetComponent<Animator>();
    }

    void Update ()
    {
        // Speed bands with a threshold of 0.2: below -0.2 walks backward with the blend clamped at
        // -1 (-0.8 stays -0.8, -1.5 becomes -1); above 2.0 runs; above 0.2 walks; anything from
        // -0.2 to 0.2 idles.
        if (speedForward < -speedThreshold)
        {
            playerAnimator.SetBool("walking", true);
            playerAnimator.SetBool("running", false);
            playerAnimator.SetFloat("speed", (speedForward < -1.0f ? -1.0f : speedForward));
        }
        else if (speedForward > speedThreshold*10)
        {
            playerAnimator.SetBool("running", true);
            playerAnimator.SetFloat("speed", speedForward);
        }
        else if (speedForward > speedThreshold)
        {
            playerAnimator.SetBool("walking", true);
            playerAnimator.SetBool("running", false);
            playerAnimator.SetFloat("speed", speedForward);
        }
        else
        {
            playerAnimator.SetBool("walking", false);
            playerAnimator.SetBool("running", false);
            playerAnimator.SetFloat("speed", speedForward);
        }

        playerObject.transform.position += playerObject.transform.forward * Time.deltaTime * speedForward;
    }

    public void ToWaiting ()
    {
        speedForward = 0.0f;
    }

    public void ToWalking ()
    {
        speedForward = 1.0f;
    }

    public void ToRunning ()
    {
        speedForward = 3.0f;
    }

    public void ToSurprised ()
    {
        playerAnimator.SetBool("pose08", true);
    }
    public void FromSurprised ()
    {
        playerAnimator.SetBool("pose08", false);
    }

    public void ToDefence ()
    {
        playerAnimator.SetBool("pose28", true);
    }
    public void FromDefence ()
    {
        playerAnimator.SetBool("pose28", false);
    }

    public void ToWalkingReverse ()
    {
        speedForward = -0.8f;
    }
}
