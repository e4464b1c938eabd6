namespace BubblesEngine
{
	using UnityEngine;
	using Object = UnityEngine.Object;


	/// <summary>
	/// Undoes the placement of a bubble by destroying whatever bubble now sits at its grid cell.
	/// </summary>
	public class UndoBubbleCreation : IUndoStep
	{
		CollisionsManager collisionManager;
		int line;
		int column;
		
		public UndoBubbleCreation (Bubble bubble)
		{
			collisionManager = bubble.collisionManager;
			line = bubble.line;
			column = bubble.column;
		}
		
		public void Execute ()
		{
			// The cell is looked up at undo time; an empty cell is a silent no-op.
			Bubble bubble = collisionManager.levelController.GetBubble (line, column);
			if (bubble != null)
			{
				bubble.IsStatic = false;
				
				// Bubbles are added to level controller during creation,
				// so we don't need explicit remove.
				
				Object.Destroy (bubble.gameObject);
			}
		}
	}
}
