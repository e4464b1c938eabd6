namespace BubblesEngine
{
	using UnityEngine;
	using Object = UnityEngine.Object;
	
	
	/// <summary>
	/// Clears a grid cell that was empty before the shot, destroying any bubble found there at undo
	/// time.
	/// </summary>
	public class UndoEmptySlot : IUndoStep
	{
		private LevelControl levelController;
		private int line;
		private int column;
		
		public UndoEmptySlot (CollisionsManager collisionManager, int line, int column)
		{
			this.levelController = collisionManager.levelController;
			this.line = line;
			this.column = column;
		}
		
		public void Execute ()
		{
			// An empty cell is a silent no-op.
			Bubble bubble = levelController.GetBubble (line, column);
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
