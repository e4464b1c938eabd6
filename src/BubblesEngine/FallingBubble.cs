/*
 * Drives a bubble that has left the grid: it flies under gravity inside a box made from the
 * collision manager's side walls and a floor line, bounces once off the floor, then is collected.
 * A static Fire overload adds this component and calls the instance Fire. That call reparents the
 * bubble into a shared container, caches the wall x positions in the container's space and
 * registers the bubble with the level controller as falling. Start then clamps the position.
 * Update moves the bubble until it lands; Collect then runs on a timer or, for cage bubbles,
 * through a delayed invoke.
 */
namespace BubblesEngine
{
    using UnityEngine;

    public class FallingBubble : MonoBehaviour
    {
        private static readonly string FALLING_BUBBLES_CONTAINER_NAME = "-FallingContainer";

        /// <summary>
        /// Speed cap, launch speed, and the share of speed kept after the floor bounce.
        /// </summary>
        private static readonly float maxSpeed = 6;
        private static readonly float initialSpeed = 3;
        private static readonly float springiness = 0.5f;

        /// <summary>
        /// The launch direction is straight up, turned by a random amount spread over angleRange
        /// and centred on zero.
        /// </summary>
        private static readonly Vector2 startingDirection = new Vector2(0, 1);
        private static readonly float angleRange = 30;

        private static readonly Vector2 gravity = new Vector2(0, -5);

        private static readonly Vector2 downWallNormal = new Vector2(0, 1);
        private static readonly Vector2 leftWallNormal = new Vector2(1, 0);
        private static readonly Vector2 rightWallNormal = new Vector2(-1, 0);

        /// <summary>
        /// Seconds after landing before Collect runs.
        /// </summary>
        private static readonly float autocollectDelay = 1f;

        /// <summary>
        /// Upper bound of the random lift added to the floor for bubbles that have not hit it yet.
        /// </summary>
        private const float downWallRange = 0.45f;

        private static Transform fallingContainer = null;

        /// <summary>
        /// Launches from the bubble's current position with velocity (0, 1) rotated by
        /// Random.Range(0, 30) - 15, so between -15 and 15, times 3. downWallPosition starts at 0,
        /// so the floor sits at the container's local y 0.
        /// </summary>
        public static void Fire(Bubble bubble, bool wasHitFloor = false)
        {
            FallingBubble falling = bubble.gameObject.AddComponent<FallingBubble>();
            falling.Fire();
            falling.hitFloor = wasHitFloor;
            falling.velocity = startingDirection.Rotate(Random.Range(0, angleRange) - angleRange * 0.5f) * initialSpeed;
            if (wasHitFloor == false)
            {
                falling.downWallPosition += Random.Range(0, downWallRange); // At the end of the cage a board of bubbles can fall. Because it may collide procedurally with other bubbles of the same chain, it has different behavior.
            }
        }

        /// <summary>
        /// startingPosition is applied as a local position under the collision manager; reassigning
        /// the parent keeps the world position, so the bubble lands in the falling container at
        /// that spot. Velocity is the given direction normalized, times startingSpeed.
        /// </summary>
        public static void Fire(Bubble bubble, Vector2 startingPosition, Vector2 startingDirection, float startingSpeed, bool wasHitFloor = false)
        {
            bubble.transform.parent = bubble.collisionManager.transform;
            bubble.transform.localPosition = startingPosition;
            bubble.transform.parent = GetFallingContainer();

            FallingBubble falling = bubble.gameObject.AddComponent<FallingBubble>();
            falling.Fire();
            falling.hitFloor = wasHitFloor;
            falling.velocity = startingDirection.normalized * startingSpeed;
            if (wasHitFloor == false)
            {
                falling.downWallPosition += Random.Range(0, downWallRange); // At the end of the cage a board of bubbles can fall. Because it may collide procedurally with other bubbles of the same chain, it has different behavior.
            }
        }

