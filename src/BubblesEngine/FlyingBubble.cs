/*
 * Moves a fired bubble each frame, bouncing it off walls and the ceiling, then attaches it to the
 * grid or hands it over to falling. The static Fire adds this component, registers it with the
 * level controller and starts movement. Update runs MoveStep while flying, then SnapStep once a
 * grid cell has been chosen; SnapStep slides the bubble into that cell over SNAPPING_TIME and
 * removes the component. Aim-time collisions, when supplied, give the wall bounce points.
 * Registration stays in place from Fire until the component is removed or destroyed.
 */
using System;

using UnityEngine;

namespace BubblesEngine
{
    [RequireComponent(typeof(Bubble))]
    public class FlyingBubble : MonoBehaviour, IFlyingBubble
    {
        /// <summary>
        /// A new component is added on every call. AddComponent runs Awake on an active object, so
        /// bubble is already set when the instance Fire reads it.
        /// </summary>
        public static void Fire(Bubble bubble, Vector2 startPosition, Vector2 startDirection, float moveSpeed, float bubbleRadius, CollisionInfo[] collisionsFromAim)
        {
            FlyingBubble component = bubble.gameObject.AddComponent<FlyingBubble>();
            component.Fire(startPosition, startDirection, moveSpeed, bubbleRadius, collisionsFromAim);
        }
        protected void Fire(Vector2 startPosition, Vector2 startDirection, float moveSpeed, float bubbleRadius, CollisionInfo[] collisionsFromAim)
        {
            // levelController must be set before Register, which passes this component to it.
            this.levelController = (FindObjectOfType(typeof(LevelControl)) as LevelControl);
            this.Register();
            // Parenting to the collision manager makes startPosition, and every later
            // localPosition handed to CheckBubbleCollision, relative to that transform.
            transform.parent = this.bubble.collisionManager.transform;
            transform.localPosition = startPosition;
            this.speed = moveSpeed;
            this.radius = bubbleRadius;
            // Velocity always has magnitude speed. Each reflection in MoveStep renormalises to
            // keep it that way.
            this.velocity = startDirection.normalized * this.speed;
            // previousPosition later supplies the backward direction for the empty-slot search in
            // HandleCollisionWithBubble.
            this.previousPosition = this.transform.localPosition;
            // An empty array is stored as null, so MoveStep only ever indexes a non-empty array.
            if (collisionsFromAim != null && collisionsFromAim.Length > 0)
            {
                this.precalculatedCollisions = collisionsFromAim;
            }
            else
            {
                this.precalculatedCollisions = null;
            }
            this.currentPrecalculatedCollision = 0;
            if (this.bubble.mainBubbleGraph != null)
            {
                this.bubble.mainBubbleGraph.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            this.move = true;
        }
        public float GetRadius()
        {
            return this.radius;
        }
        private void Awake()
        {
            this.bubble = base.GetComponent<Bubble>();
        }
        /// <summary>
        /// Before Fire runs, and after a reaction removes the component, neither flag is set and
        /// Update does nothing.
        /// </summary>
        private void Update()
        {
            if (this.move)
            {
                this.MoveStep();
            }
            else
            {
                if (this.snapToGrid)
                {
                    this.SnapStep();
                }
            }
        }
        private void OnDestroy()
        {
            this.Unregister();
        }
        /// <summary>
        /// With SNAPPING_TIME 0.1, the bubble is halfway to its cell at snapTime 0.05. Once
        /// snapTime reaches 0.1 it is placed exactly on the target and the component is removed.
        /// </summary>
        private void SnapStep()
        {
            this.snapTime += Time.deltaTime;
            if (this.snapTime < FlyingBubble.SNAPPING_TIME)
            {
                float t = this.snapTime / FlyingBubble.SNAPPING_TIME;
                transform.localPosition = Vector3.Lerp(this.snapStartPosition, this.snapTargetPosition, t);
            }
            else
            {
                this.transform.localPosition = this.snapTargetPosition;
                this.DestroyThisComponent();
            }
        }
        /// <summary>
        /// Advances the bubble by velocity * deltaTime. At each wall or ceiling bounce the frame is
        /// split, and the remaining time is spent on the reflected leg. At most five collision
        /// checks run per frame. Hitting a bubble or the floor ends the flight, and so does hitting
        /// the ceiling next to an occupied cell; in those cases the handler places the transform
        /// itself.
        /// </summary>
        private void MoveStep()
        {
            Vector2 startPosition = this.transform.localPosition;
            Vector2 position = startPosition;
            Vector2 endPosition = startPosition;
            float timeLeft = Time.deltaTime;
            bool setEndPosition = true;
            int bounce = 0;
            int maxBounces = 5;
            while (bounce < maxBounces)
            {
                Vector2 step = this.velocity * timeLeft;
                CollisionInfo collisionInfo;
                // Without a collision, the whole remaining step is taken and the frame's movement
                // is finished.
                if (!this.bubble.collisionManager.CheckBubbleCollision(position, this.radius, step, true, out collisionInfo))
                {
                    endPosition = position + step;
                    break;
                }
                if (collisionInfo.type != CollisionType.Wall && collisionInfo.type != CollisionType.Ceiling)
                {
                    if (collisionInfo.type == CollisionType.Floor)
                    {
                        // On the floor the bubble stops exactly at the contact point before it is
                        // handed to the falling logic.
                        endPosition = collisionInfo.point;
                        this.previousPosition = this.transform.localPosition;
                        this.transform.localPosition = (Vector3)endPosition + new Vector3(0f, 0f, BubbleConsts.BUBBLE_Z_FOR_FLYING);
                        setEndPosition = false;
                        this.HandleCollisionWithFloor(collisionInfo);
                        break;
                    }
                    if (collisionInfo.type == CollisionType.Bubble)
                    {
                        // The transform takes the full step. The grid cell is chosen later from
                        // collisionInfo.point, not from this position.
                        endPosition = position + step;
                        // Set to the start of this leg, so the step-back vector in
                        // HandleCollisionWithBubble points back along the incoming path.
                        this.previousPosition = position;
                        this.transform.localPosition = (Vector3)endPosition + new Vector3(0f, 0f, BubbleConsts.BUBBLE_Z_FOR_FLYING);
                        setEndPosition = false;
                        this.HandleCollisionWithBubble(collisionInfo);
                        break;
                    }
                }
                else
                {
                    // The ceiling only captures the bubble when the nearest cell at the contact
                    // point already has a neighbour. Otherwise, and for bubbles that cannot be
                    // snapped, the ceiling is treated as a wall and the bubble bounces.
                    if (this.bubble.canBeSnappedToGrid && collisionInfo.type == CollisionType.Ceiling)
                    {
                        int line;
                        int column;
                        Bubble.GetNearestGridPosition(collisionInfo.point, out line, out column);
                        bool hasNeighbour = false;
                        for (int i = 0; i < Bubble.NEIGHBOURS_COUNT; i++)
                        {
                            if (this.levelController.GetBubbleNeihgobur(line, column, i) != null)
                            {
                                hasNeighbour = true;
                                break;
                            }
                        }
                        if (hasNeighbour)
                        {
                            endPosition = position + step;
                            this.previousPosition = this.transform.localPosition;
                            this.transform.localPosition = (Vector3)endPosition + new Vector3(0f, 0f, BubbleConsts.BUBBLE_Z_FOR_FLYING);
                            setEndPosition = false;
                            this.HandleCollisionWithCeiling(collisionInfo);
                            break;
                        }
                    }
                    Vector2 legStart = position;
                    // When the next planned collision is a wall, the bubble jumps to the planned
                    // point instead of the live contact, which keeps the path on the aimed line.
                    // The live normal still gives the reflection. The index only advances on
                    // planned wall entries, and once all of them are used the array is dropped.
                    if (this.precalculatedCollisions != null)
                    {
                        CollisionInfo plannedCollision = this.precalculatedCollisions[this.currentPrecalculatedCollision];
                        if (plannedCollision.type == CollisionType.Wall)
                        {
                            position = plannedCollision.point;
                            endPosition = position;
                            Vector2 reflected = Vector2Extension.Reflect(this.velocity, collisionInfo.normal);
                            this.velocity = reflected.normalized * this.speed;
                            this.currentPrecalculatedCollision++;
                            if (this.currentPrecalculatedCollision >= this.precalculatedCollisions.Length)
                            {
                                this.precalculatedCollisions = null;
                            }
                        }
                        else
                        {
                            position = collisionInfo.point;
                            endPosition = position;
                            this.velocity = Vector2Extension.Reflect(this.velocity, collisionInfo.normal).normalized * this.speed;
                        }
                    }
                    else
                    {
                        position = collisionInfo.point;
                        endPosition = position;
                        Vector2 reflected = Vector2Extension.Reflect(this.velocity, collisionInfo.normal);
                        this.velocity = reflected.normalized * this.speed;
                    }
                    // The time spent on this leg is its length divided by speed. Example: speed 10
                    // and a leg of 0.3 use 0.03 s, so a 0.05 s frame has 0.02 s left for the
                    // reflected leg.
                    timeLeft -= (position - legStart).magnitude / this.speed;
                    // A frame that ends exactly on a bounce stops here. If the loop runs out after
                    // 5 bounces, endPosition is the last bounce point and the bubble waits there until
                    // the next frame.
                    if (timeLeft < float.Epsilon)
                    {
                        break;
                    }
                }
                bounce++;
            }
            // The floor, bubble and ceiling handlers have already placed the transform, and they
            // clear this flag so it is not overwritten.
            if (setEndPosition)
            {
                this.previousPosition = this.transform.localPosition;
                this.transform.localPosition = (Vector3)endPosition + new Vector3(0f, 0f, BubbleConsts.BUBBLE_Z_FOR_FLYING);
            }
        }
        /// <summary>
        /// Chooses a grid cell for a bubble that struck another bubble. First it tries the struck
        /// bubble's slot that faces the contact point. If that slot is occupied, it tries once more
        /// from the neighbour found there. If that still fails, it searches backwards along the
        /// flight path. The bubble then either reacts or snaps to the cell, and in both cases a
        /// drop test is requested.
        /// </summary>
        private void HandleCollisionWithBubble(CollisionInfo collisionInfo)
        {
            this.snapStartPosition = this.transform.localPosition;
            Vector2 point = collisionInfo.point;
            Bubble bubble = collisionInfo.bubble;
            Vector2 direction = point - bubble.GetWorldPosition();
            int nearestValidIndexWithVector = bubble.GetNearestValidIndexWithVector(direction);
            Bubble neighbour = bubble.GetNeighbour(nearestValidIndexWithVector);
            if (neighbour != null)
            {
                bubble = neighbour;
                direction = point - bubble.GetWorldPosition();
                nearestValidIndexWithVector = neighbour.GetNearestValidIndexWithVector(direction);
                neighbour = bubble.GetNeighbour(nearestValidIndexWithVector);
            }
            int line;
            int column;
            // The facing slot is used only if it is empty and valid. An occupied slot after the
            // second hop, or an invalid one, falls through to the search.
            if (neighbour == null && bubble.IsNeighbourSlotValid(nearestValidIndexWithVector))
            {
                bubble.GetNeighbourGridPosition(nearestValidIndexWithVector, out line, out column);
                this.bubble.line = line;
                this.bubble.column = column;
            }
            else
            {
                Vector2 pos = point;
                // Points from the current position back toward previousPosition, in steps one
                // radius long.
                Vector2 stepBack = (this.previousPosition - (Vector2)this.snapStartPosition).normalized * this.radius;
                int tries = 0;
                for (; ;)
                {
                    tries++;
                    Bubble.GetNearestGridPosition(pos, out line, out column);
                    pos += stepBack;
                    // The first cell tested is the one nearest the contact point itself. Later
                    // cells come from steps back along the path, up to 21 checks in all before the
                    // bubble is given up.
                    if (Bubble.IsSlotValid(line, column) && this.levelController.GetBubble(line, column) == null)
                    {
                        break;
                    }
                    if (tries > 20)
                    {
                        Debug.LogError("Can't find empty slot.");
                        // Destroying the GameObject triggers OnDestroy, which unregisters the
                        // component. The drop test below is skipped on this path.
                        UnityEngine.Object.Destroy(base.gameObject);
                        return;
                    }
                }
                this.bubble.line = line;
                this.bubble.column = column;
                if (Debug.isDebugBuild)
                {
                    Debug.Log("Finded empty slot by checking nearest empty slot. Check interations=" + tries);
                }
            }
            // The reactions are tried in order and the first that returns true stops the rest.
            // ReactWithHitLate runs only when the other three all decline.
            if (this.bubble.ReactWithHit(bubble) || bubble.ReactWithHit(this.bubble) || this.bubble.ReactWithNeighbours() || bubble.ReactWithHitLate(this.bubble))
            {
                this.DestroyThisComponent();
                this.bubble.collisionManager.levelController.NotifyFlyingBubbleReactWithStatic();
            }
            else
            {
                // SetPositionToGrid moves the transform into the cell. That spot is saved as the
                // target and the transform is put back, so SnapStep can animate the move.
                this.bubble.SetPositionToGrid();
                this.bubble.IsStatic = true;
                this.snapTargetPosition = this.transform.localPosition;
                this.transform.localPosition = this.snapStartPosition;
                this.move = false;
                this.snapToGrid = true;
                this.snapTime = 0f;
                this.bubble.collisionManager.levelController.NotifyFlyingBubbleTransformIntoStatic();
            }
            // Requested after both the reacting and the snapping branch.
            this.levelController.RequestTestAndDropBubbles();
        }
        /// <summary>
        /// Takes the nearest valid cell at the contact point and starts snapping the bubble there.
        /// If ReactWithNeighbours then returns true, the component is removed and a drop test is
        /// requested; in the snapping case no drop test is requested. If the cell is already
        /// occupied, the bubble's GameObject is destroyed.
        /// </summary>
        private void HandleCollisionWithCeiling(CollisionInfo collisionInfo)
        {
            int line;
            int column;
            Bubble.GetNearestValidGridPosition(collisionInfo.point, out line, out column);
            Bubble bubble = this.levelController.GetBubble(line, column);
            if (bubble == null)
            {
                this.snapStartPosition = this.transform.localPosition;
                this.bubble.line = line;
                this.bubble.column = column;
                this.bubble.SetPositionToGrid();
                this.bubble.IsStatic = true;
                this.snapTargetPosition = this.transform.localPosition;
                this.transform.localPosition = this.snapStartPosition;
                this.move = false;
                this.snapToGrid = true;
                this.snapTime = 0f;
                if (this.bubble.ReactWithNeighbours())
                {
                    this.DestroyThisComponent();
                    this.bubble.collisionManager.levelController.NotifyFlyingBubbleReactWithStatic();
                    this.levelController.RequestTestAndDropBubbles();
                }
                else
                {
                    this.bubble.collisionManager.levelController.NotifyFlyingBubbleTransformIntoStatic();
                }
            }
            else
            {
                Debug.LogError("Can't use slot. Slot is occupied by other bubble.");
                UnityEngine.Object.Destroy(base.gameObject);
            }
        }
        /// <summary>
        /// Hands the bubble to FallingBubble and removes only the flight component. No drop test is
        /// requested on this path.
        /// </summary>
        private void HandleCollisionWithFloor(CollisionInfo collisionInfo)
        {
            this.bubble.collisionManager.levelController.NotifyFlyingBubbleHitFloor();
            FallingBubble.Fire(this.bubble, true);
            this.DestroyThisComponent();
        }
        /// <summary>
        /// Unregistering first stops the level controller tracking this bubble right away, because
        /// Unity destroys the component only at the end of the frame. The later OnDestroy call
        /// finds the flag cleared and does nothing.
        /// </summary>
        private void DestroyThisComponent()
        {
            this.Unregister();
            UnityEngine.Object.Destroy(this);
        }
        private void DestroyBubble()
        {
            this.Unregister();
            this.bubble.DestroyBubble();
        }
        /// <summary>
        /// The registered flag means repeated Register or Unregister calls do nothing, since
        /// Unregister can be reached from several paths.
        /// </summary>
        private void Register()
        {
            if (!this.registered)
            {
                this.registered = true;
                this.levelController.RegisterFlyingBubble(this);
            }
        }
        private void Unregister()
        {
            if (this.registered)
            {
                this.registered = false;
                this.levelController.UnregisterFlyingBubble(this);
            }
        }
        GameObject IFlyingBubble.gameObject
        {
            get
            {
                return base.gameObject;
            }
        }
        /// <summary>
        /// Duration in seconds of the slide from the hit position into the grid cell.
        /// </summary>
        private static readonly float SNAPPING_TIME = 0.1f;
        private Vector2 velocity;
        private Vector2 previousPosition;
        private Vector3 snapStartPosition;
        private Vector3 snapTargetPosition;
        /// <summary>
        /// Null when no aim data was given or when every entry has been used.
        /// </summary>
        private CollisionInfo[] precalculatedCollisions;
        private int currentPrecalculatedCollision;
        private float radius;
        private float speed;
        private float snapTime;
        private bool move;
        private bool snapToGrid;
        private bool registered;
        private Bubble bubble;
        private LevelControl levelController;
    }
}
