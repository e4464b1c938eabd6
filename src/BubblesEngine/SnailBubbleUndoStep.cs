/*
 * Undo step that copies a snail bubble's counter and neighbour index when built and, once the base
 * step has restored the bubble, writes them into the newBubble it produced.
 */
namespace BubblesEngine
{
	using UnityEngine;
	using Object = UnityEngine.Object;


	public class SnailBubbleUndoStep : BubbleUndoStep
	{
		int counter;
		int nextNeighbour;
		
		public SnailBubbleUndoStep (BubbleSnail bubble) : base(bubble)
		{
			bubble.GetInternalState (out counter, out nextNeighbour);
		}

		public override void Execute ()
		{
			base.Execute();
			
			BubbleSnail snailBubble = newBubble as BubbleSnail;
			if (snailBubble != null)
			{
				snailBubble.SetInternalState (counter, nextNeighbour);
			}
			else
			{
				Debug.LogError ("Internal error. Can't undo snail.");
			}
		}
	}
}
