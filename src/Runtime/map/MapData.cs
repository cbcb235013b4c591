/*
 * Plain data records for maps, map series and their awards. A MapSeriesData holds its MapData list
 * and one Award, and each MapData has an AICheating field.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Utils;

public class MapData
{
    public int id;
    public int mapIndex;
    public GameMode mode;
    public int playerCount;
    public string sceneName;
    public int unlockedCost;
    public AICheating aICheating;
    public int victoryLeague;
    public float overTimer;
    public string mapName;
    public RandomHelper.Weight<int> RandomCreatePlayerWeight;
    /// <summary>
    /// Defaults to 6 unless something else sets it.
    /// </summary>
    public int knockoutCrazyPlayerCount = 6;
}

public class AICheating
{
    public float timer;
    public int value;
    public List<int> equipmentTable;
    public float addHpTimer;
    public int addHpValue;
}

public class MapSeriesData
{
    public int id;
    public string name;

    public int unlockedCost;
    public List<MapData> maps;

    public Award award;

    public int targetMapSeriesId;

    public int mapchapter;
}

public class Award
{
    public List<int> goldTable;
    public List<int> equipmentTable;
}
