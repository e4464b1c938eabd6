/*
 * Keeps a band index of registered bubbles and sweeps a moving circle against four walls and those
 * bubbles. The manager's local space is cut into horizontal bands of height partSize, indexed by
 * -y / partSize, so band 0 starts at y = 0 and indices grow downward. RegisterBubble puts each
 * bubble's cached circle into every band it overlaps and records those bands, so UnregisterBubble
 * can remove it without searching; UpdateBubble unregisters and registers again.
 * CheckBubbleCollision uses the wall lines built in Awake and scans only the bands the sweep
 * crosses. levelController must be assigned before any registration, since registering and
 * unregistering both call it.
 */
namespace BubblesEngine
{
    using UnityEngine;
    using System.Collections.Generic;

    /// <summary>
    /// Result of CheckBubbleCollision: bubble is set only for a bubble hit, and type tells which
    /// wall or a bubble was struck.
    /// </summary>
    public class CollisionInfo
    {
        public Bubble bubble;
        public Vector2 point;
        public Vector2 normal;
        public Vector2 direction;
        public CollisionType type;
    }

    /// <summary>
    /// A bubble's circle as cached at registration; it is not refreshed when the bubble moves until
    /// the bubble is registered again.
    /// </summary>
    public class CollisionBubble
    {
        public Bubble bubble;
        public Vector2 position;
        public float radius;
    }

    /// <summary>
    /// Lookup entry holding the cached circle and the exact band lists it was added to, so
    /// unregistering touches only those bands.
    /// </summary>
    public class LutInfo
    {
        public CollisionBubble collisionObject;
        public List<List<CollisionBubble>> partitions;
    }

    public class CollisionsManager : MonoBehaviour
    {
        /// <summary>
        /// Height of one horizontal band in manager-local units.
        /// </summary>
        public float partSize = 0.5f;

        /// <summary>
        /// Wall coordinates in this transform's local space; Awake builds the wall lines from them
        /// and swaps left and right if they are reversed.
        /// </summary>
        public float topWallPosition = 0f;
        public float leftWallPosition = 0f;
        public float rightWallPosition = 10f;
        public float downWallPosition = -10f;

        public Transform scoreTargetPosition;

        [System.NonSerialized]
        [HideInInspector]
        public LevelControl levelController;

        /// <summary>
        /// Band lists indexed by band number; RegisterBubble grows it on demand and nothing here
        /// shrinks it.
        /// </summary>
        private List<List<CollisionBubble>> bubbles = new List<List<CollisionBubble>>(); // Bubble = List<CollisionBubble>
        /// <summary>
        /// One entry per registered bubble; presence here is what marks a bubble as registered.
        /// </summary>
        private Dictionary<Bubble, LutInfo> lut = new Dictionary<Bubble, LutInfo>();
        /// <summary>
        /// Each wall is a point on it plus a direction: 0 left and 1 right (both vertical), 2 top
        /// and 3 bottom (both horizontal).
        /// </summary>
        private Vector2[] wallPositions = new Vector2[4];
        private Vector2[] wallDirections = new Vector2[4];

        public void SetLeftWallPosition(float value)
        {
            if (leftWallPosition != value)
            {
                leftWallPosition = value;
                wallPositions[0] = new Vector2(leftWallPosition, topWallPosition);
            }
        }

        public void SetRightWallPosition(float value)
        {
            if (rightWallPosition != value)
            {
                rightWallPosition = value;
                wallPositions[1] = new Vector2(rightWallPosition, topWallPosition);
            }
        }
 
        /// <summary>
        /// Refreshes only the bottom line, using the current left wall x as its point; for a
        /// horizontal line only the y decides where it sits.
        /// </summary>
        public void SetDownWallPosition(float downWall)
        {
            if (downWallPosition != downWall)
            {
                downWallPosition = downWall;
                wallPositions[3] = new Vector2(leftWallPosition, downWallPosition);
            }
        }


        /// <summary>
        /// Maps the local wall x through this transform into world space; only the x of the result
        /// is used, so the probe's y and z are zero.
        /// </summary>
        public float GetLeftWallInWorldPosition()
        {
            Matrix4x4 localToWorldMatrix = transform.localToWorldMatrix;
            Vector3 localPoint = new Vector3(leftWallPosition, 0, 0);
            Vector3 worldPoint = localToWorldMatrix.MultiplyPoint(localPoint);

            return worldPoint.x;
        }

