/*
 * Undo step that records how many bubbles a spider bubble still has to steal and sets that count
 * on the bubble the base step brings back.
 */
namespace BubblesEngine
{
	using UnityEngine;
	using Object = UnityEngine.Object;


	public class SpiderBubbleUndoStep : BubbleUndoStep
	{
		int bubblesToSteal;
		
		public SpiderBubbleUndoStep (BubbleSpider bubble) : base(bubble)
		{
			bubble.GetInternalState (out bubblesToSteal);
		}

		public override void Execute ()
		{
			base.Execute();
			
			BubbleSpider spiderBubble = newBubble as BubbleSpider;
			if (spiderBubble != null)
			{
				spiderBubble.SetInternalState (bubblesToSteal);
			}
			else
			{
				Debug.LogError ("Internal error. Can't undo spider.");
			}
		}
	}
}
