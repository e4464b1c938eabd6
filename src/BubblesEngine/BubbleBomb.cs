/*
 * A bomb bubble with a countdown. While static and armed it is registered as a bomb, and while
 * also active or counting it gets after-shot notifications. Each shot end that finds an empty
 * in-grid neighbour slot counts down from 9. At zero, Update destroys the bomb with the hawk
 * animation and requests a drop test. GetInternalState and SetInternalState save and restore this
 * state for undo.
 */
using System.Collections;
using UnityEngine;

namespace BubblesEngine
{
	public class BubbleBomb : Bubble
	{
		public TextMesh	counterLabel;

		private static readonly int COUNTER_STARTING_VALUE = 9;

		private bool	disarmed;
		private bool	registeredForNotifications;
		private bool	registered;
		private bool	counterIsArmed;
		private bool	shouldFireDisaster;

		/// <summary>
		/// Shots remaining; shown only while counterIsArmed.
		/// </summary>
		private int		counter = COUNTER_STARTING_VALUE;
		private GameObject hawkAnimation; 
		public override bool IsActive
		{
			get { return base.IsActive; }

			set
			{
				base.IsActive = value;
				
				UpdateSubscriptions();
			}
		}

		public override bool IsStatic
		{
			get { return base.IsStatic; }
			
			set
			{
				// Reacts only to a change, like the base setter, so subscriptions are re-evaluated
				// once.
				if (isStatic != value)
				{
					base.IsStatic = value;

					UpdateSubscriptions();
				}
			}
		}

		public override void Disarm()
		{
			if (disarmed)
			{
				return;
			}
			
			RegisterUndoStep();
			
			disarmed = true;
			
			HideCounter();
			
			UpdateSubscriptions();
		}

		public override bool ReactWithNeighbours()
		{
			return false;
		}

		public override void DestroyByType(Vector2 startPosition)
		{
		}

		public override void UpdateAfterShootEnd()
		{
			// Recorded before the counter changes, so undo restores the earlier value.
			RegisterUndoStep();

			// A fully surrounded bomb hides and stops its counter but keeps the value. Otherwise
			// the first such shot only arms and shows the counter, and later shots count down. For
			// example, armed at 9, the ninth following shot reaches 0 and leaves the firing to
			// Update.
			if(!HasAllNeighbours())
			{
				if(counterIsArmed)
				{
					if((counter -= 1) <= 0)
					{
						shouldFireDisaster = true;
					}
					else
					{
						UpdateCounter();
					}
				}
				else
				{
					UpdateCounter();
				}
			}
			else
			{
				HideCounter();			
			}
		}

		public override void DestroyBubble()
		{
			base.DestroyBubble();
			
			UnsubscribeNotifications();
		}

		
		public override void RegisterUndoStep(bool forceAddStep)
		{
			if (isStatic || forceAddStep)
			{
				Singleton<UndoManager>.Instance.AddStep(new BombBubbleUndoStep(this));
			}
		}

		public void SetInternalState(bool armed, int counter, bool counterIsArmed, bool shouldFireDisaster)
		{
			this.counter = counter;
			
			disarmed = !armed;
			
			this.counterIsArmed = counterIsArmed;
			
			this.shouldFireDisaster = shouldFireDisaster;
			
			// HideCounter resets counterIsArmed, so a disarmed bomb never keeps a running counter.
			if (armed && counterIsArmed)
			{
				UpdateCounter();
			}
			else
			{
				HideCounter();
			}
			
			UpdateSubscriptions();
		}
	
		public void GetInternalState(out bool armed, out int counter, out bool counterIsArmed, out bool shouldFireDisaster)
		{
			armed = !disarmed;
			
			counter = this.counter;
			
			counterIsArmed = this.counterIsArmed;
			
			shouldFireDisaster = this.shouldFireDisaster;
		}

		private void UpdateSubscriptions()
		{
			// Notifications need static, armed, and either active or counting; bomb registration
			// needs only static and armed.
			if (isStatic && !disarmed)
			{
				if (isActive || counterIsArmed)
				{
					SubscribeNotifications();
				}
				else
				{
					UnsubscribeNotifications();
				}
			}
			else
			{
				UnsubscribeNotifications();
			}

			if (isStatic && !disarmed)
			{
				Register();
			}
			else
			{
				Unregister();
			}
		}

		private void SubscribeNotifications()
		{
			if (!registeredForNotifications)
			{
				registeredForNotifications = true;
				
				collisionManager.levelController.RegisterBubbleForNotificationAfterShotEnd(this);
			}
		}

		private void UnsubscribeNotifications()
		{
			if (registeredForNotifications)
			{
				registeredForNotifications = false;
				
				collisionManager.levelController.UnregisterBubbleForNotificationAfterShotEnd(this);
			}
		}

		private void Register()
		{
			if (!registered)
			{
				registered = true;
				
				collisionManager.levelController.RegisterBomb(this);
			}
		}
		
		private void Unregister()
		{
			if (registered)
			{
				registered = false;

				collisionManager.levelController.UnregisterBomb(this);
			}
		}

		private void UpdateCounter()
		{
			counterIsArmed = true;
			
			if (counterLabel != null)
			{
				counterLabel.text = counter.ToString();
			}
		}

		private void HideCounter()
		{
			counterIsArmed = false;

			if (counterLabel != null)
			{
				counterLabel.text = string.Empty;
			}
		}

		private void Start()
		{
			if (counterLabel == null)
			{
				Debug.LogError("BubbleBomb:: Counter label was not set.");
			}

			hawkAnimation = GameObject.Find ("Hawk_2");

			// Starts counting at once when any in-grid neighbour slot is empty.
			counterIsArmed = !HasAllNeighbours();
			
			if (counterIsArmed)
			{
				UpdateCounter();
			}
			else
			{
				HideCounter();
			}
		}

		private void Update()
		{
			// The flag is cleared first so this runs once. Disarm records its undo step while the
			// bomb is still static, before the animation clears IsStatic.
			if(shouldFireDisaster)
			{
				PlayerControler.freezeShootForBubblesLogic = true;

				shouldFireDisaster = false;
				
				FireDisaster();

				Disarm();
				
                DestroyBubbleWithAnimation();

				collisionManager.levelController.RequestTestAndDropBubbles();
			}
		}

		private void OnDestroy()
		{
			if (collisionManager != null 
				&& collisionManager.levelController != null
			    && transform != null)
			{
				IsStatic = false;
			}
		}

		void FireDisaster()
		{
			Debug.LogWarning ("FireDisaster");
		}

		void DestroyBubbleWithAnimation()
		{
			IsStatic = false;
			GamePlaySoundController.Instance.PlayBirdAttack();
			bubbleAnimation.SetActive(true);
			bubbleAnimation.animation.Play();

			StartCoroutine (DestroyAfterDelayCoroutine ());
		}

		/// <summary>
		/// Destroys the bubble 1.4 s after the animation starts, showing the hawk after 0.4 s.
		/// </summary>
		IEnumerator DestroyAfterDelayCoroutine()
		{
			yield return new WaitForSeconds (0.4f);
			
			hawkAnimation.SetActive (true);
            hawkAnimation.animation.Play();

            yield return new WaitForSeconds(1.0f);

            DestroyBubble();
		}
	}
}
