/*
 * The chestnut special bubble clears a two-ring area around its own slot, whatever it hit; the hit
 * bubble only matters if it is a mystery bubble. On reacting it hides its decoration and starts
 * its particles. It gathers its direct grid neighbours and their neighbours, leaving lock children
 * out. It then disarms, skips, drops or destroys them using the same rules as the other area
 * specials. Pops are reported to the level controller between Begin and End, a drop test is
 * requested when needed, and the chestnut destroys itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BubblesEngine
{
	public class BubbleChestNut : BubbleSpecial
	{	
		/// <summary>
		/// This is optional; only its renderer is switched off when the chestnut goes off.
		/// </summary>
		public GameObject decoration;

		public override bool ReactWithHit(Bubble hittedBubble)
		{
			
			if (hittedBubble is BubbleMystery)
			{
				hittedBubble.ReactWithHit(null);
			}
			
			// A hit and a neighbour reaction end the same way, because the area never depends on
			// hittedBubble.
			return ReactWithNeighbours();
		}
		
		public override bool ReactWithNeighbours()
		{

			if (decoration)
			{
				// The decoration is hidden, not destroyed.
				decoration.renderer.enabled = false;
			}
			
			if (gameObject.particleEmitter) {
				gameObject.particleEmitter.emit = true;
            }
			

			LevelControl levelControl = collisionManager.levelController;
			levelControl.NotifyBubblePopBegin();
			
			
			// prepare bubble list - hitted and neighbours
			List<Bubble> bubblesToDestroy = new List<Bubble>();
			for (int i = 0; i < Bubble.NEIGHBOURS_COUNT; i++)
			{
				int nLine, nColumn;
				// Offsets come from the chestnut's own line and column.
				Bubble.GetNeighbourGridPosition(line, column, i, out nLine, out nColumn);
				// get neighbour by grid
				Bubble neighbour = levelControl.GetBubble(nLine, nColumn);
				// add if valid
				if (neighbour != null)
				{
					// Lock children are left out while the list is built. The skip in the destroy
					// pass covers them as well.
					if(neighbour is BubbleLockChild)
					{
						// skip
					}
					else if(!bubblesToDestroy.Contains(neighbour))
					{
						bubblesToDestroy.Add(neighbour);
					}
				}
				
				// for all second line neighbours
				if (Bubble.IsSlotValid(nLine, nColumn))
				{
					for (int j = 0; j < Bubble.NEIGHBOURS_COUNT; j++)
					{
						int n2Line, n2Column;
						Bubble.GetNeighbourGridPosition(nLine, nColumn, j, out n2Line, out n2Column);
						
						Bubble neighbour2 = levelControl.GetBubble(n2Line, n2Column);
						// add if valid
						if (neighbour2 != null)
						{
							if(neighbour2 is BubbleLockChild)
							{
								// skip
							}
							else if(!bubblesToDestroy.Contains(neighbour2))
							{
								bubblesToDestroy.Add(neighbour2);
							}
						}					
					}
				}
			}
			
			int bubblesCounter = bubblesToDestroy.Count;
			// bubbles to disarm
			for (int i = 0; i < bubblesCounter; i++)
			{
				Bubble currentBubble = bubblesToDestroy[i];
				if(currentBubble != null)
				{
					if(IsIn(typesToDisarm, currentBubble.type))
					{
						currentBubble.Disarm();
					}
				}
			}
			
			// bubbles to destroy and to drop
			bool bubbleDroppedOrDestroyed = false;
			// The checks run in a fixed order. A type that is in the disarm or omit list, or is
			// locked, is left alone even if it is also drop-listed.
			for (int i = 0; i < bubblesCounter; i++)
			{
				Bubble currentBubble = bubblesToDestroy[i];
				if(currentBubble != null)
				{
					if(currentBubble is BubbleLockChild)
					{
						continue;
					}
					else
					{
						int currentBubbleType = currentBubble.type;
						// omit type ?
						if(IsIn(typesToDisarm, currentBubbleType) 
							|| IsIn(typesToOmit, currentBubbleType) 
							|| currentBubbleType == LevelGridLoader.BUBBLE_TYPE_LOCKED)
						{
							// omit destroying
						}
						// drop ?
						else if(IsIn(typesToDrop, currentBubbleType))
						{
							bubbleDroppedOrDestroyed = true;
							currentBubble.forceInstable = true;
						}
						// destroy
						else
						{
							bubbleDroppedOrDestroyed = true;
							currentBubble.DestroyWithSpecial();
							levelControl.NotifyBubblePop();
						}
					}
				}
			}
			
			// test and drop bubbles
			if(bubbleDroppedOrDestroyed)
			{
				levelControl.RequestTestAndDropBubbles();
			}
			
			// This pop counts the chestnut itself, after its neighbours.
			levelControl.NotifyBubblePop();
			DestroyWithSpecial();
			levelControl.NotifyBubblePopEnd();
			
			GamePlaySoundController.Instance.PlayLavaSound();

			return true;
		}
	}
}
