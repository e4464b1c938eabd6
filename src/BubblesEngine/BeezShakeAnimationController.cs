namespace BubblesEngine
{
    using UnityEngine;

    /*
     * Animation controller for bee shake.
     */
    public class BeezShakeAnimationController : MonoBehaviour 
    {
        public Animation beezAnimation;

        /**
         * Start shake animation.
         */
        public void StartShake()
        {
            // Rewind restarts the shake from the beginning even if it is already playing.
            beezAnimation.Rewind();
            beezAnimation.Play();
        }

        /**
         * Stop shake animation.
         */
        public void StopShake()
        {
            beezAnimation.Stop();
        }
    }
}
