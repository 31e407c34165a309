/*
 * Loads the scene, advances play time and checks two things on Dianya: the footstep sounds raised
 * by animation events, and the look-at weight and position that the IK controller passes to her
 * animator as following starts, stops or loses its target.
 */
using UnityEngine;
using Xunit;

public class AnimatorTests
{
    [Fact]
    public void FootstepsSoundWhileDianyaWalksAndStopWhenSheWaits()
    {
        // With the scene script running, Dianya walks at first, so each foot source must play 2 to
        // 4 one-shots in the first 3 s.
        Play.Load();
        AudioSource left = Play.Get<AudioSource>("FootL"), right = Play.Get<AudioSource>("FootR");
        Play.Seconds(3);
        Assert.InRange(left.oneShots.Count, 2, 4);
        Assert.InRange(right.oneShots.Count, 2, 4);

        // By 23 s she is standing, so two more seconds add no steps.
        Play.Seconds(20);
        int steps = left.oneShots.Count + right.oneShots.Count;
        Play.Seconds(2);
        Assert.Equal(steps, left.oneShots.Count + right.oneShots.Count);

        // Calling the event receiver directly with 2 while she stands adds no step sound either.
        Play.Get<AnimatorEventReceiver>("Dianya").PlaySound(2);
        Assert.Equal(steps, left.oneShots.Count + right.oneShots.Count);
    }

    [Fact]
    public void HeadTurnsToTheBellAfterStartFollowAndBackAfterStopFollow()
    {
        Play.Load();
        Animator animator = Play.Get<Animator>("Dianya");
        // The script starts following the bell between 21 s and 21.5 s. StopFollow then lowers the
        // weight gradually: it is partway down after 0.05 s and reaches 0 within 1 s.
        Play.Seconds(21);
        Assert.Equal(0, animator.lookAtWeight);

        Play.Seconds(0.5f);
        Assert.Equal(1, animator.lookAtWeight);
        Assert.Equal(Play.Find("BellCenter").transform.position, animator.lookAtPosition);

        Play.Get<CharacterIKController>("Dianya").StopFollow();
        Play.Seconds(0.05f);
        Assert.InRange(animator.lookAtWeight, 0.01f, 0.99f);
        Assert.True(Play.Until(() => animator.lookAtWeight == 0, 1));
        Assert.Equal(Vector3.zero, animator.lookAtPosition);
    }

    [Fact]
    public void HeadTurnsToANewTargetAfterTheFollowedOneIsDestroyed()
    {
        // Without the script, following is started by hand. Destroying the followed object brings
        // the weight to 0 within half a second, and a new StartFollow still works.
        Play.Load(script: false);
        Animator animator = Play.Get<Animator>("Dianya");
        var ik = Play.Get<CharacterIKController>("Dianya");
        ik.StartFollow(Play.Find("BellFront"));
        Play.Seconds(0.5f);
        Object.Destroy(Play.Find("BellFront"));
        Play.Seconds(0.5f);
        Assert.Equal(0, animator.lookAtWeight);

        ik.StartFollow(Play.Find("BellCenter"));
        Play.Seconds(0.5f);
        Assert.Equal(1, animator.lookAtWeight);
        Assert.Equal(Play.Find("BellCenter").transform.position, animator.lookAtPosition);
    }
}
