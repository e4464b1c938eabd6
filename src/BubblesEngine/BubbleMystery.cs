/*
 * A mystery bubble opens only when hit, because it ignores neighbour reactions and destruction by
 * type. On a hit it destroys the bubble that hit it, hides its question mark, records undo and
 * starts its destroy animation. It then grants one reward, chosen at random by weight. Each reward
 * entry pairs a prefab with a weight array and a type. The type decides whether a bubble is
 * spawned into this bubble's cell or extra shots are added to the player's pool.
 */
using UnityEngine;
using System;

namespace BubblesEngine
{
    /// <summary>
    /// One reward entry. probability holds weights indexed by mode; index 1 is read, so each array
    /// needs at least two entries.
    /// </summary>
    [System.Serializable]
    public class PrefabProbabilityPair
    {
        public GameObject prefab;
        public float[] probability;
        public MysteryType type;
    }
    
    public class BubbleMystery : Bubble
    {
        public PrefabProbabilityPair[] rewards;
        public GameObject questionMark;

        override public void Collect()
        {
            base.Collect();
        }
        
        override public void DestroyByType(UnityEngine.Vector2 startPosition)
        {
        }

        override public bool ReactWithNeighbours()
        {
            return false;
        }
        
        override public bool ReactWithHit(Bubble hittedBubble)
        {
            if (hittedBubble != null)
            {
                hittedBubble.DestroyBubble();
            }

            questionMark.SetActive(false);
            
            bool isMysteryActive = false;
            // The flag is false, so index 1 is used; index 0 would serve an active mystery.
            int rewardPropabilityIndex = (isMysteryActive ? 0 : 1);
            float count = 0.0f;
           
            int rewardCount = rewards.Length;
            // Sums the weights so the draw covers every reward; weights 2, 1 and 1 give a sum of
            // 4.
            for (int i = 0; i < rewardCount; i++)
            {
                count += rewards[i].probability[rewardPropabilityIndex];
            }
            
            RegisterUndoStep();
            // The mystery bubble leaves the grid here, which frees its cell for a spawned reward
            // bubble.
            IsStatic = false;
            FireDestroyAnimation(0.0f);
            
            // Weighted pick: with weights 2, 1, 1 and a draw of 2.5, the running sums are 2, 3 and
            // 4. The second entry is the first whose sum is at least the draw, and a draw on a
            // boundary goes to the earlier entry.
            float propability = UnityEngine.Random.Range(0, count);
            float step = 0.0f;
            
            for (int i = 0; i < rewardCount; i++)
            {
                PrefabProbabilityPair record = rewards[i];
                step += record.probability[rewardPropabilityIndex];
                
                if (propability <= step)
                {
                    GameObject prefab = record.prefab;
                    switch(record.type)
                    {
                        case MysteryType.MysterySpawnBubble:
                        {
                            GameObject bubbleObject = Instantiate(prefab) as GameObject;
                            
                            if (bubbleObject != null)
                            {
                                Bubble bubble = bubbleObject.GetComponent<Bubble>();
                                
                                if (bubble != null)
                                {
                                    // The new bubble takes this bubble's cell and is made static,
                                    // then snapped to the grid position.
                                    bubble.prefab = prefab.GetComponent<Bubble>();
                                    bubble.transform.parent = transform.parent;
                                    bubble.collisionManager = collisionManager;
                                    bubble.line = line;
                                    bubble.column = column;
                                    bubble.IsStatic = true;
                                    bubble.SetPositionToGrid();
                                }
                                else
                                {
                                    Debug.LogError("Invalid prefab - missing bubble component. Prefab=" + ( prefab != null ? "'" + prefab.name + "'" : "(null)" ));
                                }
                            }
                            else
                            {
                                Debug.LogError("Can't instantiate game object from prefab=" + ( prefab != null ? "'" + prefab.name + "'" : "(null)" ) + ".");
                            }
                            break;
                        }
                        case MysteryType.MysteryBonusShootRandomBubbles:
                        {
                            // Tells the player controller about four extra shots, then adds four
                            // random normal bubbles to the pool.
                            int shotCount = 4;
                            var playerController = PlayerControler.Instance;
                            playerController.NotifyAdditionalBubbles(shotCount);
                            while (shotCount-- > 0)
                            {
                                playerController.AddRandomNormalBubbleToPool();
                            }
                            break;
                        }
                        case MysteryType.MysteryBonusShoot:
                        {
                            var playerController = PlayerControler.Instance;
                            playerController.NotifyAdditionalBubbles(1);
                            // One extra shot, using the configured prefab as the bubble added.
                            PlayerControler.Instance.addBubbleToPool(prefab);
                            break;
                        }
                        default:
                        {
                            Debug.LogError("Invalid mystery type.");
                            break;
                        }
                    }
                    // Leaves the loop after the first matching entry, so only one reward is given.
                    break;
                }
            }
            
            return true;
        }
        
        protected override void Awake()
        {
            base.Awake();
            // Missing rewards are only logged; with none, the loops do not run and a hit grants
            // nothing.
            if (rewards == null || rewards.Length <= 0)
            {
                Debug.LogError("Rewards was not set.");
            }
        }
    }
}
