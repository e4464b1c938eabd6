/*
 * The color bubble recolours the neighbours of the bubble it hits. It looks up the prefab in
 * bubblesToExchangeSpawn whose type matches the hit bubble. It then swaps each suitable direct
 * neighbour of the hit bubble for a clone of that prefab, at the same slot, and records an undo
 * step for each swap. Hitting a mystery bubble makes the mystery react instead and recolours
 * nothing. The color bubble destroys itself in every case and returns true.
 */
using UnityEngine;

namespace BubblesEngine
{
	public class BubbleColor : Bubble
	{
		/// <summary>
		/// These prefabs are both the colours it can produce and the only types it is allowed to
		/// replace.
		/// </summary>
		public Bubble[] bubblesToExchangeSpawn;
		
		public override bool ReactWithHit(Bubble hittedBubble)
		{
			if (hittedBubble is BubbleMystery)
			{
				hittedBubble.ReactWithHit(null);
				DestroyWithSpecial();
				return true;
			}
		
			// This is null when nothing was hit or the hit type has no prefab. In that case no
			// recolouring happens.
			Bubble prefabForType = hittedBubble != null ? GetPrefabForType(hittedBubble.type) : null;
			
			if (prefabForType != null)
			{
				// special providers
				UndoManager undoManager = Singleton<UndoManager>.Instance;
				
				GamePlaySoundController.Instance.ColorBubbleSound();
				
				// change color of direct neighbours
				for(int i = 0; i < NEIGHBOURS_COUNT; i++)
				{
					Bubble neighbour = hittedBubble.GetNeighbour(i);
					if(neighbour != null)
					{
						// For example, if the hit bubble is type 3, a type-3 neighbour is left as
						// it is. A type-5 neighbour is replaced only if a type-5 entry exists, and
						// only if it is not a lock or lock child.
						if(neighbour.type != prefabForType.type && CanBeExchanged(neighbour.type)
							&& !(neighbour is BubbleLockChild) && !(neighbour is BubbleLock))
						{
							// clone
							GameObject clonedBubbleGO = Instantiate(prefabForType.gameObject) as GameObject;
							Bubble newNeighbour = clonedBubbleGO.GetComponent<Bubble>();
							
							// The clone takes the old bubble's prefab link, collision manager,
							// slot and parent, so it fits into the grid in its place.
							newNeighbour.prefab	= prefabForType;
							newNeighbour.collisionManager = neighbour.collisionManager;
							
							// set grid
							newNeighbour.line = neighbour.line;
							newNeighbour.column = neighbour.column;

							newNeighbour.transform.parent = neighbour.transform.parent;
							
							
							// set on grid position
							newNeighbour.SetPositionToGrid();
							
							// The old bubble is removed only after the clone is placed at its
							// position.
							neighbour.DestroyBubble();
							
							newNeighbour.IsStatic = true;
							
							// add undo step
							undoManager.AddStep(
								new SimpleUndoStep(
									delegate{
									
										// A destroyed Unity object compares equal to null, so a
										// clone that is already gone is skipped.
										if(newNeighbour != null)
										{
											Destroy(newNeighbour.gameObject);
										}
									}
								)
							);
						}
					}
				}
			}
			
			DestroyWithSpecial();
			return true;
		}
		
		public override bool ReactWithNeighbours()
		{
			return ReactWithHit(GetNearestNeighbour());
		}
		
		/// <summary>
		/// Returns the first non-null entry whose type matches, or null if none does.
		/// </summary>
		protected Bubble GetPrefabForType(int searchedBubbleType)
		{
			if (bubblesToExchangeSpawn != null)
			{
				for (int idx = 0, size = bubblesToExchangeSpawn.Length; idx < size; idx++)
				{
					Bubble bubble = bubblesToExchangeSpawn[idx];
					if (bubble != null)
					{
						if (bubble.type == searchedBubbleType)
						{
							return bubble;
						}
					}
				}
			}
			return null;
		}
		
		
		/// <summary>
		/// This is the same scan as GetPrefabForType, but it only reports whether the type is
		/// listed.
		/// </summary>
		protected bool CanBeExchanged(int type)
		{
			if (bubblesToExchangeSpawn != null)
			{
				for (int idx = 0, size = bubblesToExchangeSpawn.Length; idx < size; idx++)
				{
					Bubble bubble = bubblesToExchangeSpawn[idx];
					if (bubble != null)
					{
						if (bubble.type == type)
						{
							return true;
						}
					}
				}
			}
			return false;
		}
	}
}
