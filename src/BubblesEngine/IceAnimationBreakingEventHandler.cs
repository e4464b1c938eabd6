/*
 * Passes OnBreakingAnimationDone on to the assigned IceAnimationController, so another object can
 * report that the breaking animation has ended.
 */
using UnityEngine;

namespace BubblesEngine
{
    public class IceAnimationBreakingEventHandler : MonoBehaviour {

        public IceAnimationController animationController;

        public void OnBreakingAnimationDone()
        {
            this.animationController.OnBreakingAnimationDone();
        }
    }
}
