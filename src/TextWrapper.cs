/*
 * Wraps a TextMesh by turning whitespace into line breaks while its rendered width exceeds
 * maxWidth and fewer than maxLines lines exist. Each pass picks the space, tab or carriage return
 * nearest the middle of the whole text, replaces it with '\n' and checks the width again.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class TextWrapper : MonoBehaviour
{
	public float maxWidth = 100;
	public float maxLines = 100;
	private TextMesh textMesh;
	private Renderer textRenderer;
	private int previoisCharacterInText = -1;
	
	void Awake()
	{
		textMesh = GetComponent<TextMesh>();
		textRenderer = renderer;
	}
	
	// Update is called once per frame
	void Update()
	{
		string text = textMesh.text;
		
		//ischange text
		if(text.Length == previoisCharacterInText)
		{
			return;
		}
		
		//Get current count lines
		int lines = 1;
		for(int i = 0, len = text.Length; i < len; i++)
		{
			if(text[i] == '\n')
			{
				lines++;
			}
		}
		
		float maxWidthInWorldCords = transform.localToWorldMatrix.MultiplyVector(new Vector2(maxWidth, 0)).magnitude;
		while(lines < maxLines && textRenderer.bounds.size.x > maxWidthInWorldCords)
		{
			int length = text.Length;
			int middle = length / 2;
			int lastIndex = -1;
			int minimal = int.MaxValue;
			
			for(int i = 0; i < length; i++)
			{
				char character = text[i];
				if(character == ' ' || character == '\t' || character == '\r')
				{
					int distanceToMiddle = i - middle;
					if(distanceToMiddle < 0)
					{
						distanceToMiddle = -distanceToMiddle;
					}
					if(distanceToMiddle < minimal)
					{
						minimal = distanceToMiddle;
						lastIndex = i;
						// For "aa bb cc dd" (length 11, middle 5), the space at 2 is taken first.
						// The space at 5 then has distance 0, replaces it and ends the scan. A
						// replaced character is no longer whitespace, so the next pass picks a
						// different one.
						if(i >= middle)
						{
							break;
						}
					}
				}
			}
			if(lastIndex >= 0)
			{
				text = text.Substring(0, lastIndex) + '\n' + text.Substring(lastIndex + 1, length - lastIndex - 1);
				textMesh.text = text;
				lines++;
			}
			else
			{
				break;
			}
		}
	}
}
