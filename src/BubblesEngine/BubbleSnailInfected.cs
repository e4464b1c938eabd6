/*
 * A bubble infected by a snail carries this component. While infected, the component holds the
 * bubble's grid cell itself, shows a slime decoration, and copies the bubble's type and matching
 * so it still matches by type. A match by type does not destroy it. DestroyByType spreads the
 * match to same-type neighbours and sets shouldHeal, and Update then heals it: the cell goes back
 * to the bubble and the decoration is hidden. Infect creates the component once per bubble and can
 * infect a healed one again.
 */
using UnityEngine;

namespace BubblesEngine
{
    public class BubbleSnailInfected : Bubble
    {
        /// <summary>
        /// Prefab the decoration was made from; Unity does not serialize it.
        /// </summary>
        [System.NonSerialized]
        public GameObject decorationPrefab;
        private GameObject decoration;

        private Bubble bubble;
        private bool isInfected;
        private bool shouldHeal;

        public static void Infect(Bubble bubble, GameObject decoration)
        {
            BubbleSnailInfected child = bubble.GetComponent<BubbleSnailInfected>();
            if (child == null)
            {
                child = bubble.gameObject.AddComponent<BubbleSnailInfected>();
                child.bubble = bubble;
                child.collisionManager = bubble.collisionManager;
                child.decorationPrefab = decoration;
                // Each infected bubble gets its own decoration instance.
                child.decoration = Instantiate(decoration) as GameObject;
                child.type = bubble.type;
                child.canMatchByTypeWithOtherBubbles = bubble.canMatchByTypeWithOtherBubbles;
                child.canBeInfected = true; // enable to be infected by another snail, necessary for matching check
            }

            child.Infect();
        }

        public override void Collect()
        {
            base.Collect();
        }

        /// <summary>
        /// isDropped is set during the spread, so a neighbour that calls back into this bubble
        /// returns at once. The bubble is not destroyed, only marked to heal.
        /// </summary>
        public override void DestroyByType(Vector2 startPosition)
        {
            if (isDropped)
            {
                return;
            }

            shouldHeal = true;
            isDropped = true;

            for (int i = 0; i < NEIGHBOURS_COUNT; i++)
            {
                Bubble neighbour = GetNeighbour(i);
                if (neighbour != null && neighbour.type == type && neighbour.canMatchByTypeWithOtherBubbles)
                {
                    neighbour.DestroyByType(startPosition);
                }
            }

            isDropped = false;
        }

        /// <summary>
        /// Undo is recorded only while the component is static and infected; the wrapped bubble
        /// always drops.
        /// </summary>
        public override void DropSelf()
        {
            if (isStatic && isInfected)
            {
                RegisterUndoStep();
            }

            IsStatic = false;
            bubble.DropSelf();
        }

        /// <summary>
        /// Copies this component's cell into the wrapped bubble before recording it, so the
        /// bubble's undo entry carries the cell it occupies.
        /// </summary>
        public override void RegisterUndoStep(bool forceAddStep)
        {
            if (isStatic || forceAddStep)
            {
                Singleton<UndoManager>.Instance.AddStep(new SnailInfectedBubbleUndoStep(this));

                bubble.line = line;
                bubble.column = column;

                Singleton<UndoManager>.Instance.AddStep(new BubbleUndoStep(bubble));
            }
        }

        /// <summary>
        /// Clears any pending heal first, so a re-infected bubble stays infected.
        /// </summary>
        private void Infect()
        {
            shouldHeal = false;

            if (isInfected)
            {
                return;
            }

            isInfected = true;
            decoration.SetActive(true);

            if (!isStatic)
            {
                line = bubble.line;
                column = bubble.column;
                bubble.IsStatic = false;
                IsStatic = true;
            }
        }

        private void Heal()
        {
            if (!isInfected)
            {
                return;
            }

            // Undo is recorded before healing, while the component still holds the cell.
            RegisterUndoStep();

            isInfected = false;

            if (isStatic)
            {
                bubble.line = line;
                bubble.column = column;

                IsStatic = false;
                bubble.IsStatic = true;
            }

            decoration.SetActive(false);
        }

        private void Start()
        {
            if (decoration != null)
            {
                transform.ChangeParentWithoutChangingLocalTransformations(decoration.transform);

                decoration.SetActive(isInfected);
            }
            else
            {
                Debug.LogError("Decoration was not set.");
            }
        }

        /// <summary>
        /// Healing waits for Update, after the match that triggered it has finished spreading.
        /// </summary>
        private void Update()
        {
            if (shouldHeal)
            {
                Heal();
            }
        }
    }
}
