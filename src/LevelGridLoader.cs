/*
 * Builds the bubble field of the current level from its layout text. Init indexes the inspector
 * prefabs by type and splits the layout into rows on commas. drawLevel then reads each row's
 * space-separated tokens twice: once to rank colours by how often they appear, then to instantiate
 * bubbles and obstacles under the collision manager at their line and column. The ranking and the
 * per-type counts filled here back the public getters, which give usable results only after Init
 * has run.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

using Random = UnityEngine.Random;
using BubblesEngine;

[RequireComponent (typeof (LevelControl))]
public class LevelGridLoader : BaseBehaviour
{
	/// <summary>
	/// Obstacle suffixes in the layout: a token such as "2o" is a colour digit followed by one of
	/// these types.
	/// </summary>
	public static readonly string OBSTACLE_TYPE_SPAWN = "s";
	public static readonly string OBSTACLE_TYPE_LOCK = "o";
	public static readonly string OBSTACLE_TYPE_CRYSTAL = "*";

	public static readonly int BUBBLE_TYPE_YELLOW = 1;
	public static readonly int BUBBLE_TYPE_RED = 2;
	public static readonly int BUBBLE_TYPE_MAGENTA = 3;
	public static readonly int BUBBLE_TYPE_GREEN = 4;
	public static readonly int BUBBLE_TYPE_BLUE = 5;
	public static readonly int BUBBLE_TYPE_CAGE_SMALL = 33;
	public static readonly int BUBBLE_TYPE_CAGE_BIG = 30;
	public static readonly int BUBBLE_TYPE_LOCKED = -1;

	private static readonly int BUBBLE_TYPE_CAGE_OFFSET = 31;
	private static readonly int BUBBLE_TYPE_SPIDER_OFFSET = 42;

	private static LevelGridLoader instance;

    public CollisionsManager collisionManager;
    public Bubble[] bubbles;
	public Bubble[] colorBubbles;
	public BubbleLock[] lockBubbles;
	public BubbleSpawn[] spawnBubbles;
	public GameObject firstLineBubbleIndicatorPrefab;
	
	public GamePlayUserData _userData;
	
	private LevelControl levelController;

	private Dictionary<int, GameObject> bubblesPrefabs;
	private Dictionary<int, GameObject> lockBubblesPrefabs;
	private	Dictionary<int, GameObject> spawnBubblesPrefabs;
	
	/// <summary>
	/// Filled while drawing: instances per created bubble's type, and successfully created
	/// obstacles per suffix.
	/// </summary>
	private Dictionary<int, int> bubblesCountByType;
	private Dictionary<string, int> obstaclesCountByType;
	
	private string[] grid;
	/// <summary>
	/// The first existingBubblesCounter entries of existingBubbles and existingBubblesCount list
	/// the colours present in the layout, most frequent first; existingBubblesCount stays null
	/// until drawLevel runs, which the getters use as their loaded check.
	/// </summary>
	private int[] existingBubbles; 
	private BubbleTypeCount[] existingBubblesCount;
	private int existingBubblesCounter;
	
	private GameConfigData _gameConfigData;

	/// <summary>
	/// Returns the ranked colour types, most frequent first, or types 1 to 4 after the fallback in
	/// drawLevel.
	/// </summary>
	public int[] GetMostPopuparColors()
	{
		if (existingBubblesCount != null) {
			int[] results = new int[existingBubblesCounter];
			for (int i = 0; i < existingBubblesCounter; i++) {
				results[i] = existingBubblesCount[i].type; 
			}
			return results;
		} else {
			Debug.LogError("Level was not loaded yet.");
			return null;
		}
	}

	/// <summary>
	/// Same ranking as prefab Bubble components; a ranked type with no prefab in bubbles makes the
	/// dictionary indexer throw.
	/// </summary>
	public Bubble[] GetMostPopularColorBubblePrefabs()
	{
		if (existingBubblesCount != null) {
			Bubble[] results = new Bubble[existingBubblesCounter];
			for (int i = 0; i < existingBubblesCounter; i++) {
				results[i] = bubblesPrefabs[existingBubblesCount[i].type].GetComponent<Bubble>();
			}
			return results;
		} else {
			Debug.LogError("Level was not loaded yet.");
			return null;
		}
	}

	public Bubble GetBubblePrefabForType(int type)
	{
		GameObject result;
		if (bubblesPrefabs.TryGetValue(type, out result)) {
			return result.GetComponent<Bubble>();
		} else {
			return null;
		}
	}
	
	public int GetCagesCount()
	{
		// Sums the small (33) and big (30) cage counts taken when the level was drawn.
		return GetBubblesCountByType(BUBBLE_TYPE_CAGE_SMALL) + GetBubblesCountByType(BUBBLE_TYPE_CAGE_BIG);
	}
	
	public int GetBubblesCountByType(int type)
	{
		if (bubblesCountByType.ContainsKey(type)) {
			return bubblesCountByType[type];
		} else {
			return 0;
		}
	}
	
	public int GetObstaclesCountByType(string type)
	{
		if (obstaclesCountByType.ContainsKey(type)) {
			return obstaclesCountByType[type];
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Each non-null entry of bubbles, lockBubbles and spawnBubbles needs a distinct type within
	/// its array, since Dictionary.Add throws on a repeated key; null slots are skipped.
	/// </summary>
	protected override void Init()
	{
		levelController = GetComponent<LevelControl>();
		collisionManager.levelController = levelController;
		
		var configModel = (ConfigModel)_mainController.GetModel("Config");
		var userModel = (UserModel)_mainController.GetModel("User");
		_gameConfigData = configModel.gameConfig;

		var currentLevel = configModel.GetLevel(userModel.CurrentLevel);

		bubblesPrefabs = new Dictionary<int, GameObject>();
		lockBubblesPrefabs = new Dictionary<int, GameObject>();
		spawnBubblesPrefabs = new Dictionary<int, GameObject>();
		bubblesCountByType = new Dictionary<int, int>();
		obstaclesCountByType = new Dictionary<string, int>();
		
		foreach (var bubble in bubbles) {
			if (bubble != null) {
				bubblesPrefabs.Add(bubble.type, bubble.gameObject);
			}
		}
		
		foreach (var bubble in lockBubbles) {
			if (bubble != null) {
				lockBubblesPrefabs.Add(bubble.type, bubble.gameObject);
			}
		}
		
		foreach (var bubble in spawnBubbles) {
			if (bubble != null) {
				spawnBubblesPrefabs.Add(bubble.type, bubble.gameObject);
			}
		}
		
		// The prefab maps must be filled before drawLevel, which looks every token up in them.
		grid = stringToLines(currentLevel.layout);
		drawLevel();
	}

	private void drawLevel()
	{
		// Places one indicator per first-line cell, columns 0 through BUBBLES_IN_LONG_ROW
		// inclusive.
		for (int i = 0, iMax = BubbleConsts.BUBBLES_IN_LONG_ROW; i <= iMax; i++) {
			Vector2 position;
			Bubble.GetWorldPosition(0, i, out position);
			GameObject indicator = Instantiate(firstLineBubbleIndicatorPrefab) as GameObject;
			indicator.transform.parent = collisionManager.transform;
			indicator.transform.localPosition = position;
		}

		existingBubbles = new int[BubbleConsts.AVAILABLE_BUBBLES_COLORS];
		existingBubblesCount = new BubbleTypeCount[BubbleConsts.AVAILABLE_BUBBLES_COLORS];
		existingBubblesCounter = 0;
		// BubbleTypeCount is a struct, so these writes change the array elements in place; entry i
		// starts as type i so each entry keeps its type after sorting.
		for (int i = 0; i < BubbleConsts.AVAILABLE_BUBBLES_COLORS; i++) {
			existingBubblesCount[i].type = i;
			existingBubblesCount[i].count = 0;
		}
		foreach (string line in grid) {
			string[] numbersInLine = line.Split(' ');
			foreach (string number in numbersInLine) {
				int bubbleType;
				// Counting pass: plain tokens from 1 to AVAILABLE_BUBBLES_COLORS - 1 count as that
				// colour, and obstacle tokens count their leading colour digit; values outside
				// that range, such as 0, are not counted.
				if (int.TryParse(number, out bubbleType) && 
				    bubbleType > 0 &&
				    bubbleType < BubbleConsts.AVAILABLE_BUBBLES_COLORS
				   ) {
					existingBubblesCount[bubbleType].count += 1;
				} else if (number.Length >= 2) {
					string lockColor = number.Substring(0,1);
					string lockType = number.Substring(1,1);
					if (lockType == OBSTACLE_TYPE_LOCK ||
					    lockType == OBSTACLE_TYPE_SPAWN ||
					    lockType == OBSTACLE_TYPE_CRYSTAL
					   ) {
						if (int.TryParse(lockColor, out bubbleType) && 
						    bubbleType > 0 &&
						    bubbleType < BubbleConsts.AVAILABLE_BUBBLES_COLORS
						   ) {
							existingBubblesCount[bubbleType].count += 1;
						}
					}
				}
			}
		}
		// Sorts by count, descending; Array.Sort is not stable, so equal counts may come out in
		// any order. Example: counts 1:5, 2:3, 4:2 give the order 1, 2, 4, then the zero-count
		// entries.
		Array.Sort(existingBubblesCount, delegate(BubbleTypeCount a, BubbleTypeCount b) {
			if (a.count != b.count) {
				return a.count < b.count ? 1:  -1;
			} else {
				return 0;
			}
		});
		// Only colours that occur are kept, so existingBubblesCounter becomes the number of
		// distinct colours, 3 in the example above.
		foreach (BubbleTypeCount bubbleTypeCount in existingBubblesCount) {
			if (bubbleTypeCount.count > 0) {
				existingBubbles[existingBubblesCounter++] = bubbleTypeCount.type;
			}
		}
		// With fewer than three colours in the layout, the ranking is replaced by types 1 to 4,
		// each with count 1, so random-colour cells draw from four colours.
		if (existingBubblesCounter < 3) {
			existingBubblesCounter = 0;
			for (int i = 0; i < 4; i++) {
				int bubbleType = i + 1;
				existingBubblesCount[i].count = 1;
				existingBubblesCount[i].type = bubbleType;
				existingBubbles[existingBubblesCounter++] = bubbleType;
			}
		}
		
		Bubble bubble;
		
		int currentLine = -1;
		foreach (string line in grid) {
			if (Debug.isDebugBuild) {
				Debug.Log("line=" + line);
			}
			
			int currentCol = -1;
			// Line breaks are stripped here so one left at a row end does not stick to an obstacle
			// suffix such as "o" and stop it matching.
			string[] numbersInLine = line.Replace("\n", string.Empty).Replace("\r", string.Empty).Split(' ');

			currentLine ++;			
			
			foreach (string number in numbersInLine) {			
				// Every token advances the column, including empty ones from doubled spaces and
				// ones that are skipped, so such a token leaves a gap in the row.
				currentCol++;
				bubble = null;
				
				int bubbleType;
				if (int.TryParse(number, out bubbleType)) {
					// 46 picks a colour from the ranking, 31 and 42 create nothing, and any other
					// number must match a prefab in bubbles or CreateBubble logs an error and the
					// cell stays empty.
					if (bubbleType==46) {
						bubble = CreateRandomColorBubble();						//случайный цвет (white)
					} else if (bubbleType == BUBBLE_TYPE_CAGE_OFFSET || bubbleType == BUBBLE_TYPE_SPIDER_OFFSET) {
						//do nothing, start bubble whould be under cage/spider
					} else {
						bubble = CreateBubble(bubbleType);
					}
				} else if (number.Length > 1) {
					string bubbleColor = number.Substring(0, 1);
					string obstacleType = number.Substring(1, number.Length - 1);
					
					//try to parse bubble color number
					if (int.TryParse(bubbleColor, out bubbleType) == false) {
						Debug.LogError("Can't parse obstacle color number: '" + bubbleColor + "'.");
						continue;
					}
					
					//creating obstacle
					if (obstacleType == OBSTACLE_TYPE_CRYSTAL) {
						bubble = CreateCrystalBubble(bubbleType, currentLine);
					} else if (obstacleType == OBSTACLE_TYPE_SPAWN) {
						bubble = CreateSpawnBubble(bubbleType);
					} else if (obstacleType == OBSTACLE_TYPE_LOCK) {
						bubble = CreateLockBubble(bubbleType);
					} else {
						Debug.LogError("Not suported obstacle type: '" + obstacleType + "'.");
					}
					
					//collect obstacles number
					if (bubble != null) {
						if (obstaclesCountByType.ContainsKey(obstacleType)) {
							obstaclesCountByType[obstacleType]++;
						} else {
							obstaclesCountByType.Add(obstacleType, 1);
						}
					}
				}
				
				if (bubble != null) {
					bubble.transform.parent = collisionManager.transform;
					bubble.collisionManager = collisionManager;
	
					bubble.line = currentLine;
					bubble.column = currentCol;
	
					bubble.SetPositionToGrid();
					
					bubble.IsStatic = true;
					
					//collect bubbles number
					int type = bubble.type;
					if (bubblesCountByType.ContainsKey(type)) {
						bubblesCountByType[type]++;
					} else {
						bubblesCountByType[type] = 1;
					}
				}
			}
		}
		GC.Collect();
	}
	
	/// <summary>
	/// Trims, drops one trailing comma, then splits on commas, so "1 2,3 4," gives the rows "1 2"
	/// and "3 4" rather than a third empty row.
	/// </summary>
	private string[] stringToLines(string input)
	{
		input = input.Trim();
		if (input.EndsWith(",")) {
			input = input.Remove(input.Length - 1);
		}
		var lines = input.Split(',');
		return lines;
	}		
	
	private string[] StringToArray(string input)
	{
		var lines = input.Split(' ');
		return lines;
	}		
	
	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so this draws uniformly from the
	/// first existingBubblesCounter ranked colours, e.g. index 0 to 2 when three colours are
	/// present.
	/// </summary>
	private Bubble CreateRandomColorBubble()
	{
		int rnd = Random.Range(0, existingBubblesCounter);
		BubbleTypeCount bubbleTypeCount = existingBubblesCount[rnd];
		return CreateBubble(bubbleTypeCount.type);
	}

	/// <summary>
	/// Returns null with an error when no prefab has the type. Big (30) and small (33) cages get
	/// cage reward values from the game config; every other type gets the default rewards.
	/// </summary>
	private Bubble CreateBubble(int type)
	{		
		if (bubblesPrefabs.ContainsKey(type)) {
			var prefab = bubblesPrefabs[type];
			var instance = Instantiate(prefab) as GameObject;			
			var bubble = instance.GetComponent<Bubble>();
			bubble.prefab = prefab.GetComponent<Bubble>();
			
			if (type == BUBBLE_TYPE_CAGE_BIG) {
				bubble.manualCollectReward = _gameConfigData.ManualCollectBigCage;
				bubble.autoCollectReward = _gameConfigData.AutoCollectBigCage;
			} else if (type == BUBBLE_TYPE_CAGE_SMALL) {
				bubble.manualCollectReward = _gameConfigData.ManualCollectSmallCage;
				bubble.autoCollectReward = _gameConfigData.AutoCollectSmallCage;
			} else {
				bubble.manualCollectReward = _gameConfigData.ManualCollect;
				bubble.autoCollectReward = _gameConfigData.AutoCollect;
			}
			
			return bubble;
			
		} else {
			Debug.LogError("There are not defined type '" + type + "' for bubble.");
			return null;
		}
	}
	
	/// <summary>
	/// Crystals reuse the plain colour prefab from bubbles and add a BubbleCrystal; its spread flag
	/// follows row parity, true on even lines such as 0 and 2 and false on odd ones.
	/// </summary>
	private Bubble CreateCrystalBubble(int type, int line)
	{		
		if (bubblesPrefabs.ContainsKey(type)) {
			var prefab = bubblesPrefabs[type];
			var instance = Instantiate(prefab) as GameObject;			
			var bubble = instance.GetComponent<Bubble>();
			if (bubble == null) {
				Debug.LogError("Broken bubble prefab - missing Bubble component.");
				return null;
			}
			bubble.prefab = prefab.GetComponent<Bubble>();
			
			var crystal = instance.AddComponent<BubbleCrystal>();
			crystal.SetSpreadToBottomRight(line % 2 == 0);
			
			return bubble;
		} else {
			Debug.LogError("There are not defined color '" + type + "' for 'crystal' obstacle.");
			return null;
		}
	}
	
	/// <summary>
	/// Spawn and lock bubbles come from their own prefab maps keyed by colour; a missing colour
	/// logs an error and yields null, leaving the cell empty.
	/// </summary>
	private Bubble CreateSpawnBubble(int type)
	{		
		if (spawnBubblesPrefabs.ContainsKey(type)) {
			var prefab = spawnBubblesPrefabs[type];
			var instance = Instantiate(prefab) as GameObject;			
			var bubble = instance.GetComponent<Bubble>();
			bubble.prefab = prefab.GetComponent<Bubble>();
			
			return bubble;
		} else {
			Debug.LogError("There are not defined color '" + type + "' for 'spawn' obstacle.");
			return null;
		}
	}

	private Bubble CreateLockBubble(int type)
	{
		if (lockBubblesPrefabs.ContainsKey(type)) {
			var prefab = lockBubblesPrefabs[type];
			var instance = Instantiate(prefab) as GameObject;			
			var bubble = instance.GetComponent<Bubble>();
			bubble.prefab = prefab.GetComponent<Bubble>();
						
			return bubble;
		} else {
			Debug.LogError("There are not defined color '" + type + "' for 'lock' obstacle.");
			return null;
		}
	}
	
	private struct BubbleTypeCount
	{
		public int type;
		public int count;
	}
}
