/*
 * This is the shared base for special bubbles. It holds three prefab lists, matched by type
 * through IsIn, that sort affected bubbles into skip, drop or disarm groups. When a special bubble
 * is fired as falling, its speed is randomised. After the base firing it waits 0.8 seconds, then
 * plays its animation and puff sound, enlarges and recolours its score text, and sends the score
 * to the progress bar.
 */
using UnityEngine;
using System.Collections;

namespace BubblesEngine
{

	public class BubbleSpecial : Bubble
	{
		/// <summary>
		/// Only the type field of each entry is compared; the rest of each prefab is ignored.
		/// </summary>
		public Bubble[] typesToOmit;
		public Bubble[] typesToDrop;
		public Bubble[] typesToDisarm;
		
		/// <summary>
		/// This scale is saved in Awake, so the coroutine doubles the original size rather than an
		/// already enlarged one.
		/// </summary>
		private Vector3 orgScoreTextScale;
		
		private static readonly Color SPECIAL_SCORE_TEXT_COLOR = new Color(0, 0.5f, 0, 1);
			
		public override void Fire(bool falling, Vector2 startPosition, Vector2 startDirection, float moveSpeed, float bubbleRadius, CollisionInfo[] collisionsFromAim)
		{
			if(falling )
			{
				// The speed passed in is replaced with a random value between the two constants.
				moveSpeed = Random.Range(BubbleConsts.BUBBLE_ON_LEVEL_END_SHOOT_SPEED_MIN_FOR_SPECIAL_BUBBLE, BubbleConsts.BUBBLE_ON_LEVEL_END_SHOOT_SPEED_MAX_FOR_SPECIAL_BUBBLE);
			}
			
			base.Fire(falling, startPosition, startDirection, moveSpeed, bubbleRadius, collisionsFromAim);
			
			if(falling)
			{
				DestroyAfterDelay();
			}
		}

		protected override void Awake ()
		{
			base.Awake ();
			
			if(scoreText)
			{
				orgScoreTextScale = scoreText.transform.localScale;
			}
		}
		
		/// <summary>
		/// A null array gives false, and null entries are skipped.
		/// </summary>
		protected bool IsIn(Bubble[] array, int searchedBubbleType)
		{
			if (array != null)
			{
				for (int idx = 0, size = array.Length; idx < size; idx++)
				{
					Bubble bubble = array[idx];
					if (bubble != null)
					{
						if (bubble.type == searchedBubbleType)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		protected void DestroyAfterDelay()
		{
			StartCoroutine(AutoDestroyCoroutine());
		}
		
		protected IEnumerator AutoDestroyCoroutine()
		{
			yield return new WaitForSeconds(0.8f);
			
			FireAnimation();

			GamePlaySoundController.Instance.PlayPuffSound();
			
			if(scoreText)
			{
				scoreText.transform.localScale = orgScoreTextScale * 2f;
				scoreText.color = SPECIAL_SCORE_TEXT_COLOR;
			}

			// The score moves to the progress bar only after the 0.8 second delay and the effects.
			moveScoreToProgressBar(manualCollectReward);
		}

		
		
		/// <summary>
		/// The default only starts an existing particle emitter; BubbleOnion overrides it with its
		/// own material.
		/// </summary>
		protected virtual void FireAnimation()
		{
			if(gameObject.particleEmitter)
			{
				gameObject.particleEmitter.emit = true;
			}
		}
	}
}
