/*
 * Flies a meteor bubble in a straight line, popping each bubble it passes through, until it hits
 * anything other than a bubble; the meteor is then destroyed. Fire reuses an existing component if
 * one is present, registers it both as a flying bubble and as a watched transform, and starts
 * movement. Update calls MoveStep each frame while isMoving is set. The velocity never changes, so
 * the meteor never bounces.
 */
using UnityEngine;

namespace BubblesEngine
{
    [RequireComponent(typeof(Bubble))]
    public class FlyingMeteorBubble : MonoBehaviour, IFlyingBubble
    {
        public static void Fire(BubbleMeteor bubble, Vector2 startPosition, Vector2 startDirection, float moveSpeed, float bubbleRadius, CollisionInfo[] collisionsFromAim)
        {
            // Reusing an existing component keeps a second firing from adding another mover.
            // Register ignores the repeat registration.
            FlyingMeteorBubble flyingMeteorBubble = bubble.GetComponent<FlyingMeteorBubble>();
            if (flyingMeteorBubble == null)
            {
                flyingMeteorBubble = bubble.gameObject.AddComponent<FlyingMeteorBubble>();
            }
            flyingMeteorBubble.Fire(startPosition, startDirection, moveSpeed, bubbleRadius, collisionsFromAim);
        }
        private void Fire(Vector2 startPosition, Vector2 startDirection, float moveSpeed, float bubbleRadius, CollisionInfo[] collisionsFromAim)
        {
            // Taken from the bubble's own collision manager, the same route Register and
            // Unregister use.
            this.levelController = this.bubble.collisionManager.levelController;
            this.Register();
            this.transform.parent = this.bubble.collisionManager.transform;
            this.radius = bubbleRadius;
            this.speed = moveSpeed;
            this.velocity = startDirection.normalized * this.speed;
            if (this.bubble.mainBubbleGraph != null)
            {
                this.bubble.mainBubbleGraph.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            this.isMoving = true;
        }
        public float GetRadius()
        {
            return this.radius;
        }
        private void Awake()
        {
            this.bubble = base.GetComponent<Bubble>();
        }
        private void Update()
        {
            if (this.isMoving)
            {
                this.MoveStep();
            }
        }
        private void OnDestroy()
        {
            // Unregister goes through bubble.collisionManager.levelController, so it is skipped
            // when any link in that chain is null or already destroyed.
            if (this.bubble != null && this.bubble.collisionManager != null && this.bubble.collisionManager.levelController != null)
            {
                this.Unregister();
            }
        }
        private void MoveStep()
        {
            Vector3 localPosition = this.transform.localPosition;
            Vector2 position = localPosition;
            // Every frame's pops are bracketed by NotifyBubblePopBegin and NotifyBubblePopEnd,
            // even when nothing is hit.
            this.levelController.NotifyBubblePopBegin();
            Vector2 step = this.velocity * Time.deltaTime;
            CollisionInfo collisionInfo;
            int triesLeft = 100;
            // The check is repeated with the same position and step, and each pass pops the bubble
            // it reports. triesLeft caps this at 100 passes per frame.
            while (triesLeft > 0 && this.bubble.collisionManager.CheckBubbleCollision(position, this.radius, step, true, out collisionInfo))
            {
                if (collisionInfo.type == CollisionType.Bubble)
                {
                    Bubble bubble = collisionInfo.bubble;
                    // Cage bubbles are dropped through DropSelf; every other bubble is removed
                    // with DestroyWithSpecial.
                    if (bubble.type == LevelGridLoader.BUBBLE_TYPE_CAGE_BIG || bubble.type == LevelGridLoader.BUBBLE_TYPE_CAGE_SMALL)
                    {
                        this.levelController.NotifyBubblePop();
                        bubble.DropSelf();
                    }
                    else
                    {
                        this.levelController.NotifyBubblePop();
                        bubble.DestroyWithSpecial();
                    }
                    GamePlaySoundController.Instance.PlayPopSound();
                }
                else
                {
                    // Any non-bubble hit ends the flight: a drop test is requested and the end of
                    // the journey is reported before the meteor is destroyed.
                    this.levelController.RequestTestAndDropBubbles();
                    this.levelController.NotifyFlyingEndsJurney();
                    this.isMoving = false;
                    // The step is shortened to end at the contact point, so the final placement
                    // below lands there.
                    step = collisionInfo.point - position;
                    this.FireExplosionAnimation();
                    break;
                }
                triesLeft--;
                if (triesLeft <= 0)
                {
                    Debug.LogError("Problem with destroying some bubbles on level.");
                    break;
                }
            }
            this.levelController.NotifyBubblePopEnd();
            // When no hit, or only bubble hits, occurred in this frame, the meteor advances the
            // full velocity * deltaTime.
            Vector2 newPosition = position + step;
            transform.localPosition = new Vector3(newPosition.x, newPosition.y, localPosition.z);
        }
        private void FireExplosionAnimation()
        {
            this.Unregister();
            this.bubble.DestroyBubble();
        }
        /// <summary>
        /// Registers as a flying bubble and as a watched transform together, and Unregister removes
        /// both. The flag makes repeated calls do nothing.
        /// </summary>
        private void Register()
        {
            if (!this.registerd)
            {
                this.registerd = true;
                this.bubble.collisionManager.levelController.RegisterFlyingBubble(this);
                this.bubble.collisionManager.levelController.RegisterWatchedBubble(this.transform);
            }
        }
        private void Unregister()
        {
            if (this.registerd)
            {
                this.registerd = false;
                this.bubble.collisionManager.levelController.UnregisterFlyingBubble(this);
                this.bubble.collisionManager.levelController.UnregisterWatchedBubble(this.transform);
            }
        }
        GameObject IFlyingBubble.gameObject
        {
            get
            {
                return base.gameObject;
            }
        }
        private Bubble bubble;
        private LevelControl levelController;
        private Vector2 velocity;
        private float speed;
        private float radius;
        private bool isMoving;
        private bool registerd;
    }
}
