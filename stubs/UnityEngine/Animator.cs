// Stand-in for the Unity engine's Animator: plays the clip of the state whose bool is true, fires
// its animation events, and runs the IK pass.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
    }

    public class AnimationClip : Object
    {
        public float length;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public class Animator : Behaviour
    {
        /// <summary>The states: each clip plays while the bool of its name is true, the first such clip winning.</summary>
        public AnimationClip[] clips = new AnimationClip[0];

        internal readonly Dictionary<string, bool> bools = new();
        internal readonly Dictionary<string, float> floats = new();
        internal float lookAtWeight;
        internal Vector3 lookAtPosition;

        AnimationClip playing;
        float clipTime;

        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight) => lookAtWeight = weight;
        public void SetLookAtPosition(Vector3 lookAtPosition) => this.lookAtPosition = lookAtPosition;

        /// <summary>Clip time runs at deltaTime times "speed", looping either way; crossing an event's time calls it.</summary>
        internal void Advance()
        {
            AnimationClip clip = clips.FirstOrDefault(c => bools.GetValueOrDefault(c.name));
            if (clip != playing)
            {
                playing = clip;
                clipTime = 0;
            }
            if (clip != null)
            {
                float from = clipTime, to = clipTime + Time.deltaTime * floats.GetValueOrDefault("speed");
                foreach (AnimationEvent e in clip.events)
                {
                    for (float t = e.time - clip.length; t <= e.time + clip.length; t += clip.length)
                    {
                        if (t > Math.Min(from, to) && t <= Math.Max(from, to)) PlayerLoop.Send(gameObject, e.functionName, e.intParameter);
                    }
                }
                clipTime = (to % clip.length + clip.length) % clip.length;
            }
            PlayerLoop.Send(gameObject, "OnAnimatorIK", 0);
        }
    }
}
