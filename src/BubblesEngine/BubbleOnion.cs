/*
 * The onion special bubble explodes only its direct neighbours. A hit, a neighbour reaction and
 * being dropped all end in the same explosion. It disarms the neighbours first, then skips, drops
 * or destroys them, giving each destroyed neighbour the onion explosion animation. It also raises
 * the level controller's onion count while it exists and lowers it once when destroyed; the
 * registered flag pairs the two calls.
 */
using UnityEngine;

namespace BubblesEngine
{
	public class BubbleOnion : BubbleSpecial
	{	
		/// <summary>
		/// This is true between IncreaseOnionValue and the matching DecreaseOnionValue, so neither
		/// call can happen twice.
		/// </summary>
		private bool registered = false;
		
		private void Start()
		{
			Register();
		}
		
		private void OnDestroy()
		{
			Unregister();
		}
		
		
		/// <summary>
		/// A dropped onion does not fall; it explodes where it is.
		/// </summary>
		public override void DropSelf ()
		{
			ReactWithNeighbours();
		}

		public override bool ReactWithHit(Bubble hittedBubble)
		{
			if (hittedBubble is BubbleMystery)
			{
				hittedBubble.ReactWithHit(null);
			}
				
			return ReactWithNeighbours();
		}
		
		public override bool ReactWithNeighbours()
		{

			LevelControl levelControl = collisionManager.levelController;
			levelControl.NotifyBubblePopBegin();

			// disarm direct neighbours
			for (int i = 0; i < Bubble.NEIGHBOURS_COUNT; i++)
			{
				// Neighbours come from the bubble's own neighbour lookup, not from grid
				// coordinates.
				Bubble neighbour = GetNeighbour(i);
				if (neighbour != null)
				{
					int currentBubbleType = neighbour.type;					
					// disarm type ?
					if (IsIn(typesToDisarm, currentBubbleType))
					{
						neighbour.Disarm();
					}
				}
			}
			
			bool bubbleDroppedOrDestroyed = false;
			
			// destroy direct neighbours
			for (int i = 0; i < Bubble.NEIGHBOURS_COUNT; i++)
			{
				// Neighbours are fetched again after the disarm pass, so every one is disarmed
				// before any is destroyed.
				Bubble currentBubble = GetNeighbour(i);
				if(currentBubble != null)
				{
					if(currentBubble is BubbleLockChild)
					{
						continue;
					}
					
					int currentBubbleType = currentBubble.type;
					
					// omit type ?
					if(IsIn(typesToOmit, currentBubbleType) 
						|| IsIn(typesToDisarm, currentBubbleType) 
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
						// The explosion sheet is set on the neighbour before it is destroyed.
						FireAnimation(currentBubble);
						currentBubble.DestroyWithSpecial();
						levelControl.NotifyBubblePop();
					}
				}
			}
			
			// test and drop bubbles
			if(bubbleDroppedOrDestroyed)
			{
				levelControl.RequestTestAndDropBubbles();
			}
			
	
			// The onion animates and destroys itself before its own pop is reported, the reverse
			// of the neighbour order.
			FireAnimation(this);
				
			DestroyWithSpecial();
			
			levelControl.NotifyBubblePop();
			
			levelControl.NotifyBubblePopEnd();
			
			GamePlaySoundController.Instance.PlayPuffSound();
				
			return true;
		}
		
		protected override void FireAnimation()
		{
			FireAnimation(this);
		}
		
		/// <summary>
		/// This swaps in the shared onion material with 6x4 UV tiling and starts emission. A bubble
		/// without a ParticleRenderer gets no animation at all.
		/// </summary>
		private void FireAnimation(Bubble bubble)
		{
			ParticleRenderer particleRenderer = bubble.GetComponent<ParticleRenderer>();
			if(particleRenderer != null)
			{
				particleRenderer.material = SharedPrefabs.Instance.OnionExplosionMaterial;
				particleRenderer.uvAnimationXTile = 6;
				particleRenderer.uvAnimationYTile = 4;
				
				// This starts the emitter of the bubble passed in, the onion or a neighbour.
				bubble.particleEmitter.emit = true;
			}
		}
		
		private void Register()
		{
			if (!registered)
			{
				registered = true;
				collisionManager.levelController.IncreaseOnionValue();
			}
		}
		
		private void Unregister()
		{
			if (registered)
			{
				registered = false;
				// The controller may already be gone when the object is destroyed. In that case
				// the count is not touched, but the flag is still cleared.
				if (collisionManager != null && collisionManager.levelController != null)
				{
					collisionManager.levelController.DecreaseOnionValue();
				}
			}
		}
	}
}
