/*
 * On start, asks the level grid loader for its most popular colours and gives them, in order, to
 * the ExtraBubbles component on each listed button.
 */
using UnityEngine;

using BubbleLand;

public class BuyExtraColorBubble : BaseBehaviour {
	
	LevelGridLoader _levelGridLoader;
	
	int[] _bubbleArrayIndex;
	
	public GameObject []_bubblesArray;	
	
	void Start () 
	{
		_levelGridLoader = GameObject.Find("-MainComponents").GetComponent<LevelGridLoader> ();
		_bubbleArrayIndex = _levelGridLoader.GetMostPopuparColors ();
		
		initExtraBubbles ();
	}	
	
	void initExtraBubbles()
	{
		for(int 	i = 0; i < _bubblesArray.Length; i++)
		{		
			_bubblesArray [i].GetComponent<ExtraBubbles>().setBubble(_bubbleArrayIndex [i]);
		}
	}
}
