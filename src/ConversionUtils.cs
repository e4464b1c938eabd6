/*
 * Stateless string helpers for display: first names, thousands separators, word wrapping,
 * placeholder and newline substitution, and seconds-to-clock formatting. CounterUpdate uses
 * addSeparateCharToValue to render its animated number.
 */
using UnityEngine;
using System.Collections.Generic;


public class ConversionUtils : MonoBehaviour
{
	public static string SPECIAL_TEXT_STRING = "$VALUE$";
	public static string SPECIAL_NEW_LINE_STRING = "&#x0D";

	public static string GetFirstName(string username)
	{
		// Only a space after the first character splits the name; a leading space or no space
		// returns it unchanged.
		int index = username.IndexOf(" ");
		if (index > 0) {
			return username.Substring (0, index);
		}

		return username;
	}

	public static string addSeparateCharToValue(int number, string separator = ",")
	{
		int tempNum = number;
		List<int> thousendsList = new List<int> ();

		// Splits the number into three-digit groups, lowest first, so 1234567 gives 567, 234, 1;
		// the do-while keeps one group for zero.
		do{
			thousendsList.Add( tempNum % 1000);
			tempNum = tempNum / 1000;
		}while( tempNum > 0 );

		string result = string.Empty;
		// Groups are emitted highest first. The first is unpadded and later ones are zero-padded
		// to three digits, so 1005 becomes "1,005".
		while( thousendsList.ToArray().Length > 0 )
		{
			int g;
			int index = thousendsList.ToArray().Length - 1;
			g = thousendsList [index];
			thousendsList.RemoveAt( index );
			if( result == string.Empty )
			{
				result += string.Empty + g;
			}
			else if( g >= 100 )
			{
				result += separator + g;
			}
			else
			{
				if( g >= 10 )
				{
					result += separator + "0" + g;
				}	
				else
				{
					result += separator + "00" + g;
				}

			}
		}

		return result;
	}

	public static string lineWrap(string text, int maxCharsPerLine, bool forceWrap)
	{
		// Text shorter than the limit is returned untouched.
		if(text.Length < maxCharsPerLine)
		{
			return text;
		}

		string resultText = string.Empty;
		string currentLine = string.Empty;
		int line = 0;
		int lenght = 0;
		bool alreadyWrapped = false;

		// Characters collect in currentLine and are committed at a space or newline; lenght counts
		// characters since the last break. At the limit, a newline goes before the uncommitted
		// word, which starts the next line. If this line was already wrapped and forceWrap is set,
		// the overlong word is cut and broken instead.
		for(; line < text.Length; ++line)
		{
			currentLine += text[ line ];
			lenght++;

			if(text[ line ] == ' ')
			{
				resultText += currentLine;
				currentLine  = string.Empty;
				alreadyWrapped = false;
			}
			else if(text[ line ] == '\n')
			{
				resultText += currentLine;
				currentLine = string.Empty;
				lenght = 0;
			}
			
			if(lenght >= maxCharsPerLine)
			{
				if(alreadyWrapped == false)
				{
					resultText += '\n';
					lenght = currentLine.Length;
					alreadyWrapped = true;
				}
				else if(forceWrap)
				{
					resultText += currentLine + '\n';
					currentLine = string.Empty;
					alreadyWrapped = true;
					lenght = 0;
				}
			}
		}

		resultText += currentLine;
		return resultText;
	}

	public static string addValueToString(string baseText, string[] rest)
	{
		int index;
		int i = 0;
		// Placeholders are filled in order from rest, so "$VALUE$ of $VALUE$" with {"3","5"} gives
		// "3 of 5"; rest needs an entry for every placeholder.
		while((index = baseText.IndexOf(SPECIAL_TEXT_STRING)) >= 0)
		{
			baseText = baseText.Remove(index, SPECIAL_TEXT_STRING.Length).Insert(index, rest[i++]);
		}
		return baseText;
	}

	public static string replaceNewLineSpecialString(string baseText)
	{
		// Each marker becomes a newline followed by a space.
		int index = baseText.IndexOf(SPECIAL_NEW_LINE_STRING);
		while(index != -1)
		{
			baseText = baseText.Remove(index, SPECIAL_NEW_LINE_STRING.Length);
			baseText = baseText.Insert(index, "\n ");
			index = baseText.IndexOf(SPECIAL_NEW_LINE_STRING);
		}

		return baseText;
	}

	public static string parseTime(double stime, bool whitExtension = false, bool withoutHour = false)
	{
		string fString;
		string resultTime = string.Empty;
		// TotalHours is floored so hours keep counting past a day: 90061 seconds gives "25:01:01".
		// The short form shows only minutes and seconds and drops whole hours.
		System.TimeSpan t = System.TimeSpan.FromSeconds (stime);
		
		if (withoutHour) {
			fString = (whitExtension) ? "{0}m:{1}s" : "{0}:{1}";
			resultTime = string.Format(fString, t.Minutes.ToString().PadLeft(2, '0'), t.Seconds.ToString().PadLeft(2, '0'));
		} else if (!withoutHour) {
			fString = (whitExtension) ? "{0}h:{1}m:{2}s" : "{0}:{1}:{2}";
			resultTime = string.Format(fString, System.Math.Floor (t.TotalHours).ToString().PadLeft(2, '0'), t.Minutes.ToString().PadLeft(2, '0'), t.Seconds.ToString().PadLeft(2, '0'));
		}

		return resultTime;
	}
}
