/*
 * Passes OnFreezingAnimationDone on to the assigned IceAnimationController, so another object can
 * report that the freezing animation has ended.
 */
using UnityEngine;

namespace BubblesEngine
{
    public class IceAnimationFreezingEventHandler : MonoBehaviour
    {
        public IceAnimationController animationController;
        public void OnFreezingAnimationDone()
        {
            this.animationController.OnFreezingAnimationDone();
        }
    }
}
