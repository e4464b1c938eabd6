/*
 * A lock bubble takes over its left and right neighbours when it starts. It wraps each one in a
 * BubbleLockChild, dims it to half alpha and shows its decoration, and unlocking hands the
 * neighbours back at full alpha. A match by type does not unlock at once: DestroyByType only
 * requests an undo step and sets a flag, and LateUpdate later runs the base destroy and unlocks
 * with a drop check. Disarm, special destruction, dropping and OnDestroy unlock without that
 * check. GetInternalState and SetInternalState save and restore the flags for undo, and LateUpdate
 * rebuilds a restored lock.
 */
using UnityEngine;

namespace BubblesEngine
{
    public class BubbleLock : Bubble
    {
        /// <summary>
        /// Shown while locked and hidden on unlock; it may be left unset, since every use checks
        /// for null.
        /// </summary>
        public GameObject decoration;

        /// <summary>
        /// Alpha given to locked neighbours and all their child objects; OPAQUE is put back when
        /// they are released.
        /// </summary>
        private static readonly float TRANSPARENT = 0.5f;
        private static readonly float OPAQUE = 1f;

        /// <summary>
        /// Wrappers for the two neighbours, set by Lock and kept after Unlock, so LateUpdate and
        /// OnDestroy can still release them.
        /// </summary>
        private BubbleLockChild childLeft;
        private BubbleLockChild childRight;
        private Vector2 destroyStartPosition;
        /// <summary>
        /// disarmed makes Disarm act once; locked guards Lock and Unlock against repeats;
        /// shouldUnlock and restoreLook are requests that LateUpdate serves.
        /// </summary>
        private bool disarmed;
        private bool locked;
        private bool shouldUnlock;
        private bool restoreLook;

        /// <summary>
        /// Unlocks at most once, and does not ask the level to test for bubbles that should fall.
        /// </summary>
        public override void Disarm()
        {
            if (disarmed)
            {
                return;
            }

            disarmed = true;
            Unlock(false);
        }

        /// <summary>
        /// Defers the destruction: the undo step is requested now, before LateUpdate clears
        /// IsStatic, and the start position is kept for the later base destroy.
        /// </summary>
        public override void DestroyByType(Vector2 startPosition)
        {
            RegisterUndoStep();

            shouldUnlock = true;
            destroyStartPosition = startPosition;
        }

        /// <summary>
        /// Releases the neighbours before the base class destroys the lock.
        /// </summary>
        public override void DestroyWithSpecial()
        {
            Unlock(false);
            base.DestroyWithSpecial();
        }

        /// <summary>
        /// The neighbours are handed back after the base drop has run.
        /// </summary>
        public override void DropSelf()
        {
            base.DropSelf();
            Unlock(false);
        }

        public void GetInternalState(out bool disarmed, out bool locked, out bool shouldUnlock)
        {
            disarmed = this.disarmed;
            locked = this.locked;
            shouldUnlock = this.shouldUnlock;
        }

        /// <summary>
        /// The locked argument only chooses a branch. A disarmed or unlocked state unlocks now;
        /// otherwise the field is left as is and restoreLook asks LateUpdate to release and take
        /// the neighbours again.
        /// </summary>
        public void SetInternalState(bool disarmed, bool locked, bool shouldUnlock)
        {
            this.disarmed = disarmed;
            this.shouldUnlock = shouldUnlock;

            if (disarmed || !locked)
            {
                Unlock(false);
            }
            else
            {
                restoreLook = true;
            }
        }

        /// <summary>
        /// Adds a lock undo step only while the lock is static, unless forced.
        /// </summary>
        public override void RegisterUndoStep(bool forceAddStep)
        {
            if (isStatic || forceAddStep)
            {
                Singleton<UndoManager>.Instance.AddStep(new LockBubbleUndoStep(this));
            }
        }