        private Bubble bubble;
        private Vector2 velocity;
        /// <summary>
        /// Floor and side wall coordinates in the falling container's local space.
        /// </summary>
        private float downWallPosition;
        private float leftWallPosition;
        private float rightWallPosition;
        private float time;

        /// <summary>
        /// hitFloor means the bounce is spent, so the next floor contact lands; waitsForCollect
        /// means the bubble has landed and is counting toward autocollectDelay.
        /// </summary>
        private bool hitFloor;
        private bool falling;
        private bool waitsForCollect;
        private bool collected;
        private bool registered;

        /// <summary>
        /// Caches the Bubble, reparents into the container and converts the manager's world wall x
        /// values into container space. Start rejects the component when bubble was never set here.
        /// </summary>
        public void Fire()
        {
            Transform containerTransform = GetFallingContainer();
            bubble = this.gameObject.GetComponent<Bubble>();

            Transform toFall = this.gameObject.transform;
            toFall.parent = containerTransform;

            falling = true;

            Matrix4x4 worldToLocal = containerTransform.worldToLocalMatrix;
            leftWallPosition = worldToLocal.MultiplyPoint(new Vector3(bubble.collisionManager.GetLeftWallInWorldPosition(), 0, 0)).x;
            rightWallPosition = worldToLocal.MultiplyPoint(new Vector3(bubble.collisionManager.GetRightWallInWorldPosition(), 0, 0)).x;

            Register();
        }

        void Start()
        {
            if (bubble == null)
            {
                Debug.LogError("FallingBubble was not fired! Invalid pattern of usage.");
                Destroy(this);
                return;
            }

            // Clamps the starting position into the box so the first Update does not begin outside
            // it.
            Vector3 pos = transform.localPosition;
            if (pos.y <= downWallPosition)
            {
                pos.y = downWallPosition;
            }
            if (pos.x <= leftWallPosition)
            {
                pos.x = leftWallPosition;
            }
            if (pos.x >= rightWallPosition)
            {
                pos.x = rightWallPosition;
            }
            transform.localPosition = pos;

            bubble.IsStatic = false;
            bubble.gameObject.GetComponent<Bubble>().changeBubbleGraphics();
        }

        void Update()
        {
            if (falling)
            {
                // Position advances with the previous frame's velocity; gravity is added after
                // that and speed is capped at 6. Example: velocity (0, -7) has length 7 and
                // becomes (0, -6).
                Vector2 pos = transform.localPosition;
                Vector3 newPos = pos + velocity * Time.deltaTime;
                newPos.z = BubbleConsts.BUBBLE_Z_FOR_FALLING;

                velocity += gravity * Time.deltaTime;

                // Limit speed
                float speedSqr = velocity.SqrMagnitude();
                if (speedSqr > maxSpeed * maxSpeed)
                {
                    velocity = velocity / Mathf.Sqrt(speedSqr) * maxSpeed;
                }

                // The first floor contact bounces: the velocity is mirrored about the up normal
                // and halved, so (1, -4) becomes (0.5, 2). The next contact lands. A bubble fired
                // with wasHitFloor lands on its first contact.
                if (newPos.y <= downWallPosition)
                {
                    newPos.y = downWallPosition;

                    // Stop falling (land)
                    if (hitFloor == true)
                    {
                        OnLand();
                    }
                    else
                    {
                        StartCageAnimation();
                        GamePlaySoundController.Instance.PlayBounceSound();
                        hitFloor = true;
                        velocity = velocity.Reflect(downWallNormal) * springiness;
                    }
                }

                // Side walls reflect the velocity with no loss of speed.
                if (newPos.x <= leftWallPosition)
                {
                    newPos.x = leftWallPosition;
                    velocity = velocity.Reflect(leftWallNormal);
                }
                else if (newPos.x >= rightWallPosition)
                {
                    newPos.x = rightWallPosition;
                    velocity = velocity.Reflect(rightWallNormal);
                }

                transform.localPosition = newPos;
            }
            else if (waitsForCollect)
            {
                // Once the timer reaches autocollectDelay, Collect is called on every later frame
                // too; the collected flag turns those repeat calls into no-ops.
                time += Time.deltaTime;
                if (time >= autocollectDelay)
                {
                    Collect();
                }
            }
        }

