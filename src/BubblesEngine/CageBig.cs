/*
 * The big cage is a three-part bubble that stays in the level controller's cage registry while it
 * is static and leaves it when it stops being static or is destroyed. The registered flag keeps
 * registration and removal paired. Collect does nothing, and special destruction only marks the
 * cage unstable so a drop test can let it fall.
 */
using UnityEngine;

namespace BubblesEngine
{
	public class CageBig : TrippleBubble
	{	
		private bool registered = false;

		public override bool IsStatic
		{
			get	{ return base.IsStatic;}
			set
			{
				base.IsStatic = value;
				UpdateSubscriptions();
			}
		}
		
		public override void Collect()
		{
		}

		public override void DestroyWithSpecial()
		{
			forceInstable = true;
		}

		
		private void UpdateSubscriptions()
		{
			if (isStatic)
				Register();
			else
				Unregister();
		}
		
		private void Register()
		{
			if (!registered)
			{
				registered = true;
				collisionManager.levelController.RegisterCage(this);
			}
		}
		
		private void Unregister()
		{
			if (registered)
			{
				registered = false;
				collisionManager.levelController.UnregisterCage(this);
			}
		}
		
		// workaround
		private void OnDestroy()
		{
			// When the controller is already gone, the unregister step is skipped entirely.
			if (collisionManager != null && collisionManager.levelController != null)
				Unregister();
		}
	}
}
