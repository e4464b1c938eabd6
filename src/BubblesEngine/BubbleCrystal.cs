/*
 * Wraps another Bubble on the same GameObject in an ice crystal that takes over its grid slot and
 * spreads down the grid. Awake finds the sibling Bubble and builds the ice decoration. Start or
 * InfectBubble then call InfectSelf, which moves the static slot from the wrapped bubble to the
 * crystal and subscribes it with the level controller. After every shot, UpdateAfterShootEnd
 * advances a cyclic counter and, on the right phase, freezes one lower neighbour, alternating
 * between bottom-right and bottom-left from link to link. Disarm or a destroyed neighbour sets a
 * pending heal, which Update carries out, handing the slot back.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BubblesEngine
{
    public class BubbleCrystal : Bubble
    {
        public BubbleCrystal()
        {
        }

        /// <summary>
        /// The other Bubble component on this GameObject, found in Awake. The crystal copies its
        /// position on infection and returns it on heal, and forwards drops and undo steps to it.
        /// </summary>
        private Bubble bubble = null;
        private IceAnimationController iceAnimationController;

        private GameObject decoration;

        /// <summary>
        /// Shot phase, advanced once per shot modulo 2, or modulo 4 when userData.stoneOfIceDelay
        /// is above zero. A neighbour is infected only on the shot where it reaches 1.
        /// </summary>
        private int counter;
        private bool isInfected;
        private bool isRegisteredForNotifications;
        private bool registered;
        /// <summary>
        /// Pending heal set by Disarm or OnNeighbourDestroy and carried out on the next Update.
        /// While it is set, InfectSelf and InfectNeighbour do nothing.
        /// </summary>
        private bool shouldHeal;

        /// <summary>
        /// Chooses the spread direction: true picks the bottom-right neighbour, false the
        /// bottom-left. Each new link gets the opposite value, so the chain zigzags downward.
        /// </summary>
        private bool isLeftChild = true;
        /// <summary>
        /// When true, Start infects the crystal itself. InfectBubble clears it because it infects
        /// immediately.
        /// </summary>
        private bool autoinfect = true;

        public void SetSpreadToBottomRight(bool value)
        {
            isLeftChild = value;
        }

        /// <summary>
        /// The setter re-evaluates both level registrations, since they depend on the crystal being
        /// static and infected.
        /// </summary>
        public override bool IsStatic
        {
            get
            {
                return base.IsStatic;
            }

            set
            {
                base.IsStatic = value;
                UpdateSubscriptions();
            }
        }

        public override void Disarm()
        {
            shouldHeal = true;
        }

        public override bool ReactWithHit(Bubble hittedBubble)
        {
            return false;
        }

        public override bool ReactWithNeighbours()
        {
            return false;
        }

        /// <summary>
        /// isDropped guards against a second drop. DestroyThisComponent releases the crystal's slot
        /// and subscriptions before the wrapped bubble is dropped.
        /// </summary>
        public override void DropSelf()
        {
            if (isDropped)
            {
                return;
            }
            
            DestroyThisComponent();
            isDropped = true;

            bubble.DropSelf();
        }

        public override void OnNeighbourDestroy(int neighbourIndex)
        {
            shouldHeal = true;
        }

        /// <summary>
        /// The undo step is recorded before counter changes, so undo restores the previous phase.
        /// The counter advances even when the crystal is inactive or has nothing to infect. Example
        /// without the delay stone: counter 0 becomes 1 and a free target is frozen; on the next
        /// shot it becomes 0 and nothing happens. With the delay it cycles 1, 2, 3, 0, so infection
        /// happens on one shot in four.
        /// </summary>
        public override void UpdateAfterShootEnd()
        {
            RegisterUndoStep();

            counter = (counter + 1) % (userData.stoneOfIceDelay > 0 ? 4 : 2); 
                
            if (!isActive)
            {
                return;
            }
                
            Bubble neighbour = GetNeighbourToInfect();
            if (neighbour == null)
            {
                return;
            }

            BubbleCrystal crystal = neighbour.GetComponent<BubbleCrystal>();
            // A target that is already an infected crystal stops the spread on this branch.
            if (crystal != null && crystal.isInfected)
            {
                return;
            }

            if (counter == 1)
            {
                InfectNeighbour();
            }
        }

        /// <summary>
        /// Records the crystal's own state and the wrapped bubble's state as two steps, so both can
        /// be restored.
        /// </summary>
        public override void RegisterUndoStep(bool forceAddStep)
        {
            if (isStatic || forceAddStep)
            {
                Singleton<UndoManager>.Instance.AddStep(new CrystalBubbleUndoStep(this));
                Singleton<UndoManager>.Instance.AddStep(new BubbleUndoStep(bubble));
            }
        }

        /// <summary>
        /// Infects first because InfectSelf resets counter to 0; the saved counter is written
        /// afterwards. InfectSelf checks the shouldHeal value held before this call, since the new
        /// one is assigned after it.
        /// </summary>
        public void SetInternalState(bool isInfected, bool autoinfect, bool isLeftChild, bool shouldHeal, int counter)
        {
            if (isInfected)
            {
                InfectSelf();
            }
            
            this.autoinfect = autoinfect;
            this.isLeftChild = isLeftChild;
            this.shouldHeal = shouldHeal;
            this.counter = counter;
        }

        public void GetInternalState(out bool isInfected, out bool autoinfect, out bool isLeftChild, out bool shouldHeal, out int counter)
        {
            isInfected = this.isInfected;
            autoinfect = this.autoinfect;
            isLeftChild = this.isLeftChild;
            shouldHeal = this.shouldHeal;
            counter = this.counter;
        }

        /// <summary>
        /// Reuses a crystal component already on the target or adds one. A new crystal has
        /// autoinfect cleared so Start does not infect it again. counter is assigned after
        /// InfectSelf, which zeroes it, so the new link continues the infecting crystal's phase.
        /// From InfectNeighbour it receives 1; without the delay stone its next shot takes it to 0
        /// and the one after to 1, so each link spreads two shots after the previous one.
        /// </summary>
        public static BubbleCrystal InfectBubble(Bubble bubble, bool leftChild, int counter)
        {
            BubbleCrystal crystal = bubble.gameObject.GetComponent<BubbleCrystal>();
            if (crystal == null)
            {
                crystal = bubble.gameObject.AddComponent<BubbleCrystal>();
                crystal.isLeftChild = leftChild;
                crystal.autoinfect = false;
                crystal.InfectSelf();
                crystal.counter = counter;
            }
            else if (!crystal.isInfected)
            {
                crystal.InfectSelf();
                crystal.counter = counter;
            }

            return crystal;
        }

        /// <summary>
        /// Takes over the wrapped bubble's collision manager and grid position, then makes the
        /// wrapped bubble non-static and the crystal static, so the crystal occupies the slot. Does
        /// nothing while a heal is pending or when already infected.
        /// </summary>
        private void InfectSelf()
        {
            if (shouldHeal || isInfected)
            {
                return;
            }

            counter = 0;
            shouldHeal = false;
            isInfected = true;
            FireInfectionAnimation();
            
            collisionManager = bubble.collisionManager;
            column = bubble.column;
            line = bubble.line;
            bubble.IsStatic = false;
            IsStatic = true;

            UpdateSubscriptions();
        }

        private void InfectNeighbour()
        {
            if (shouldHeal)
            {
                return;
            }

            if (isInfected)
            {
                Bubble neighbour = GetNeighbourToInfect();
                if (neighbour != null)
                {
                    neighbour.RegisterUndoStep();

                    // Passes the opposite direction and this crystal's current counter, which is 1
                    // when called from UpdateAfterShootEnd.
                    BubbleCrystal.InfectBubble(neighbour, !isLeftChild, counter);
                }
            }
        }

        private Bubble GetNeighbourToInfect()
        {
            // Returns null when the slot is empty or its bubble has canBeInfected false, as
            // BubbleInfected and BubbleInfectedChild set in Awake.
            int index = isLeftChild ? Bubble.NEIGHBOUR_INDEX_BOTTOM_RIGHT : Bubble.NEIGHBOUR_INDEX_BOTTOM_LEFT;
            Bubble neighbour = neighbours[index];
            return (neighbour != null && neighbour.canBeInfected) ? neighbour : null;
        }

        /// <summary>
        /// Clears the pending flag first, so Update calls Heal only once per request. Reverses
        /// InfectSelf: the wrapped bubble gets the crystal's grid position back and becomes static
        /// again, and the IsStatic setter drops the crystal's registrations. The component itself
        /// stays, so it can be infected again.
        /// </summary>
        private void Heal()
        {
            shouldHeal = false;
            if (!isInfected)
            {
                return;
            }

            isInfected = false;
            FireHealAnimation();
            bubble.line = line;
            bubble.column = column;
            IsStatic = false;
            bubble.IsStatic = true;
            counter = 0;
        }

        /// <summary>
        /// Both the after-shot notification and the crystal registration hold only while the
        /// crystal is static and infected. The register methods track their own flags, so repeated
        /// calls do not register twice.
        /// </summary>
        private void UpdateSubscriptions()
        {
            if (isStatic && isInfected)
            {
                RegisterForNotification();
            }
            else
            {
                UnregisterForNotification();
            }

            if (isStatic && isInfected)
            {
                Register();
            }
            else
            {
                Unregister();
            }
        }

        private void RegisterForNotification()
        {
            if (!isRegisteredForNotifications)
            {
                isRegisteredForNotifications = true;
                collisionManager.levelController.RegisterBubbleForNotificationAfterShotEnd(this);
            }
        }

        private void UnregisterForNotification()
        {
            if (isRegisteredForNotifications)
            {
                isRegisteredForNotifications = false;
                collisionManager.levelController.UnregisterBubbleForNotificationAfterShotEnd(this);
            }
        }

        private void Register()
        {
            if (!registered)
            {
                registered = true;
                collisionManager.levelController.RegisterCrystal(this);
            }
        }

        private void Unregister()
        {
            if (registered)
            {
                registered = false;
                collisionManager.levelController.UnregisterCrystal(this);
            }
        }

        /// <summary>
        /// Without an animation controller, the done callback is called directly.
        /// </summary>
        private void FireInfectionAnimation()
        {
            if (iceAnimationController)
            {
                iceAnimationController.PlayFreezingAnimation();
            }
            else
            {
                OnFreezingAnimationDone();
            }
        }

        private void FireHealAnimation()
        {
            if (iceAnimationController)
            {
                iceAnimationController.PlayBreakAnimation();
            }
            else
            {
                OnBreakingAnimationDone();
            }
        }

        /// <summary>
        /// Picks the first Bubble on this object other than the crystal as the wrapped bubble and
        /// copies its offset and type. The decoration is created once. The controller's owner and
        /// callbacks are set so that animation completion reaches this crystal. A missing prefab or
        /// controller is logged only in debug builds.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            foreach (Bubble b in GetComponents<Bubble>())
            {
                if (b != this)
                {
                    bubble = b;
                    break;
                }
            }

            offset = bubble.offset;
            type = bubble.type;

            if (decoration != null)
            {
                return;
            }

            if (SharedPrefabs.Instance.CrystallBubbleDecorationPrefab != null)
            {
                decoration = Instantiate(SharedPrefabs.Instance.CrystallBubbleDecorationPrefab) as GameObject;
                gameObject.transform.ChangeParentWithoutChangingLocalTransformations(decoration.transform);
                iceAnimationController = decoration.GetComponent<IceAnimationController>();
                if (iceAnimationController)
                {
                    iceAnimationController.owner = this;
                    iceAnimationController.onFreezingAnimationDone += OnFreezingAnimationDone;
                    iceAnimationController.onBreakingAnimationDone += OnBreakingAnimationDone;
                }
                else if (Debug.isDebugBuild)
                {
                    Debug.LogError("Missing ice animation controller component in ice decoration prefab named '" + SharedPrefabs.Instance.CrystallBubbleDecorationPrefab.name + "'.");
                }
            }
            else if (Debug.isDebugBuild)
            {
                Debug.LogError("Missing crystall bubble decoration prefab in shared prefabs.");
            }
        }

        /// <summary>
        /// Setting IsStatic false first releases both level registrations. The controller's
        /// callbacks are detached before the component is destroyed, so they no longer point at it.
        /// </summary>
        private void DestroyThisComponent()
        {
            IsStatic = false;
            if (iceAnimationController)
            {
                iceAnimationController.owner = null;
                iceAnimationController.onFreezingAnimationDone -= OnFreezingAnimationDone;
                iceAnimationController.onBreakingAnimationDone -= OnBreakingAnimationDone;
            }

            Destroy(this);
        }

        private void Start()
        {
            if (autoinfect)
            {
                autoinfect = false;
                InfectSelf();
            }
        }

        /// <summary>
        /// Heals are deferred to Update, so a heal requested while a shot is processed takes effect
        /// on a later frame.
        /// </summary>
        private void Update()
        {
            if (shouldHeal)
            {
                Heal();
            }
        }

        /// <summary>
        /// Setting IsStatic false unregisters from the level controller. The checks skip this when
        /// the controller or transform is already gone.
        /// </summary>
        private void OnDestroy()
        {
            if (collisionManager != null &&
                collisionManager.levelController != null &&
                transform != null)
            {
                IsStatic = false;
            }
        }

        private void OnFreezingAnimationDone()
        {
        }

        private void OnBreakingAnimationDone()
        {
        }
    }
} // namespace BubblesEngine