        /// <summary>
        /// Only the cage bubble types stop here: falling is cleared, the cage animation and sounds
        /// play, and Collect is invoked after 1.7 seconds. Other types keep moving with the bounced
        /// velocity.
        /// </summary>
        protected void StartCageAnimation()
        {
            if (bubble.type == LevelGridLoader.BUBBLE_TYPE_CAGE_BIG || bubble.type == LevelGridLoader.BUBBLE_TYPE_CAGE_SMALL)
            {
                time = 0;
                falling = false;

                bubble.mainBubbleGraph.SetActive(false);
                bubble.bubbleAnimation.SetActive(true);
                bubble.bubbleAnimation.animation.Play();

                GamePlaySoundController.Instance.Chirp01Sound();
                GamePlaySoundController.Instance.Cage02Sound();


                Invoke("Collect", 1.7f);
            }
        }

        /// <summary>
        /// Hands control to the collect timer in Update and asks the object named -Tutorial to run
        /// CheckDropTutorial; that object must exist in the scene.
        /// </summary>
        protected void OnLand()
        {
            time = 0;
            falling = false;
            waitsForCollect = true;

            (GameObject.Find("-Tutorial")).SendMessage("CheckDropTutorial");
        }

        /// <summary>
        /// Runs at most once per component: it unregisters the falling bubble and sends
        /// manualCollectReward to the progress bar.
        /// </summary>
        protected void Collect()
        {
            if (collected)
            {
                return;
            }

            collected = true;

            Unregister();

            bubble.moveScoreToProgressBar(bubble.manualCollectReward);
        }

        protected void FireDestroyAnimation()
        {
            DestroyBubble();
        }

        /// <summary>
        /// Removes only this component; the bubble object stays.
        /// </summary>
        protected void DestroyThisComponent()
        {
            // Stop falling (destroy whole bubble).
            Unregister();
            GameObject.Destroy(this);
        }

        protected void DestroyBubble()
        {
            // Stop falling (destroy whole bubble).
            Unregister();
            bubble.DestroyBubble();
        }

        /// <summary>
        /// The registered flag keeps RegisterFallingBubble and UnregisterFallingBubble paired, so
        /// repeated calls from Collect, the destroy paths and OnDestroy do not unregister twice.
        /// </summary>
        private void Register()
        {
            if (registered == false)
            {
                registered = true;
                bubble.collisionManager.levelController.RegisterFallingBubble(bubble);
            }
        }

        private void Unregister()
        {
            if (registered == true)
            {
                registered = false;
                bubble.collisionManager.levelController.UnregisterFallingBubble(bubble);
            }
        }

        /// <summary>
        /// Found by name once and cached in a static field; Unity's equality treats a destroyed
        /// Transform as null, so the lookup runs again after the container is gone.
        /// </summary>
        protected static Transform GetFallingContainer()
        {
            if (fallingContainer == null)
            {
                GameObject container = GameObject.Find(FALLING_BUBBLES_CONTAINER_NAME);

                if (container == null)
                {
                    Debug.LogError("Can't find falling bubbles container with name '" + FALLING_BUBBLES_CONTAINER_NAME + "'.");
                }

                fallingContainer = container.transform;
            }

            return fallingContainer;
        }

        void OnDestroy()
        {
            // Skipped when the bubble, its manager or the level controller is already gone, since
            // Unregister goes through all three.
            if (bubble != null && bubble.collisionManager != null && bubble.collisionManager.levelController != null)
            {
                Unregister();
            }
        }
    }
}
