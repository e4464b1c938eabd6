/*
 * The spider is a three-part bubble that reacts to hits, neighbour reactions and neighbour
 * destruction by setting a flag, but only until it has dropped. The next Update clears the flag,
 * records an undo step, and starts the player's nest coroutine if any steals remain. DropSelf,
 * also reached through DestroyWithSpecial, runs once. It removes the nest, detaches the two lower
 * parts and plays the drop animation on all three. The remaining steals can be saved and restored
 * through Get/SetInternalState.
 */
using UnityEngine;

namespace BubblesEngine
{
	public class BubbleSpider : TrippleBubble
	{
		public GameObject decoration;
		
		public GameObject[] decorationsForTopBubble;
		public GameObject[] decorationsForLowerLeftBubble;
		public GameObject[] decorationsForLowerRightBubble;
		public GameObject[] decorationsToRemove;
		
		public GameObject[] explosions;
		
		private bool shouldReact;
		private bool spiderNestDestroyed;
		
		/// <summary>
		/// This starts at 2 and drops by one for each Update that handles a reaction.
		/// </summary>
		private int bubblesToSteal = 2;

		public override void Collect()
		{
			base.Collect();
		}
		
		/// <summary>
		/// This is empty, so destruction by type never removes the spider.
		/// </summary>
		public override void DestroyByType (Vector2 startPosition)
		{
		}
		
		public override void StartDestroyByType ()
		{
		}
		
		public override bool ReactWithHit (Bubble hittedBubble)
		{
			// The reaction is deferred to Update. Returning false reports that nothing reacted
			// now.
			if (!isDropped )
			{
				shouldReact = true;
			}
			
			
			// do not react
			return false;
		}
		
		public override bool ReactWithNeighbours ()
		{
			if(!isDropped )
			{
				shouldReact = true;
			}
			// do not react
			return false;
		}
		
		public override void OnNeighbourDestroy (Bubble destroyedBubbleNeighbour, int neighbourIndex)
		{
			if(!isDropped)
			{
				shouldReact = true;
			}
		}

		public override void DropSelf ()
		{
			// return if already dropped
			if(isDropped)
			{
				return;
			}
			
			// The undo step is recorded before isDropped and IsStatic change.
			RegisterUndoStep();
			
			isDropped = true;
			IsStatic = false;
			// This clears any pending reaction, so Update does not steal after the drop.
			shouldReact = false;
			
			DestroySpiderNest();
			
			AreSlavesAttached = false;

			// drop
			slaveBubbleGOLowerRight.transform.parent = transform.parent;
			slaveBubbleGOLowerLeft.transform.parent = transform.parent;
			
			FireDropAnimation();
			slaveBubbleLowerLeft.FireDropAnimation();
			slaveBubbleLowerRight.FireDropAnimation();

		}	
		
		public override void DestroyWithSpecial()
		{
			// just drop - it is special - and should not explode
			DropSelf();
		}
		
		public void GetInternalState(out int bubblesToSteal)
		{		
			bubblesToSteal = this.bubblesToSteal;
		}
		
		public void SetInternalState(int bubblesToSteal)
		{
			this.bubblesToSteal = bubblesToSteal;
		}
		
		public override void RegisterUndoStep(bool forceAddStep)
		{
			// Only a static spider records a step, unless forceAddStep is true.
			if( isStatic || forceAddStep)
			{
				Singleton<UndoManager>.Instance.AddStep(new SpiderBubbleUndoStep(this));
			}
		}
		
		private void DestroySpiderNest()
		{
			// This guard makes the nest teardown run once, even if DropSelf's own guard is passed
			// again.
			if(spiderNestDestroyed)
			{
				return;
			}
			spiderNestDestroyed = true;
			
			if (decoration)
			{
				decoration.SetActive(false);
			}

			// change decorations parent
			if (decorationsForTopBubble != null)
			{
				for(int idx = 0; idx < decorationsForTopBubble.Length; idx++)
				{
					// Each decoration is moved onto the part it should stay with once the parts
					// separate.
					decorationsForTopBubble[idx].transform.parent = transform;
				}
			}
			if (decorationsForLowerLeftBubble != null)
			{
				for(int idx = 0; idx < decorationsForLowerLeftBubble.Length; idx++)
				{
					decorationsForLowerLeftBubble[idx].transform.parent = slaveBubbleLowerLeft.transform;
				}
			}
			if (decorationsForLowerRightBubble != null)
			{
				for(int idx = 0; idx < decorationsForLowerRightBubble.Length; idx++)
				{
					decorationsForLowerRightBubble[idx].transform.parent = slaveBubbleLowerRight.transform;
				}
			}
			
			// destroy nest decorations
			if (decorationsToRemove != null)
			{
				for(int idx = 0; idx < decorationsToRemove.Length; idx++)
				{
					Destroy(decorationsToRemove[idx].gameObject);
				}
			}
			
			// detach explosions
			if (explosions != null)
			{
				for(int idx = 0; idx < explosions.Length; idx++)
				{
					GameObject go = explosions[idx];
					// Explosions are moved to the scene root, so they no longer follow any part.
					go.transform.parent = null;
				}
			}
			
		}
		
		private void Update()
		{
			if(shouldReact)
			{
				// The flag is cleared first, so several triggers in one frame cause one reaction.
				// For example, a hit plus a neighbour pop in the same frame uses one steal.
				shouldReact = false;
				
				RegisterUndoStep();
				
				// With no steals left, each reaction still records an undo step but starts no
				// coroutine.
				if(bubblesToSteal > 0)
				{
					bubblesToSteal--;
					PlayerControler.Instance.RunNestCorutine(this);
				}
			}
		}
	}
}
