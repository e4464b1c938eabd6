/*
 * Undo step that remembers an infected bubble's grid line and column and its decoration prefab. On
 * Execute it finds whatever bubble now occupies that cell and applies the infection to it again.
 */
namespace BubblesEngine
{
	using UnityEngine;
	using Object = UnityEngine.Object;
	
	
	public class SnailInfectedBubbleUndoStep : IUndoStep
	{
		CollisionsManager collisionManager;
		GameObject decorationPrefab;
		int infectedBubbleLine;
		int infectedBubbleColumn;

		public SnailInfectedBubbleUndoStep (BubbleSnailInfected bubble)
		{
			collisionManager = bubble.collisionManager;
			infectedBubbleLine = bubble.line;
			infectedBubbleColumn = bubble.column;
			decorationPrefab = bubble.decorationPrefab;
		}

		public void Execute ()
		{
			// The bubble is looked up by position rather than by object reference, and an error is
			// logged if that cell is empty.
			Bubble infectedBubble = collisionManager.levelController.GetBubble (infectedBubbleLine, infectedBubbleColumn);
			if (infectedBubble != null)
			{
				BubbleSnailInfected.Infect (infectedBubble, decorationPrefab);
			}
			else
			{
				Debug.LogError ("Internal error. Can't undo snal infection.");
			}
		}
	}
}