        /// <summary>
        /// Clears any pending unlock request even when nothing is locked. With shouldCheckDrop the
        /// level controller is asked to test for and drop loose bubbles.
        /// </summary>
        private void Unlock(bool shouldCheckDrop)
        {
            shouldUnlock = false;

            if (!locked)
            {
                return;
            }

            locked = false;

            if (decoration != null)
            {
                decoration.SetActive(false);
            }
            
            if (childLeft != null)
            {
                SetAlpha(childLeft.gameObject, OPAQUE);
                childLeft.Unlock();
            }

            if (childRight != null)
            {
                SetAlpha(childRight.gameObject, OPAQUE);
                childRight.Unlock();
            }

            if (shouldCheckDrop)
            {
                collisionManager.levelController.RequestTestAndDropBubbles();
            }
        }

        /// <summary>
        /// Does nothing if already locked. Each neighbour that is present gets a wrapper and is
        /// dimmed; a missing side leaves its child field as it was.
        /// </summary>
        private void Lock()
        {
            if (locked)
            {
                return;
            }

            if (decoration != null)
            {
                decoration.SetActive(true);
            }

            locked = true;

            Bubble bubbleLeft = GetNeighbour(NEIGHBOUR_INDEX_LEFT);
            Bubble bubbleRight = GetNeighbour(NEIGHBOUR_INDEX_RIGHT);

            if (bubbleLeft != null)
            {
                childLeft = BubbleLockChild.Lock(bubbleLeft, this);
                SetAlpha(bubbleLeft.gameObject, TRANSPARENT);
            }

            if (bubbleRight != null)
            {
                childRight = BubbleLockChild.Lock(bubbleRight, this);
                SetAlpha(bubbleRight.gameObject, TRANSPARENT);
            }
        }

        private void Start()
        {
            Lock();
        }

        /// <summary>
        /// restoreLook wins over shouldUnlock in the same frame. A restore releases both children
        /// and clears locked, so Lock runs again against the neighbours present now.
        /// </summary>
        private void LateUpdate()
        {
            if (restoreLook)
            {
                restoreLook = false;
                if (childLeft != null)
                {
                    childLeft.Unlock();
                }
                if (childRight != null)
                {
                    childRight.Unlock();
                }
                locked = false;
                Lock();
            }
            else if (shouldUnlock)
            {
                // IsStatic is cleared before the base destroy and the unlock, so the lock is out
                // of the grid when the drop test is requested.
                IsStatic = false;
                base.DestroyByType(destroyStartPosition);
                Unlock(true);
            }
        }

        /// <summary>
        /// Unlocks only while the collision manager and level controller still exist; the children
        /// are released and made opaque in any case.
        /// </summary>
        private void OnDestroy()
        {
            if (collisionManager != null &&
                collisionManager.levelController != null &&
                transform != null)
            {
                IsStatic = false;
            }

            if (collisionManager != null &&
                collisionManager.levelController != null &&
                transform != null)
            {
                Unlock(false);
            }

            if (childLeft != null)
            {
                childLeft.Unlock();
                SetAlpha(childLeft.gameObject, OPAQUE);
            }

            if (childRight != null)
            {
                childRight.Unlock();
                SetAlpha(childRight.gameObject, OPAQUE);
            }
        }

        /// <summary>
        /// Sets the alpha of the material colour where the material has _Color, then recurses into
        /// every child transform.
        /// </summary>
        private void SetAlpha(GameObject obj, float alpha)
        {
            if (obj.renderer != null)
            {
                // In Unity, reading renderer.material gives this renderer its own material
                // instance, so other objects that share the material keep their alpha.
                Material material = obj.renderer.material;
                if (material != null && material.HasProperty("_Color"))
                {
                    Color color = material.color;
                    color.a = alpha;
                    material.color = color;
                }
            }

            foreach (Transform childTransform in obj.transform)
            {
                SetAlpha(childTransform.gameObject, alpha);
            }
        }
    }
}
