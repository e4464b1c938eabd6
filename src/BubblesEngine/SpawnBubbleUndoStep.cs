/*
 * Undo step that copies a spawn bubble's counter and disarmed flag when built and, once the base
 * step has restored the bubble, writes them into the restored newBubble.
 */
namespace BubblesEngine
{
	using UnityEngine;
	using Object = UnityEngine.Object;
	
	
	public class SpawnBubbleUndoStep : BubbleUndoStep
	{
		int counter;
		bool disarmed;
		
		public SpawnBubbleUndoStep (BubbleSpawn bubble) : base(bubble)
		{
			bubble.GetInternalState (out counter, out disarmed);
		}
		
		public override void Execute ()
		{
			base.Execute();
			
			BubbleSpawn spawnBubble = newBubble as BubbleSpawn;
			if (spawnBubble != null)
			{
				spawnBubble.SetInternalState (counter, disarmed);
			}
			else
			{
				Debug.LogError ("Internal error. Can't undo spawn.");
			}
		}
	}
}