        public float GetRightWallInWorldPosition()
        {
            Matrix4x4 localToWorldMatrix = transform.localToWorldMatrix;
            Vector3 localPoint = new Vector3(rightWallPosition, 0, 0);
            Vector3 worldPoint = localToWorldMatrix.MultiplyPoint(localPoint);

            return worldPoint.x;
        }

        /// <summary>
        /// Same mapping as for the side walls, but reading the floor's y.
        /// </summary>
        public float GetDownWallInWorldPosition()
        {
            Matrix4x4 localToWorldMatrix = transform.localToWorldMatrix;
            Vector3 localPoint = new Vector3(0, downWallPosition, 0);
            Vector3 worldPoint = localToWorldMatrix.MultiplyPoint(localPoint);

            return worldPoint.y;
        }

        public void RegisterBubble(Bubble bubble)
        {
            RegisterBubble(bubble, true);
        }

        /// <summary>
        /// With useStaticPosition the centre comes from bubble.GetWorldPosition(); otherwise the
        /// bubble object's origin is carried from its own space through world space into this
        /// manager's space and bubble.offset is added. A duplicate registration only logs a
        /// warning.
        /// </summary>
        public void RegisterBubble(Bubble bubble, bool useStaticPosition)
        {
            if (lut.ContainsKey(bubble) == false)
            {
                GameObject gameObject = bubble.gameObject;
                Matrix4x4 worldToLocalMatrix = transform.worldToLocalMatrix;
                Matrix4x4 localToWorldMatrix = gameObject.transform.localToWorldMatrix;

                Vector2 position = useStaticPosition ? bubble.GetWorldPosition() : (Vector2)worldToLocalMatrix.MultiplyPoint(localToWorldMatrix.MultiplyPoint(Vector3.zero));
                // The radius is found by passing a vector of length radius along x through both
                // transforms, so any scale between the bubble and the manager is applied.
                float radius = worldToLocalMatrix.MultiplyVector(localToWorldMatrix.MultiplyVector(Vector3.right * bubble.radius)).magnitude;

                if (useStaticPosition == false)
                {
                    position += bubble.offset;
                }

                LutInfo info = new LutInfo();

                info.collisionObject = new CollisionBubble();
                info.collisionObject.bubble = bubble;
                info.collisionObject.radius = radius;
                info.collisionObject.position = position;

                // Bands touched by the circle's vertical extent. Example with partSize 0.5, y =
                // -1.2 and radius 0.3: first = floor(0.9 / 0.5) = 1, last = ceil(1.5 / 0.5) = 3,
                // so the bubble goes into bands 1, 2 and 3.
                int firstIndex = Mathf.FloorToInt((-position.y - radius) / partSize);
                int lastIndex = Mathf.CeilToInt((-position.y + radius) / partSize);

                // Any part above y = 0 is folded into band 0.
                if (firstIndex < 0)
                {
                    firstIndex = 0;
                }

                if (lastIndex < 0)
                {
                    // Something goes wrong. It cant be.
                    lastIndex = 0;
                    Debug.LogWarning("Something goes wrong. Bubble position is invalid, is bellow ceiling.");
                }

                // Appends empty bands so every index up to lastIndex exists before it is read.
                if (lastIndex >= bubbles.Count)
                {
                    for (int i = bubbles.Count; i <= lastIndex; i++)
                    {
                        bubbles.Add(new List<CollisionBubble>());
                    }
                }

                info.partitions = new List<List<CollisionBubble>>(lastIndex - firstIndex + 1);

                // The same CollisionBubble object is shared by all its bands, which lets Remove
                // find it by reference later.
                for (int i = firstIndex; i <= lastIndex; i++)
                {
                    List<CollisionBubble> anotherPartition = bubbles[i];
                    info.partitions.Add(anotherPartition);
                    anotherPartition.Add(info.collisionObject);
                }

                // The lookup entry and the level controller are updated only after the bands hold
                // the circle.
                lut.Add(bubble, info);
                levelController.RegisterBubble(bubble);
            }
            else
            {
                Debug.LogWarning("Bubble '" + bubble.gameObject.name + "' was registered before.");
            }
        }

        public void UpdateBubble(Bubble bubble)
        {
            UpdateBubble(bubble, true);
        }

