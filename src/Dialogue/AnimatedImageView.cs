/*
 * Shows a dialogue sprite and can play one of its animations by index. The list holds the
 * serialized entries followed by every IAnimation found on this object or its children in Awake,
 * and disabling the view makes its canvas group transparent.
 */
using System.Collections.Generic;
using Features.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Features.Dialogue
{
    public class AnimatedImageView : AbstractImageView
    {
        [SerializeField] private List<IAnimation> animations = new();
        private CanvasGroup canvasGroup;

        protected override void Awake()
        {
            base.Awake();
            canvasGroup = GetComponent<CanvasGroup>();
            animations.AddRange(GetComponentsInChildren<IAnimation>());
        }

        public void SetSprite(Sprite sprite, int id)
        {
            image.sprite = sprite;

            // A negative id shows the sprite without playing any animation.
            if (id >= 0)
            {
                TriggerAnimation(id);
            }
        }

        public void TriggerAnimation(int id)
        {
            animations[id].Play();
        }

        void OnDisable()
        {
            canvasGroup.alpha = 0;
        }
    }
}
