using UnityEngine;

namespace BubblesEngine
{
	public partial class Bubble
	{
		/// <summary>
		/// Centre of a grid cell in the collision manager's local space; the inverse of
		/// GetGridPosition.
		/// </summary>
		public static void GetWorldPosition(int line, int column, out Vector2 position)
		{
			position = new Vector2(column * COLUMN_WIDTH + ((line & 1) == 0 ? EVEN_LINE_X_OFFSET : ODD_LINE_X_OFFSET),
			                       -(FIRST_LINE_Y_OFFSET + line * LINE_HEIGHT));
		}
	}
}
