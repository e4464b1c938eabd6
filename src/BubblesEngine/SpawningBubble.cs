/*
 * Moves a bubble from its current local position to its grid cell over one second with a quartic
 * ease-in, then makes it static at that cell and removes this component. While it moves, the
 * bubble is reserved and registered as spawning with the level controller. Both are released when
 * the move finishes or when the component is destroyed.
 */
using UnityEngine;
namespace BubblesEngine
{
    [RequireComponent(typeof(Bubble))]
    public class SpawningBubble : MonoBehaviour
    {
        public static void Fire(Bubble bubble)
        {
            SpawningBubble component = bubble.gameObject.AddComponent<SpawningBubble>();
            component.Fire();
        }
        private void Fire()
        {
            this.bubble = base.GetComponent<Bubble>();
            this.startingPoint = this.transform.localPosition;
            // The target comes from the bubble's line and column, so these must already be set
            // before Fire.
            this.targetPoint = this.bubble.GetWorldPosition();
            this.time = 0f;
            this.levelController = this.bubble.collisionManager.levelController;
            this.Register();
        }
        private void Update()
        {
            this.time += Time.deltaTime;
            if (this.time < this.totalFlyightTime)
            {
                // Quartic ease-in starts slowly and speeds up. Halfway through the second the
                // bubble has covered only 0.5^4 = 0.0625 of the distance.
                float t = Easing.Quartic.easeIn(this.time / this.totalFlyightTime);
                Vector3 localPosition = (this.startingPoint + (this.targetPoint - this.startingPoint) * t);
                // The Vector2 interpolation yields z = 0, so z is set to the spawning depth for
                // the whole flight.
                localPosition.z = BubbleConsts.BUBBLE_Z_FOR_SPAWNING;
                this.transform.localPosition = localPosition;
            }
            else
            {
                this.FinalizeMove();
            }
        }
        private void FinalizeMove()
        {
            Bubble bubble = this.bubble.collisionManager.levelController.GetBubble(this.bubble.line, this.bubble.column);
            if (bubble != null)
            {
                bubble.IsStatic = false; 
                UnityEngine.Object.Destroy(bubble);
            }
            // The reservation and the spawning registration are released before the bubble becomes
            // static at its cell.
            this.Unregister();
            this.bubble.IsStatic = true;
            this.bubble.SetPositionToGrid();
            // Only this component is destroyed; the bubble stays in place.
            UnityEngine.Object.Destroy(this);
        }
        private void Register()
        {
            if (!this.registered)
            {
                this.registered = true;
                this.levelController.Reserve(this.bubble);
                this.levelController.RegisterSpawningBubble(this.bubble);
            }
        }
        private void Unregister()
        {
            if (this.registered)
            {
                this.registered = false;
                this.levelController.CancelReservation(this.bubble);
                this.levelController.UnregisterSpawningBubble(this.bubble);
            }
        }

        /// <summary>
        /// levelController is null when Fire never ran. After FinalizeMove the registered flag
        /// makes Unregister do nothing.
        /// </summary>
        private void OnDestroy()
        {
            if (this.levelController != null)
            {
                this.Unregister();
            }
        }
        /// <summary>
        /// Flight duration in seconds.
        /// </summary>
        private float totalFlyightTime = 1f;
        private Bubble bubble;
        private LevelControl levelController;
        private Vector2 startingPoint;
        private Vector2 targetPoint;
        private float time;
        private bool registered;
    }
}
