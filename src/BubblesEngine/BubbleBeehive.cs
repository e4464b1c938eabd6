/*
 * A beehive bubble that same-type chains never pop. While static and not disarmed, it is
 * registered as a disaster with the level controller. Once the shared DisasterHitLimit is used up,
 * a late hit sends its bees out and freezes shooting. Disarm switches it to its disarmed graphics
 * and unregisters it for good.
 */
using UnityEngine;

namespace BubblesEngine
{
	public class BubbleBeehive : Bubble
	{
		public GameObject armedGraphics;
		public GameObject disarmedGraphcs;
		public GameObject[] beezContainer;
		public GameObject [] bubbleBeezContainers;

		private bool	disarmed;
		private bool	registered;

		public override bool IsStatic {
			
			get { return base.IsStatic; }
			
			set
			{
				// The base runs first so isStatic is current when UpdateSubscriptions decides.
				base.IsStatic = value;
				
				UpdateSubscriptions();
			}
		}

		public override void Disarm()
		{
			if (disarmed)
			{
				return;
			}
			
			// The step is added directly, so it is recorded even when the hive is not static.
			Singleton<UndoManager>.Instance.AddStep(new BubbleUndoStep(this));
			
			disarmed = true;

			if (armedGraphics)
			{
				armedGraphics.SetActive(false);
			}
			
			if (disarmedGraphcs)
			{
				disarmedGraphcs.SetActive(true);
			}

			for (int i = 0; i < bubbleBeezContainers.Length ; i ++ )
			{
				bubbleBeezContainers[i].SetActive(false);
			}

            GamePlaySoundController.Instance.PlayTurningIntoStoneSound();
			
			Unregister();
		}

		public override bool ReactWithHitLate(Bubble hittedBubble)
		{
			if (disarmed)
			{
				return false;
			}

			// While armed, each hit uses up one unit of the shared allowance; the bees attack only
			// once it is zero. Always returns false.
			if(GamePlayUserData.DisasterHitLimit > 0)
			{
				GamePlayUserData.DisasterHitLimit --;
			}
			else
			{
				FireDisaster();
			}

			return false;
		}

		public override void moveScoreToProgressBar (int currentScore)
		{
			if( beezContainer != null )
			{
				for( int i = 0 ; i < beezContainer.Length ; i++ )
				{
					beezContainer[i].SetActive (false);
				}
			}

			base.moveScoreToProgressBar (currentScore);
		}

		public override bool ReactWithNeighbours()
		{
			return false;
		}

		/// <summary>
		/// Empty, so a beehive is never popped by a same-type chain.
		/// </summary>
		public override void DestroyByType(Vector2 startPosition)
		{
		}
		
		public override void DestroyBubble()
		{
			// The base clears IsStatic, which already unregisters; this second call then does
			// nothing.
			base.DestroyBubble();
			
			Unregister();
		}

		private void FireDisaster()
		{
			Debug.LogWarning ("FireDisaster");

			GamePlaySoundController.Instance.PlayBeezAttack();

			for( int i = 0 ; i < beezContainer.Length ; i++ )
			{
				// Each bee gets its index as animation id before it starts moving.
				beezContainer[i].GetComponent<BeezMovement>().animationId = i;
				beezContainer[i].GetComponent<BeezMovement>().startMoveBeez ();
			}

			PlayerControler.freezeShootForBubblesLogic = true;
		}

		private void UpdateSubscriptions()
		{
			if (isStatic && !disarmed)
			{
				Register();
			}
			else
			{
				Unregister();
			}
		}

		private void Register()
		{
			// The registered flag keeps register and unregister calls to the level controller
			// paired.
			if (!registered)
			{
				registered = true;
				
				collisionManager.levelController.RegisterDisaster(this);
			}
		}
		
		private void Unregister()
		{
			if (registered)
			{
				registered = false;
				
				collisionManager.levelController.UnregisterDisaster(this);
			}
		}

		private void Start()
		{
			if (armedGraphics)
			{
				armedGraphics.SetActive(!disarmed);
			}
			
			if (disarmedGraphcs)
			{
				disarmedGraphcs.SetActive(disarmed);
			}
			
			for (int i = 0; i < bubbleBeezContainers.Length ; i ++ )
			{
				bubbleBeezContainers[i].SetActive(!disarmed);
			}
		}

		private void OnDestroy()
		{
			if (collisionManager != null 
			    && collisionManager.levelController != null
			    && transform != null)
			{
				Unregister();
				IsStatic = false;
			}
		}
	}
}
