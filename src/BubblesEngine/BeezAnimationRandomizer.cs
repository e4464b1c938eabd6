namespace BubblesEngine
{
    using UnityEngine;

    /*
     * Bee animation randomizer.
     */
    public class BeezAnimationRandomizer : MonoBehaviour 
    {
        public Animation[] animations;

        /**
         * Randomize the current animation time of each bee,
         * so they are in different frames.
         */
        void Awake()
        {
            // A single random value is shared by all listed animations and all their states, so
            // they stay in step with each other but differ from other instances of this script.
            float rand = Random.Range(0.0f, 1.0f);

            for (int i = 0, I = animations.Length ; i < I ; i++)
            {
                Animation animation = animations[i];

                foreach (AnimationState anim in animation)
                {
                    anim.normalizedTime = rand;
                }
            }
        }
    }
}
