/*
 * Drives an Animator through two triggers: Play sets "start" and PlayEnd sets "end", so one
 * component serves as both opening and closing animation.
 */
using UnityEngine;

namespace Features.Animation
{
    public class AnimationAppear : MonoBehaviour, StartAnimation, EndAnimation
    {
        [SerializeField] private Animator animator;

        private readonly string startKey = "start";
        private readonly string endKey = "end";

        public void Play() => animator.SetTrigger(startKey);

        public void PlayEnd() => animator.SetTrigger(endKey);

        public void Stop()
        {
        }
    }
}
