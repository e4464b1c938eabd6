/*
 * When fired, the meteor stops and clears its particles and plays its sound; a falling meteor is
 * destroyed at once, and any other is handed to FlyingMeteorBubble with the same flight
 * parameters.
 */
using UnityEngine;

namespace BubblesEngine
{
	public class BubbleMeteor : Bubble
	{
		public override void Fire(bool falling, Vector2 startPosition, Vector2 startDirection, float moveSpeed, float bubbleRadius, CollisionInfo[] collisionsFromAim)
		{
			gameObject.particleEmitter.emit = false;
			gameObject.particleEmitter.ClearParticles();
			
			GamePlaySoundController.Instance.PlayMeteorBubble();

			if(falling)
			{
				DestroyBubble();
			}
			else
			{
				FlyingMeteorBubble.Fire(this, startPosition, startDirection, moveSpeed, bubbleRadius, collisionsFromAim);
			}
		}
	}
}
