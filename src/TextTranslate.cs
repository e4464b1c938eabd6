/*
 * On Awake, replaces the TextMesh text with the game model's text for textKey, upper- or
 * lower-cased as textStyle selects. The text stays unchanged when the model or the key is null.
 */
using UnityEngine;
using System;
using BubbleLand;

[RequireComponent(typeof(TextMesh))]
public class TextTranslate : MonoBehaviour
{
	public string textKey = null;
	public TextStyle textStyle;
	
	void Awake()
	{
		GameModel gameModel = GameHelpers.GetGameModel();
		TextMesh textMesh = GetComponent<TextMesh>();
		
		if(gameModel != null && textKey != null)
		{
			string str = gameModel.GetText(textKey);
			if(textStyle == TextStyle.UperCase)
			{
				str = str.ToUpper();
			}
			else if(textStyle == TextStyle.LowerCase)
			{
				str = str.ToLower();
			}
			textMesh.text = str;
		}
	}

	public enum TextStyle
	{
		Normal,
		UperCase,
		LowerCase
	}
}
