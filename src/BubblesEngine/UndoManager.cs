/*
 * Keeps one list of undo steps and replays them newest first in a single UndoAll call, then
 * empties the list. While a replay runs, undoInProgress makes AddStep drop new steps and blocks
 * clearing or a nested UndoAll. Setting IsEnabled to false turns UndoAll into a no-op.
 */
namespace BubblesEngine
{
	using System;
	using System.Collections.Generic;

	using UnityEngine;
	using Object = UnityEngine.Object;


	public class UndoManager : Singleton<UndoManager>
	{
		List<IUndoStep>		history = new List<IUndoStep>();
		bool				undoInProgress;
		Boolean				isEnabled = true;
		
		public UndoManager ()
		{
		}
		
		public void AddStep (IUndoStep step)
		{
			if (!undoInProgress)
			{
				history.Add (step);
			}
		}

		public void ClearHistory ()
		{
			if (!undoInProgress)
			{
				history.Clear();
			}
			else
			{
				Debug.LogError ("Can't clean undo history. Undo in progress...");
			}
		}

		public void UndoAll ()
		{
			if(!isEnabled)
				return;
			
			if (Debug.isDebugBuild)
			{
				Debug.Log ("UndoAll");
			}
			
			if (undoInProgress)
			{
				Debug.LogError ("Can't perform undo. Undo in progress...");
				return;
			}
			
			undoInProgress = true;
			
			for (int i = history.Count - 1; i >= 0; i--)
			{
				// Each step runs in its own try, so a failing step is logged and the older steps
				// still replay.
				try
				{
					history[i].Execute();
				}
				catch (Exception exception)
				{
					Debug.LogError ("Exception occur during undo: " + exception);
				}
			}
			undoInProgress = false;
			
			ClearHistory ();
			
			GC.Collect ();
		}
		
		public bool CanUndo
		{
			get { return history.Count > 0; }
		}
		
		public bool IsEnabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}
		
		#region MonoBehaviour
		/// <summary>
		/// Clears the static instance only when it refers to this object.
		/// </summary>
		void OnDestroy ()
		{
			if (instance == this)
			{
				instance = null;
			}
		}
		#endregion
	}
}
