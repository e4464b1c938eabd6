/*
 * Holds the signed-in user's data. InitUser fills a UserData from an AMF object and splits its
 * high-score string into per-level score and star lists. The level getters and updaters read and
 * change these lists while keeping overallScore and the star total in step. Most properties pass
 * straight through to the UserData fields, and friends are kept in a dictionary keyed by int.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Amf;

public class UserModel : BaseModel
{
	private Dictionary<int, BaseData> _friends;
	private UserData _user = new UserData();
	private int _previousStarsNumber;
	private int _starsNumber;
	public bool inviteToShow = false;
	
	private List<int> _highscores = new List<int>();
	private List<int> _stars = new List<int>();
	
	public UserModel( string name ):base( name )
	{
		
	}
	
	public FriendData GetFriend( int index )
	{
		if( _friends == null )
		{
			return null;
		}
		
		return getData( index, _friends ) as FriendData;
	}
	
	public FriendData GetFriend( string id )
	{
		if( _friends == null )
		{
			return null;
		}
		
		int len = _friends.Count;
		FriendData friend = null;
		for( int i = 0; i < len; i++ )
		{
			// Keys 0 to Count-1 are looked up in turn, so the dictionary is expected to use those
			// keys.
			friend = (FriendData)_friends[i];
			if( friend.userId == id )
			{
				return friend;
			}
		}
		return null;
	}

	
	public void InitUser( Amf3Object data )
	{
		_highscores.Clear();
		_stars.Clear();
		
		_user.FillData( data );
		// The string holds comma-separated score-stars pairs, e.g. "1200-3,800-2" gives scores
		// [1200, 800], stars [3, 2] and a total of 5. Empty pieces, such as after a trailing
		// comma, are skipped.
		string[] levels = _user.highScores.Split( ',' );
		
		foreach( string level in levels )
		{
			if( level.Length > 0 )
			{
				string[] vals = level.Split( '-' );
				_highscores.Add( int.Parse( vals[0] ) );
				_stars.Add( int.Parse( vals[1] ) );
			}
		}
		_starsNumber = _stars.Sum();
		// Both totals start equal, and UpdatePreviousStars syncs them again after stars change.
		_previousStarsNumber = _starsNumber;
	}
	
	public int GetLevelStars( int level )
	{
		int ind = level - 1;
		
		// Levels are 1-based: level 0, or any level past the end of the stored list, returns 0.
		if( ind < 0 || level > _stars.Count )
		{
			return 0;
		}
		
		return _stars[ind];
	}
	
	public int GetLevelScore( int level )
	{
		int ind = level - 1;
		
		if( ind < 0 || level > _highscores.Count )
		{
			return 0;
		}
		
		return _highscores[ind];
	}

	public void UpdateLevelScore( int score, int level )
	{
		int ind = level - 1;
		
		if( ind < _highscores.Count )
		{
			_highscores[ind] = Math.Max( _highscores[ind], score );
		}
		else
		{
			// A new score is appended at the end, so it lands at index level-1 only when level is
			// Count+1, and that level becomes maxLevel.
			_highscores.Add( score );
			_user.maxLevel = level;
		}
		
		_user.overallScore = _highscores.Sum();
	}
	
	public void UpdateLevelStar( int stars, int level )
	{
		int ind = level - 1;
		
		if( ind < _stars.Count )
		{
			_stars[ind] = Math.Max( _stars[ind], stars );
		}
		else
		{
			_stars.Add( stars );
		}
		
		_starsNumber = _stars.Sum();
	}
	
	
	public Dictionary<int, BaseData> Friends
	{
		get{ return _friends; }
		set{ _friends = value; }
	}
	
	public string Username
	{
		get{ return _user.username; }
	}
	
	public int MaxLevel
	{
		get{ return _user.maxLevel; }
		set{ _user.maxLevel = value; }
	}
	
	public string PhotoPath
	{
		get{ return _user.photoPath; }
	}
	
	public int Cash
	{
		get{ return _user.cash; }
		set{ _user.cash = value; }
	}
	
	public int Coins
	{
		get{ return _user.coins; }
		set{ _user.coins = value; }
	}
	
	public int Score
	{
		get{ return _user.overallScore; }
	}
	
	public int Stars
	{
		get{ return _starsNumber; }
	}
	
	public int PreviousStars
	{
		get{ return _previousStarsNumber; }
	}
	
	public void UpdatePreviousStars()
	{
		_previousStarsNumber = _starsNumber;
	}
	
	
	public int Treasuers
	{
		get{ return _user.treasures; }
		set{ _user.treasures = value; }
	}
	
	public int SocialValue
	{
		get{ return _user.value; }
		set{ _user.value = value; }
	}
	
	public int CurrentLevel
	{
		get{ return _user.currentLevel; }
		set{ _user.currentLevel = value; }
	}
	
	public string Id
	{
		get{ return _user.userId; }
	}
}
