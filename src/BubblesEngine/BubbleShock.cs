/*
 * The shock special bubble clears a two-ring area around the bubble it hits, found through
 * neighbour links rather than grid lookups. It hides itself, gathers the hit bubble, its
 * neighbours and their neighbours, and disarms the types listed for disarming. Then it skips,
 * drops or destroys each bubble. Fully infected children are disarmed instead of destroyed. Unlike
 * the other area specials, disarming alone is enough to request the drop test, and lock children
 * are not singled out. All pops fall between Begin and End, and the shock bubble destroys itself
 * afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BubblesEngine
{
	public class BubbleShock : BubbleSpecial
	{
		public override bool ReactWithHit(Bubble hittedBubble)
		{
			gameObject.SetActive(false);
			
			LevelControl levelControl = collisionManager.levelController;
			levelControl.NotifyBubblePopBegin();
			
			// prepare bubble list - hitted and neighbours
			if (hittedBubble != null)
			{
				List<Bubble> bubblesToDestroy = new List<Bubble>();
				bubblesToDestroy.Add(hittedBubble);
				
				// for all direct neighbours
				for (int i = 0; i < Bubble.NEIGHBOURS_COUNT; i++)
				{
					// Empty slots are skipped, so the second ring only grows from neighbours that
					// exist.
					Bubble neighbour = hittedBubble.GetNeighbour(i);
					// null ?
					if (neighbour == null)
					{
						continue;
					}

					// add if valid
					if (!bubblesToDestroy.Contains(neighbour))
					{
						bubblesToDestroy.Add(neighbour);
					}
						
						// for all two line neighbours
						for (int j = 0; j < Bubble.NEIGHBOURS_COUNT; j++)
						{
							
							Bubble neighbour2 = neighbour.GetNeighbour(j);
							// add if valid
							if (neighbour2 != null && !bubblesToDestroy.Contains(neighbour2))
							{
								bubblesToDestroy.Add(neighbour2);
							}						
						}
				}
				
				// bubbles to disarm
				int bubblesCounter = bubblesToDestroy.Count;
				bool bubbleDroppedOrDestroyed = false;
				for (int i = 0; i < bubblesCounter; i++)
				{
					Bubble currentBubble = bubblesToDestroy[i];
					if (currentBubble != null)
					{
						if (IsIn(typesToDisarm, currentBubble.type))
						{
							// Here a disarm by itself triggers the drop test below.
							bubbleDroppedOrDestroyed = true;
							currentBubble.Disarm();
						}
					}
				}
				
				for (int i = 0; i < bubblesCounter; i++)
				{
					Bubble currentBubble = bubblesToDestroy[i];
					if (currentBubble != null)
					{
						int currentBubbleType = currentBubble.type;
						// omit type ?
						if (IsIn(typesToDisarm, currentBubbleType) || IsIn(typesToOmit, currentBubbleType) || currentBubbleType == LevelGridLoader.BUBBLE_TYPE_LOCKED)
						{
							// omit destroying
						}
						// drop ?
						else if (IsIn(typesToDrop, currentBubbleType))
						{
							bubbleDroppedOrDestroyed = true;
							currentBubble.forceInstable = true;
						}
						// destroy or disarm
						else
						{
							bubbleDroppedOrDestroyed = true;
							
							// This is null for anything that is not an infected child, and that
							// sends it down the normal destroy path.
							BubbleInfectedChild infectedChild = currentBubble as BubbleInfectedChild;
							
							// For example, an infected child that is not fully infected is
							// destroyed like any other bubble. A fully infected one is only
							// disarmed, although the drop-test flag is already set.
							if (infectedChild == null || !infectedChild.IsFullInfected)
							{	
								ParticleRenderer particleRenderer = currentBubble.GetComponent<ParticleRenderer>();
								if (particleRenderer != null)
								{
									// The destroy effect uses this material with 5x3 UV tiling,
									// loaded again for each bubble.
									particleRenderer.material = Resources.Load("Graphics/Low/GamePlay/Animation/FrashMaterial", typeof(Material)) as Material;
									particleRenderer.uvAnimationXTile = 5;
									particleRenderer.uvAnimationYTile = 3;
								}
								
								currentBubble.DestroyWithSpecial();
								levelControl.NotifyBubblePop();
							}
							else
							{
								infectedChild.Disarm();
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
			
			// This pop counts the shock bubble itself and happens even when nothing was hit.
			levelControl.NotifyBubblePop();
			
			DestroyWithSpecial();
			
			levelControl.NotifyBubblePopEnd();
			
			GamePlaySoundController.Instance.PlayEnergySound();
			
			return true;
		}
		
		public override bool ReactWithNeighbours()
		{
			return ReactWithHit(GetNearestNeighbour());
		}
	}
}
