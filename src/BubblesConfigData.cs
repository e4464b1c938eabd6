/*
 * Supplies fixed integer codes for the normal, random, booster and obstacle bubble kinds. fillData
 * ignores its Amf3Array argument and assigns hard-coded constants. Every code therefore reads 0
 * until FillData is called with an Amf3Array, and passing an Amf3Object leaves them all at 0.
 */
using Amf;

public class BubblesConfigData: BaseData
{
    /// <summary>
    /// None of the assigned constants is 0, so a 0 from any getter marks an instance that has not
    /// been filled.
    /// </summary>
    private int _normal = 0;
    private int _random = 0;
    private int _bombBooster = 0;
    private int _lavaBooster = 0;
    private int _meteorBooster = 0;
    private int _paintBooster = 0;
    private int _shockBooster = 0;
    private int _shatterBooster = 0;
    private int _fireBooster = 0;
    private int _disarmBooster = 0;
    private int _acidBooster = 0;
    private int _cocountObstacle = 0;
    private int _stoneObstacle = 0;
    private int _bombObstacle = 0;
    private int _rottenObstacle = 0;
    private int _switcherObstacle = 0;
    private int _spiderObstacle = 0;
    private int _doomObstabcle = 0;
    private int _mysteryObstacle = 0;
    private int _crystalObstacle = 0;
    private int _lockObstacle = 0;
    private int _zeroInfectedObstacle = 0;
    private int _halfInfectedObstacle = 0;
    private int _fullInfectedObstacle = 0;
    private int _spawnerObstacle = 0;
    private int _colorSpawnerObstacle = 0;
    private int _spiderNestObstacle = 0;
    private int _spiderNestOffsetObstacle = 0;

    public BubblesConfigData()
    {
    }

    /// <summary>
    /// The 28 assigned values are all distinct, so each code maps back to exactly one property. A
    /// duplicate would make two kinds indistinguishable to anything comparing against these codes.
    /// </summary>
    protected override void fillData(Amf3Array data)
    {
        _normal = 6;
        _random = 46;
        _bombBooster = 10;
        _lavaBooster = 11;
        _meteorBooster = 12;
        _paintBooster = 13;
        _shockBooster = 15;
        _shatterBooster = 16;
        _fireBooster = 17;
        _disarmBooster = 18;
        _acidBooster = 43;
        _cocountObstacle = 25;
        _stoneObstacle = 26;
        _bombObstacle = 27;
        _rottenObstacle = 28;
        _switcherObstacle = 29;
        _spiderObstacle = 44;
        _doomObstabcle = 32;
        _mysteryObstacle = 33;
        _crystalObstacle = 34;
        _lockObstacle = 35;
        // The infected stages are not in ascending order (zero 38, half 36, full 37), so one stage
        // cannot be derived from another by adding to its code.
        _zeroInfectedObstacle = 38;
        _halfInfectedObstacle = 36;
        _fullInfectedObstacle = 37;
        // Likewise, the colour spawner (39) precedes the plain spawner (40), and the spider nest
        // and its offset take the adjacent codes 41 and 42.
        _spawnerObstacle = 40;
        _colorSpawnerObstacle = 39;
        _spiderNestObstacle = 41;
        _spiderNestOffsetObstacle = 42;
    }

    /// <summary>
    /// The getters are read-only and listed alphabetically, not in assignment order.
    /// </summary>
    public int AcidBooster
    {
        get { return _acidBooster; }
    }

    public int BombBooster
    {
        get { return _bombBooster; }
    }

    public int BombObstacle
    {
        get { return _bombObstacle; }
    }

    public int CocountObstacle
    {
        get { return _cocountObstacle; }
    }

    public int ColorSpawnerObstacle
    {
        get { return _colorSpawnerObstacle; }
    }

    public int CrystalObstacle
    {
        get { return _crystalObstacle; }
    }

    public int DisarmBooster
    {
        get { return _disarmBooster; }
    }

    public int DoomObstabcle
    {
        get { return _doomObstabcle; }
    }

    public int FireBooster
    {
        get { return _fireBooster; }
    }

    public int FullInfectedObstacle
    {
        get { return _fullInfectedObstacle; }
    }

    public int HalfInfectedObstacle
    {
        get { return _halfInfectedObstacle; }
    }

    public int LavaBooster
    {
        get { return _lavaBooster; }
    }

    public int LockObstacle
    {
        get { return _lockObstacle; }
    }

    public int MeteorBooster
    {
        get { return _meteorBooster; }
    }

    public int MysteryObstacle
    {
        get { return _mysteryObstacle; }
    }

    public int Normal
    {
        get { return _normal; }
    }

    public int PaintBooster
    {
        get { return _paintBooster; }
    }

    public int Random
    {
        get { return _random; }
    }

    public int RottenObstacle
    {
        get { return _rottenObstacle; }
    }

    public int ShatterBooster
    {
        get { return _shatterBooster; }
    }

    public int ShockBooster
    {
        get { return _shockBooster; }
    }

    public int SpawnerObstacle
    {
        get { return _spawnerObstacle; }
    }

    public int SpiderNestObstacle
    {
        get { return _spiderNestObstacle; }
    }

    public int SpiderNestOffsetObstacle
    {
        get { return _spiderNestOffsetObstacle; }
    }

    public int SpiderObstacle
    {
        get { return _spiderObstacle; }
    }

    public int StoneObstacle
    {
        get { return _stoneObstacle; }
    }

    public int SwitcherObstacle
    {
        get { return _switcherObstacle; }
    }

    public int ZeroInfectedObstacle
    {
        get { return _zeroInfectedObstacle; }
    }
}
