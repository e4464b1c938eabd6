/*
 * The acorn special bubble clears a two-ring area around the bubble it hits. On a hit it hides
 * itself and gathers the hit bubble, that bubble's direct grid neighbours and their neighbours
 * into one list with no duplicates. It makes two passes over that list. The first pass disarms the
 * bubbles whose types are listed for disarming. The second pass skips some bubbles, marks
 * drop-listed types unstable and destroys the rest. All pops happen between NotifyBubblePopBegin
 * and NotifyBubblePopEnd. If anything dropped or was destroyed, a drop test is requested. The
 * acorn then destroys itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BubblesEngine
{
	public class BubbleAcorn : BubbleSpecial
	{
		public override bool ReactWithHit(Bubble hittedBubble)
		{
			// The acorn is only hidden here; the object itself goes through DestroyWithSpecial
			// near the end.
			gameObject.SetActive(false);

			LevelControl levelControl = collisionManager.levelController;
			levelControl.NotifyBubblePopBegin();
			
			// prepare bubble list - hitted and neighbours
			if (hittedBubble != null)
			{
				// The mystery bubble reacts first but stays in the list, so the passes below still
				// classify it by type.
				if (hittedBubble is BubbleMystery)
				{
					hittedBubble.ReactWithHit(null);
				}
				
				List<Bubble> bubblesToDestroy = new List<Bubble>();
				bubblesToDestroy.Add(hittedBubble);
				
				// The area is centred on the hit bubble's slot, not on the acorn's.
				int line = hittedBubble.line;
				int column = hittedBubble.column;
				// for all direct neighbours
				for (int i = 0; i < Bubble.NEIGHBOURS_COUNT; i++)
				{
					int nLine, nColumn;
					// First-ring coordinates go straight to GetBubble with no slot validity check;
					// only the second ring is checked with IsNeighbourSlotValid.
					Bubble.GetNeighbourGridPosition(line, column, i, out nLine, out nColumn);
					// get neighbour by grid
					Bubble neighbour = levelControl.GetBubble(nLine, nColumn);
					// add if valid
					if (neighbour != null && !bubblesToDestroy.Contains(neighbour))
					{
						bubblesToDestroy.Add(neighbour);
					}
					
					// for all second line neighbours
					for (int j = 0; j < Bubble.NEIGHBOURS_COUNT; j++)
					{
						// The Contains checks keep each bubble once, even where the rings overlap
						// or loop back to the hit bubble.
						if (Bubble.IsNeighbourSlotValid(nLine, nColumn, j))
						{
							int n2Line, n2Column;
							Bubble.GetNeighbourGridPosition(nLine, nColumn, j, out n2Line, out n2Column);
							
							Bubble neighbour2 = levelControl.GetBubble(n2Line, n2Column);
							// add if valid
							if (neighbour2 != null && !bubblesToDestroy.Contains(neighbour2))
							{
								bubblesToDestroy.Add(neighbour2);
							}
						}
					}
				}
				
				// bubbles to disarm
				int bubblesCounter = bubblesToDestroy.Count;
				// Every listed bubble is disarmed before anything is destroyed. The count is read
				// once, after the list is complete.
				for (int i = 0; i < bubblesCounter; i++)
				{
					Bubble currentBubble = bubblesToDestroy[i];
					if (currentBubble != null)
					{
						if (IsIn(typesToDisarm, currentBubble.type))
						{
							currentBubble.Disarm();
						}
					}
				}
				
				bool bubbleDroppedOrDestroyed = false;
				for (int i = 0; i < bubblesCounter; i++)
				{
					Bubble currentBubble = bubblesToDestroy[i];
					if (currentBubble != null)
					{
						// Lock children are never destroyed or dropped by this pass, whatever
						// their type.
						if (currentBubble is BubbleLockChild)
						{
							continue;
						}
						else
						{
							int currentBubbleType = currentBubble.type;
							// omit type ?
							if (IsIn(typesToDisarm, currentBubbleType)
								|| IsIn(typesToOmit, currentBubbleType)
								|| currentBubbleType == LevelGridLoader.BUBBLE_TYPE_LOCKED)
							{
								// omit destroying
							}
							// drop ?
							else if (IsIn(typesToDrop, currentBubbleType))
							{
								// A drop-listed bubble is not destroyed here. It is only flagged
								// so that the drop test requested below lets it fall.
								bubbleDroppedOrDestroyed = true;
								currentBubble.forceInstable = true;
							}
							// destroy
							else
							{
								bubbleDroppedOrDestroyed = true;
								
								// Destroyed bubbles that carry a ParticleEmitter get the chestnut
								// sheet with 5x3 UV tiling before their particles play. The
								// material is loaded again for each bubble.
								if (currentBubble.GetComponent<ParticleEmitter>() != null)
								{
									currentBubble.GetComponent<ParticleRenderer>().material = Resources.Load("Graphics/Low/GamePlay/Animation/ChestnutMaterial", typeof(Material)) as Material;
									currentBubble.GetComponent<ParticleRenderer>().uvAnimationXTile = 5;
									currentBubble.GetComponent<ParticleRenderer>().uvAnimationYTile = 3;
								}
								
								currentBubble.DestroyWithSpecial();
								levelControl.NotifyBubblePop();
							}
						}
					}
				}
				
				// test and drop bubbles
				if (bubbleDroppedOrDestroyed)
				{
					collisionManager.levelController.RequestTestAndDropBubbles();
				}
			}
			
			// This pop counts the acorn itself and happens even when hittedBubble is null.
			levelControl.NotifyBubblePop();
			
			DestroyWithSpecial();
			
			levelControl.NotifyBubblePopEnd();
			
			GamePlaySoundController.Instance.PlayAcidSound();
			
			return true;
		}
		
		public override bool ReactWithNeighbours()
		{
			// With no nearest neighbour this passes null, so only the acorn pops.
			return ReactWithHit(GetNearestNeighbour());
		}
	}
}