        public void UpdateBubble(Bubble bubble, bool useStaticPosition)
        {
            // Registers again only when the grid cell differs from the in-level cell or a dynamic
            // position is asked for; otherwise the cached circle stays.
            if (bubble.line != bubble.inLevelLine || bubble.column != bubble.inLevelColumn || !useStaticPosition)
            {
                UnregisterBubble(bubble);
                RegisterBubble(bubble, useStaticPosition);
            }
        }

        /// <summary>
        /// Removes the circle from each recorded band, drops the lookup entry and tells the level
        /// controller. An unknown bubble only logs an error.
        /// </summary>
        public void UnregisterBubble(Bubble bubble)
        {
            if (lut.ContainsKey(bubble))
            {
                LutInfo info = lut[bubble];

                foreach (List<CollisionBubble> anotherPartition in info.partitions)
                {
                    anotherPartition.Remove(info.collisionObject);
                }
                lut.Remove(bubble);
                levelController.UnregisterBubble(bubble);
            }
            else
            {
                Debug.LogError("Bubble '" + bubble.gameObject.name + "' was not registered.");
            }
        }

        /// <summary>
        /// Sweeps a circle at position with the given radius along move and returns the nearest hit
        /// no further than move's length. Walls are always tested, bubbles only when
        /// testAlsoBubbles is set. With no hit, info is null and false is returned.
        /// </summary>
        public bool CheckBubbleCollision(Vector2 position, float radius, Vector2 move, bool testAlsoBubbles, out CollisionInfo info)
        {
            Vector2 moveDirection = move.normalized;

            // Walls
            Vector2 wallCollisionPointResult = Vector2.zero;
            Vector2 wallCollisionNormalResult = Vector2.zero;
            // Starting the best distance at the squared move length rejects hits beyond the end of
            // the move.
            float wallCollisionSqrMagnitude = move.sqrMagnitude;
            CollisionType wallType = CollisionType.Wall;
            bool collisionWithWall = false;

            for (int i = 0 ; i < 4 ; i++)
            {
                Vector2 linePosition = wallPositions[i];
                Vector2 lineDirection = wallDirections[i];

                Vector2 collPoint;
                Vector2 collNormal;

                if (Vector2Extension.CircleLineCollision(position, radius, moveDirection, linePosition, lineDirection, out collPoint, out collNormal))
                {
                    float collSqrMagnitude = (position - collPoint).sqrMagnitude;

                    if (collSqrMagnitude < wallCollisionSqrMagnitude)
                    {
                        wallCollisionPointResult = collPoint;
                        wallCollisionNormalResult = collNormal;
                        wallCollisionSqrMagnitude = collSqrMagnitude;
                        // Index to type: 0 and 1 give Wall, 2 gives Ceiling, 3 gives Floor.
                        wallType = i < 3 ? (i < 2 ? CollisionType.Wall : CollisionType.Ceiling) : CollisionType.Floor;
                        collisionWithWall = true;
                    }
                }
            }

            // Bubbles
            Bubble bubbleCollisionResultBubble = null;
            Vector2 bubbleCollisionPointResult = Vector2.zero;
            Vector2 bubbleCollisionNormalResult = Vector2.zero;
            float bubbleCollisionSqrMagnitude = move.sqrMagnitude;
            bool collisionWithBubble = false;

            if (testAlsoBubbles)
            {
                // After a wall hit, the bubble search is limited to the wall distance and move is
                // rescaled, so the band range below covers only that shorter path.
                if (collisionWithWall)
                {
                    // Optimalization:
                    // Check only distance (radius) bellow wall because no further move is possible (if collision with wall was found)
                    bubbleCollisionSqrMagnitude = wallCollisionSqrMagnitude;
                    move = moveDirection * Mathf.Sqrt(wallCollisionSqrMagnitude);
                }

                // Converts the swept y range into band space (-y) and orders it so topY is not
                // larger than bottomY.
                float topY = -position.y;
                float bottomY = -(position.y + move.y);

                if (topY > bottomY)
                {
                    float tempVal = topY;
                    topY = bottomY;
                    bottomY = tempVal;
                }

                // Band range padded by the radius. Example with partSize 0.5, position.y = -1,
                // radius 0.25 and move.y = -1: topY 1, bottomY 2, bands floor(0.75 / 0.5) = 1 to
                // ceil(2.25 / 0.5) = 5, then clamped to the bands that exist.
                int firstPartition = Mathf.FloorToInt((topY - radius) / partSize);
                int lastPartition = Mathf.CeilToInt((bottomY + radius) / partSize);
                int bubblesCount = bubbles.Count;

                // The bubble search is skipped when lastPartition is not positive, firstPartition
                // is past the last band, or no bands exist.
                if (lastPartition > 0 && bubblesCount > 0 && firstPartition < bubblesCount) // Out of range reference ignore
                {
                    if (firstPartition < 0)
                    {
                        firstPartition = 0;
                    }

                    if (lastPartition >= bubbles.Count)
                    {
                        lastPartition = bubbles.Count - 1;
                    }

                    // Get step
                    int step;
                    int startIndex;
                    int endIndex;

                    // Bands are walked in the direction of travel: moving up (move.y > 0) lowers
                    // the band index, so the walk starts at lastPartition and counts down;
                    // otherwise it counts up from firstPartition.
                    if (move.y > 0)
                    {
                        step = -1;
                        startIndex = lastPartition;
                        endIndex = firstPartition - 1;
                    }
                    else
                    {
                        step = 1;
                        startIndex = firstPartition;
                        endIndex = lastPartition + 1;
                    }

                    for (int i = startIndex ; i != endIndex ; i += step)
                    {
                        List<CollisionBubble> iBubbles = bubbles[i];

                        for (int j = 0, J = iBubbles.Count ; j < J ; j++)
                        {
                            CollisionBubble iObject = iBubbles[j];

                            Vector2 collPoint;
                            Vector2 collNormal;

                            // Bubbles flagged forceInstable are not collided with. A bubble
                            // spanning several bands may be tested more than once, which does no
                            // harm because only a strictly nearer hit replaces the result.
                            if (!iObject.bubble.forceInstable && Vector2Extension.CircleCircleCollison(position, radius, moveDirection, iObject.position, iObject.radius, out collPoint, out collNormal))
                            {
                                float collSqrMagnitude = (position - collPoint).sqrMagnitude;

                                if (collSqrMagnitude < bubbleCollisionSqrMagnitude)
                                {
                                    bubbleCollisionResultBubble = iObject.bubble;
                                    bubbleCollisionPointResult = collPoint;
                                    bubbleCollisionNormalResult = collNormal;
                                    bubbleCollisionSqrMagnitude = collSqrMagnitude;
                                    collisionWithBubble = true;
                                }
                            }
                        }

                        // Stops after the first band, in travel order, that produced any bubble
                        // hit; bands further along are not examined.
                        if (collisionWithBubble)
                        {
                            break;
                        }
                    }
                }
            }

            if (collisionWithWall || collisionWithBubble)
            {
                info = new CollisionInfo();

                // A bubble hit wins only when strictly nearer than the wall hit; equal distances
                // go to the wall.
                if (collisionWithBubble && (!collisionWithWall || bubbleCollisionSqrMagnitude < wallCollisionSqrMagnitude))
                {
                    info.bubble = bubbleCollisionResultBubble;
                    info.point = bubbleCollisionPointResult;
                    info.normal = bubbleCollisionNormalResult;
                    info.type = CollisionType.Bubble;
                }
                else
                {
                    info.point = wallCollisionPointResult;
                    info.normal = wallCollisionNormalResult;
                    info.type = wallType;
                }

                return true;
            }

            info = null;
            return false;
        }

        private void Awake()
        {
            if (leftWallPosition > rightWallPosition)
            {
                // Swap !
                float temp = leftWallPosition;
                leftWallPosition = rightWallPosition;
                rightWallPosition = temp;
            }

            wallPositions[0] = new Vector2(leftWallPosition, topWallPosition);
            wallDirections[0] = new Vector2(0, 1);

            wallPositions[1] = new Vector2(rightWallPosition, topWallPosition);
            wallDirections[1] = new Vector2(0, 1);

            wallPositions[2] = new Vector2(leftWallPosition, topWallPosition);
            wallDirections[2] = new Vector2(1, 0);

            wallPositions[3] = new Vector2(leftWallPosition, downWallPosition);
            wallDirections[3] = new Vector2(1, 0);
        }
    }
}
