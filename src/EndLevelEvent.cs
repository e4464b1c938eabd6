/*
 * Event that carries a level's score and completion flag and is named EndLevelEvent.
 */
using System;
using BubbleLand;

public class EndLevelEvent : IEvent
{
	int levelScore;
	bool isLevelDone;
	
	public EndLevelEvent (int score, bool levelDone)
	{
		levelScore = score;
		isLevelDone = levelDone;
	}
	
	public String GetName()
	{
		return "EndLevelEvent";
	}
}
