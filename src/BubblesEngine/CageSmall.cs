using UnityEngine;

namespace BubblesEngine
{
	/// <summary>
	/// The small cage is a single bubble that is registered with the level controller while it is
	/// static and removed when it stops being static or is destroyed. Collect does nothing, and
	/// special destruction only marks it unstable. When it hits a bubble, it records an undo step
	/// and requests a drop test. It then marks itself unstable and makes the bubble it hit drop.
	/// </summary>
	public class CageSmall : Bubble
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
		
		public override bool ReactWithHit(Bubble hittedBubble)
		{
			// The undo step is recorded before the cage and the hit bubble change state.
			RegisterUndoStep();
			collisionManager.levelController.RequestTestAndDropBubbles();

			forceInstable = true;
			// The bubble it struck drops at once, while the cage itself waits for the requested
			// drop test.
			hittedBubble.DropSelf();
			return true;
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
			// The same guard as in CageBig: without a controller, the unregister step is skipped.
			if (collisionManager != null && collisionManager.levelController != null)
				Unregister();
		}
	}
}
