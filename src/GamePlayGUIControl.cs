/*
 * Writes the score, with commas as thousands separators, and the player's bubble count to their
 * text meshes.
 */
using UnityEngine;

public class GamePlayGUIControl : MonoBehaviour {
	
	public TextMesh _scoreText;
	public TextMesh _playerBubbles;
	
	private PlayerControler player;

	void Awake()
	{
		player = GameObject.Find( "-Player_Prefab").GetComponent<PlayerControler>();
	}

	public void SetScore(int _value)
	{
		_scoreText.text = 	ConversionUtils.addSeparateCharToValue(_value, ",");
	}
	
	public void SetPlayerBubbles(int _value)
	{
		// A count of zero or less is shown as 0.
		if(_value > 0)
		{
			_playerBubbles.text = 	_value.ToString();
		}
		else
		{
			_playerBubbles.text = "0";
		}
	}
}
