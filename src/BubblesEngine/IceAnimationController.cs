/*
 * Controls the ice overlay on a bubble with three visuals: a freezing clip, a frozen overlay and a
 * breaking clip. Each play method hides the other two visuals, resets its sprite animation to
 * frame 0 and rewinds its clip. The done methods are called from outside, for example through the
 * event handler components; they switch visuals and then raise the optional delegates. Awake
 * caches both sprite animations, so neither play method can run before it.
 */
using UnityEngine;

using UnityHelpers;

namespace BubblesEngine
{
    public delegate void SimpleDelegate();

    public class IceAnimationController : MonoBehaviour
    {
        public void PlayFreezingAnimation()
        {
            this.freezed.SetActive(false);
            this.breakingAnimation.gameObject.SetActive(false);
            // Resets the sprite animation to frame 0 and applies it at once, so the clip does not
            // start from the frame left by the previous play.
            this.freezingSpriteAnimation.frame = 0f;
            this.freezingSpriteAnimation.Update();
            this.freezingAnimation.gameObject.SetActive(true);
            this.freezingAnimation.Rewind();
            this.freezingAnimation.Play();
            GamePlaySoundController.Instance.CrystalBubbleSound();
        }

        public void PlayBreakAnimation()
        {
            this.freezed.SetActive(false);
            this.freezingAnimation.gameObject.SetActive(false);
            this.breakingSpriteAnimation.frame = 0f;
            this.breakingSpriteAnimation.Update();
            this.breakingAnimation.gameObject.SetActive(true);
            this.breakingAnimation.Rewind();
            this.breakingAnimation.Play();
            GamePlaySoundController.Instance.CrystalBubbleSound();
        }

        public void OnFreezingAnimationDone()
        {
            this.freezingAnimation.gameObject.SetActive(false);
            // The frozen overlay appears only after freezing has finished.
            this.freezed.SetActive(true);
            if (this.onFreezingAnimationDone != null)
            {
                this.onFreezingAnimationDone();
            }
        }

        public void OnBreakingAnimationDone()
        {
            // Breaking does not bring back the frozen overlay, so after the break no ice visual is
            // active.
            this.breakingAnimation.gameObject.SetActive(false);
            if (this.onBreakingAnimationDone != null)
            {
                this.onBreakingAnimationDone();
            }
        }

        private void Awake()
        {
            // Both clips need a UVMeshSpriteAnimation on the same GameObject as the Animation.
            this.freezingSpriteAnimation = this.freezingAnimation.GetComponent<UVMeshSpriteAnimation>();
            this.breakingSpriteAnimation = this.breakingAnimation.GetComponent<UVMeshSpriteAnimation>();
        }

        public Animation freezingAnimation;
        public Animation breakingAnimation;
        public GameObject freezed;
        [HideInInspector]
        public Bubble owner;
        [HideInInspector]
        public SimpleDelegate onFreezingAnimationDone;
        [HideInInspector]
        public SimpleDelegate onBreakingAnimationDone;
        private UVMeshSpriteAnimation freezingSpriteAnimation;
        private UVMeshSpriteAnimation breakingSpriteAnimation;
    }
}
