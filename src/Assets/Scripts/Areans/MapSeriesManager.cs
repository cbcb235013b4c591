/*
 * Builds a fixed table of five league series in code, with ids 9001 to 9005, and serves it through
 * static lookups. Each series holds an ordered list of maps, per-map AI settings, per-map spawn
 * weights and one series award. Init fills a single static list, and the three getters only read
 * that list, so Init has to run before any of them. Series are chained by targetMapSeriesId from
 * 9001 through 9005, and the last one points to 0, which matches no id. Callers receive the live
 * list and the same objects it holds, so any change they make is seen by every later lookup.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The class is not static itself, but every member is static, so all callers share one table and
/// an instance gives access to nothing extra.
/// </summary>
public class MapSeriesManager 
{
    /// <summary>
    /// This is the one shared table, and it is null until Init runs. Its order matters because
    /// GetIndex returns positions in it. For the five entries built here, the position equals
    /// mapchapter minus one: 9001 sits at 0 with chapter 1, and 9005 sits at 4 with chapter 5. Each
    /// call to Init replaces the list with a new list of new objects.
    /// </summary>
    private static List<MapSeriesData> mapSeriesDatas;

    /// <summary>
    /// Builds the whole table from values written inline, with nothing loaded or checked from
    /// outside. Calling it again discards the old list, so references held from earlier calls are
    /// no longer in the table. Several values are the same on every map here: mode is Knockout,
    /// sceneName is "Knockout", unlockedCost is 0, and victoryLeague equals
    /// knockoutCrazyPlayerCount. Every series also has unlockedCost 0 and an identical 46-entry
    /// goldTable, and within a series every map shares one mapName.
    /// </summary>
    public static void Init()
    {
        // Series are listed in chapter order 1 to 5, which is also the order their
        // targetMapSeriesId links follow. Map counts grow by one per series: 3, 4, 5, 6 and 7. In
        // each series the award equipmentTable has as many entries as the series has maps, from
        // {0, 0, 0} for three maps to seven 2s for seven maps. goldTable runs from 50 to 500 in
        // steps of 10, so entry i is 50 + 10 * i. For example, index 0 gives 50, index 5 gives
        // 100, and index 45 gives 500, which is the last entry.
        mapSeriesDatas = new List<MapSeriesData>()
        {
            //青铜
            new MapSeriesData
            {
                // Series 9001 is chapter 1 and points on to 9002. Its three maps are the only ones
                // in the table whose aICheating timer, value, addHpTimer and addHpValue are all 0.
                // Only their equipmentTable differs: {2}, then {3}, then {3, 1}. Player counts
                // rise 12, 14, 15. In all three maps the first spawn-weight entry is 0, and the
                // sixth entry is non-zero (5) only on the third map.
                id = 9001,
                mapchapter = 1,
                name = "青铜联赛",
                unlockedCost = 0,

                maps = new List<MapData>
                {
                    new MapData()
                    {
                        // Map ids restart at 1 in every series, so a map is identified only by its
                        // series plus its id. In every map, mapIndex is the id minus 1 and also
                        // equals the map's position in its series' maps list.
                        // RandomCreatePlayerWeight takes two six-entry lists, and the second list
                        // is always 0 to 5 in order. In this series the first list sums to 100 for
                        // each map: 0 + 30 + 20 + 45 + 5 + 0 here.
                        id = 1,
                        mapIndex = 0,
                        mode = GameMode.Knockout,
                        playerCount = 12,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 0,
                            value = 0,
                            equipmentTable = new List<int> {2},
                            addHpTimer = 0,
                            addHpValue = 0,
                        },
                        victoryLeague = 6,
                        knockoutCrazyPlayerCount = 6,
                        mapName = ":天空岛",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){0, 30, 20, 45, 5, 0}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                    new MapData()
                    {
                        id = 2,
                        mapIndex = 1,
                        mode = GameMode.Knockout,
                        playerCount = 14,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 0,
                            value = 0,
                            equipmentTable = new List<int> {3},
                            addHpTimer = 0,
                            addHpValue = 0,
                        },
                        victoryLeague = 6,
                        knockoutCrazyPlayerCount = 6,
                        mapName = ":天空岛",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){0, 30, 20, 40, 10, 0}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                    new MapData()
                    {
                        id = 3,
                        mapIndex = 2,
                        mode = GameMode.Knockout,
                        playerCount = 15,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 0,
                            value = 0,
                            equipmentTable = new List<int> {3, 1},
                            addHpTimer = 0,
                            addHpValue = 0,
                        },
                        victoryLeague = 6,
                        knockoutCrazyPlayerCount = 6,
                        mapName = ":天空岛",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){0, 30, 20, 35, 10, 5}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                },
                award = new Award()
                {
                    goldTable = new List<int>()
                    {50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 150, 160, 170, 180, 190,                          
                    200, 210, 220, 230, 240, 250, 260, 270, 280, 290, 300, 310, 320, 330, 340, 
                    350, 360, 370, 380, 390, 400, 410, 420, 430, 440, 450, 460, 470, 480, 490, 
                    500},
                    equipmentTable = new List<int>() {0, 0, 0},
                },

                targetMapSeriesId = 9002,
            }, 
            //白银
            new MapSeriesData
            {
                id = 9002,
                mapchapter = 2,
                name = "白银联赛",
                unlockedCost = 0,

                maps = new List<MapData>
                {
                    new MapData()
                    {
                        // All four maps in series 9002 use aICheating timer 16, value 1,
                        // addHpTimer 30 and addHpValue 1. Their equipmentTable goes {6, 3}, {9,
                        // 3}, {12, 3}, then {15, 6, 2}, and player counts go 15, 16, 18, 20. Map 4
                        // is the first map in the table whose first spawn-weight entry is non-zero
                        // (10). The award equipmentTable holds four 1s, one per map, and
                        // targetMapSeriesId leads to 9003.
                        id = 1,
                        mapIndex = 0,
                        mode = GameMode.Knockout,
                        playerCount = 15,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 16,
                            value = 1,
                            equipmentTable = new List<int> {6, 3},
                            addHpTimer = 30,
                            addHpValue = 1,
                        },
                        victoryLeague = 6,
                        knockoutCrazyPlayerCount = 6,
                        mapName = ":沙漠",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){0, 30, 20, 35, 10, 5}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                                        new MapData()
                    {
                        id = 2,
                        mapIndex = 1,
                        mode = GameMode.Knockout,
                        playerCount = 16,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 16,
                            value = 1,
                            equipmentTable = new List<int> {9, 3},
                            addHpTimer = 30,
                            addHpValue = 1,
                        },
                        victoryLeague = 6,
                        knockoutCrazyPlayerCount = 6,
                        mapName = ":沙漠",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){0, 25, 15, 25, 15, 10}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                                        new MapData()
                    {
                        id = 3,
                        mapIndex = 2,
                        mode = GameMode.Knockout,
                        playerCount = 18,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 16,
                            value = 1,
                            equipmentTable = new List<int> {12, 3},
                            addHpTimer = 30,
                            addHpValue = 1,
                        },
                        victoryLeague = 6,
                        knockoutCrazyPlayerCount = 6,
                        mapName = ":沙漠",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){0, 25, 15, 25, 15, 10}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                                        new MapData()
                    {
                        id = 4,
                        mapIndex = 3,
                        mode = GameMode.Knockout,
                        playerCount = 20,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 16,
                            value = 1,
                            equipmentTable = new List<int> {15, 6, 2},
                            addHpTimer = 30,
                            addHpValue = 1,
                        },
                        victoryLeague = 6,
                        knockoutCrazyPlayerCount = 6,
                        mapName = ":沙漠",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){10, 15, 15, 25, 15, 10}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                },
                award = new Award()
                {
                    goldTable = new List<int>()
                    {50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 150, 160, 170, 180, 190,                          
                    200, 210, 220, 230, 240, 250, 260, 270, 280, 290, 300, 310, 320, 330, 340, 
                    350, 360, 370, 380, 390, 400, 410, 420, 430, 440, 450, 460, 470, 480, 490, 
                    500},
                    equipmentTable = new List<int>() {1, 1, 1, 1},
                },

                targetMapSeriesId = 9003,
            }, 
            //黄金
            new MapSeriesData
            {
                id = 9003,
                mapchapter = 3,
                name = "黄金联赛",
                unlockedCost = 0,

                maps = new List<MapData>
                {
                    new MapData()
                    {
                        // Series 9003 drops timer to 12, keeps value 1 and addHpTimer 30, and sets
                        // victoryLeague and knockoutCrazyPlayerCount to 5 on all five maps. All
                        // five maps share the spawn list {10, 20, 15, 25, 15, 15} and one mapName.
                        // They differ only in id and mapIndex, playerCount (18, 18, 20, 20, 22)
                        // and aICheating equipmentTable, which rises from {15, 8, 3} through {20,
                        // 10, 5}, {20, 20, 5} and {30, 20, 10} to {30, 20, 20}.
                        id = 1,
                        mapIndex = 0,
                        mode = GameMode.Knockout,
                        playerCount = 18,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 12,
                            value = 1,
                            equipmentTable = new List<int> {15, 8, 3},
                            addHpTimer = 30,
                            addHpValue = 1,
                        },
                        victoryLeague = 5,
                        knockoutCrazyPlayerCount = 5,
                        mapName = ":雪山",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){10, 20, 15, 25, 15, 15}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                    new MapData()
                    {
                        id = 2,
                        mapIndex = 1,
                        mode = GameMode.Knockout,
                        playerCount = 18,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 12,
                            value = 1,
                            equipmentTable = new List<int> {20, 10, 5},
                            addHpTimer = 30,
                            addHpValue = 1,
                        },
                        victoryLeague = 5,
                        knockoutCrazyPlayerCount = 5,
                        mapName = ":雪山",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){10, 20, 15, 25, 15, 15}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                                        new MapData()
                    {
                        id = 3,
                        mapIndex = 2,
                        mode = GameMode.Knockout,
                        playerCount = 20,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 12,
                            value = 1,
                            equipmentTable = new List<int> {20, 20, 5},
                            addHpTimer = 30,
                            addHpValue = 1,
                        },
                        victoryLeague = 5,
                        knockoutCrazyPlayerCount = 5,
                        mapName = ":雪山",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){10, 20, 15, 25, 15, 15}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                                        new MapData()
                    {
                        id = 4,
                        mapIndex = 3,
                        mode = GameMode.Knockout,
                        playerCount = 20,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 12,
                            value = 1,
                            equipmentTable = new List<int> {30, 20, 10},
                            addHpTimer = 30,
                            addHpValue = 1,
                        },
                        victoryLeague = 5,
                        knockoutCrazyPlayerCount = 5,
                        mapName = ":雪山",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){10, 20, 15, 25, 15, 15}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                                        new MapData()
                    {
                        id = 5,
                        mapIndex = 4,
                        mode = GameMode.Knockout,
                        playerCount = 22,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 12,
                            value = 1,
                            equipmentTable = new List<int> {30, 20, 20},
                            addHpTimer = 30,
                            addHpValue = 1,
                        },
                        victoryLeague = 5,
                        knockoutCrazyPlayerCount = 5,
                        mapName = ":雪山",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){10, 20, 15, 25, 15, 15}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                },
                award = new Award()
                {
                    goldTable = new List<int>()
                    {50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 150, 160, 170, 180, 190,                          
                    200, 210, 220, 230, 240, 250, 260, 270, 280, 290, 300, 310, 320, 330, 340, 
                    350, 360, 370, 380, 390, 400, 410, 420, 430, 440, 450, 460, 470, 480, 490, 
                    500},
                    equipmentTable = new List<int>() {1, 1, 1, 1, 1},
                },

                targetMapSeriesId = 9004,
            },
             //钻石
            new MapSeriesData
            {
                id = 9004,
                mapchapter = 4,
                name = "钻石联赛",
                unlockedCost = 0,

                maps = new List<MapData>
                {
                    new MapData()
                    {
                        // Series 9004 keeps timer 12 but raises value to 2 and lowers addHpTimer
                        // to 24. It is the only series whose victoryLeague changes between maps: 5
                        // on map 1, 4 on maps 2 to 5, and 3 on map 6, with
                        // knockoutCrazyPlayerCount following the same steps. Player counts go 20,
                        // 20, 20, 22, 22, 24. equipmentTable climbs from {30, 20, 20} to {50, 50,
                        // 50}, and every map uses the spawn list {15, 15, 20, 15, 20, 15}.
                        id = 1,
                        mapIndex = 0,
                        mode = GameMode.Knockout,
                        playerCount = 20,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 12,
                            value = 2,
                            equipmentTable = new List<int> {30, 20, 20},
                            addHpTimer = 24,
                            addHpValue = 1,
                        },
                        victoryLeague = 5,
                        knockoutCrazyPlayerCount = 5,
                        mapName = ":樱花巨石",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){15, 15, 20, 15, 20, 15}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                    new MapData()
                    {
                        id = 2,
                        mapIndex = 1,
                        mode = GameMode.Knockout,
                        playerCount = 20,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 12,
                            value = 2,
                            equipmentTable = new List<int> {40, 30, 20},
                            addHpTimer = 24,
                            addHpValue = 1,
                        },
                        victoryLeague = 4,
                        knockoutCrazyPlayerCount = 4,
                        mapName = ":樱花巨石",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){15, 15, 20, 15, 20, 15}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                    new MapData()
                    {
                        id = 3,
                        mapIndex = 2,
                        mode = GameMode.Knockout,
                        playerCount = 20,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 12,
                            value = 2,
                            equipmentTable = new List<int> {40, 30, 20},
                            addHpTimer = 24,
                            addHpValue = 1,
                        },
                        victoryLeague = 4,
                        knockoutCrazyPlayerCount = 4,
                        mapName = ":樱花巨石",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){15, 15, 20, 15, 20, 15}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                    new MapData()
                    {
                        id = 4,
                        mapIndex = 3,
                        mode = GameMode.Knockout,
                        playerCount = 22,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 12,
                            value = 2,
                            equipmentTable = new List<int> {40, 30, 30},
                            addHpTimer = 24,
                            addHpValue = 1,
                        },
                        victoryLeague = 4,
                        knockoutCrazyPlayerCount = 4,
                        mapName = ":樱花巨石",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){15, 15, 20, 15, 20, 15}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                    new MapData()
                    {
                        id = 5,
                        mapIndex = 4,
                        mode = GameMode.Knockout,
                        playerCount = 22,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 12,
                            value = 2,
                            equipmentTable = new List<int> {50, 40, 40},
                            addHpTimer = 24,
                            addHpValue = 1,
                        },
                        victoryLeague = 4,
                        knockoutCrazyPlayerCount = 4,
                        mapName = ":樱花巨石",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){15, 15, 20, 15, 20, 15}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                                        new MapData()
                    {
                        id = 6,
                        mapIndex = 5,
                        mode = GameMode.Knockout,
                        playerCount = 24,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 12,
                            value = 2,
                            equipmentTable = new List<int> {50, 50, 50},
                            addHpTimer = 24,
                            addHpValue = 1,
                        },
                        victoryLeague = 3,
                        knockoutCrazyPlayerCount = 3,
                        mapName = ":樱花巨石",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){15, 15, 20, 15, 20, 15}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                },
                award = new Award()
                {
                    goldTable = new List<int>()
                    {50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 150, 160, 170, 180, 190,                          
                    200, 210, 220, 230, 240, 250, 260, 270, 280, 290, 300, 310, 320, 330, 340, 
                    350, 360, 370, 380, 390, 400, 410, 420, 430, 440, 450, 460, 470, 480, 490, 
                    500},
                    equipmentTable = new List<int>() {2, 2, 2, 2, 2, 2},
                },

                targetMapSeriesId = 9005,
            },
             //王者
            new MapSeriesData
            {
                id = 9005,
                mapchapter = 5,
                name = "王者联赛",
                unlockedCost = 0,

                maps = new List<MapData>
                {
                    new MapData()
                    {
                        // Series 9005 is last in the chain, and its targetMapSeriesId of 0 finds
                        // nothing through GetMapSeriesDataById. All seven maps use timer 10, value
                        // 2, addHpTimer 24 and victoryLeague 3. playerCount is 25 on maps 1 to 5
                        // and 30 on maps 6 and 7, which is the largest in the table.
                        // equipmentTable goes {50, 50, 50} three times, {50, 50, 70} twice, then
                        // {50, 70, 70} and {50, 70, 100}.
                        id = 1,
                        mapIndex = 0,
                        mode = GameMode.Knockout,
                        playerCount = 25,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 10,
                            value = 2,
                            equipmentTable = new List<int> {50, 50, 50},
                            addHpTimer = 24,
                            addHpValue = 1,
                        },
                        victoryLeague = 3,
                        knockoutCrazyPlayerCount = 3,
                        mapName = ":火山",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){20, 15, 15, 10, 20, 20}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                    new MapData()
                    {
                        id = 2,
                        mapIndex = 1,
                        mode = GameMode.Knockout,
                        playerCount = 25,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 10,
                            value = 2,
                            equipmentTable = new List<int> {50, 50, 50},
                            addHpTimer = 24,
                            addHpValue = 1,
                        },
                        victoryLeague = 3,
                        knockoutCrazyPlayerCount = 3,
                        mapName = ":火山",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){20, 15, 15, 10, 20, 20}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                                        new MapData()
                    {
                        id = 3,
                        mapIndex = 2,
                        mode = GameMode.Knockout,
                        playerCount = 25,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 10,
                            value = 2,
                            equipmentTable = new List<int> {50, 50, 50},
                            addHpTimer = 24,
                            addHpValue = 1,
                        },
                        victoryLeague = 3,
                        knockoutCrazyPlayerCount = 3,
                        mapName = ":火山",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){20, 15, 15, 10, 20, 20}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                                        new MapData()
                    {
                        id = 4,
                        mapIndex = 3,
                        mode = GameMode.Knockout,
                        playerCount = 25,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 10,
                            value = 2,
                            equipmentTable = new List<int> {50, 50, 70},
                            addHpTimer = 24,
                            addHpValue = 1,
                        },
                        victoryLeague = 3,
                        knockoutCrazyPlayerCount = 3,
                        mapName = ":火山",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){20, 15, 15, 10, 20, 20}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                                        new MapData()
                    {
                        id = 5,
                        mapIndex = 4,
                        mode = GameMode.Knockout,
                        playerCount = 25,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 10,
                            value = 2,
                            equipmentTable = new List<int> {50, 50, 70},
                            addHpTimer = 24,
                            addHpValue = 1,
                        },
                        victoryLeague = 3,
                        knockoutCrazyPlayerCount = 3,
                        mapName = ":火山",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){20, 15, 15, 10, 20, 20}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                                        new MapData()
                    {
                        id = 6,
                        mapIndex = 5,
                        mode = GameMode.Knockout,
                        playerCount = 30,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 10,
                            value = 2,
                            equipmentTable = new List<int> {50, 70, 70},
                            addHpTimer = 24,
                            addHpValue = 1,
                        },
                        victoryLeague = 3,
                        knockoutCrazyPlayerCount = 3,
                        mapName = ":火山",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){20, 15, 15, 10, 20, 20}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                                        new MapData()
                    {
                        id = 7,
                        mapIndex = 6,
                        mode = GameMode.Knockout,
                        playerCount = 30,
                        sceneName = "Knockout",
                        unlockedCost = 0,
                        aICheating = new AICheating
                        {
                            timer = 10,
                            value = 2,
                            equipmentTable = new List<int> {50, 70, 100},
                            addHpTimer = 24,
                            addHpValue = 1,
                        },
                        victoryLeague = 3,
                        knockoutCrazyPlayerCount = 3,
                        mapName = ":火山",
                        RandomCreatePlayerWeight = new RandomHelper.Weight<int>
                        (new List<int>(){20, 15, 15, 10, 20, 20}, new List<int>(){0, 1, 2, 3, 4, 5}),
                    },
                },
                award = new Award()
                {
                    goldTable = new List<int>()
                    {50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 150, 160, 170, 180, 190,                          
                    200, 210, 220, 230, 240, 250, 260, 270, 280, 290, 300, 310, 320, 330, 340, 
                    350, 360, 370, 380, 390, 400, 410, 420, 430, 440, 450, 460, 470, 480, 490, 
                    500},
                    equipmentTable = new List<int>() {2, 2, 2, 2, 2, 2, 2},
                },

                targetMapSeriesId = 0,
            },
        };
    }

    /// <summary>
    /// Returns the stored list itself, not a copy. Adding, removing or reordering entries through
    /// it changes what GetMapSeriesDataById finds and the index GetIndex reports for each entry. It
    /// returns null if Init has not run.
    /// </summary>
    public static List<MapSeriesData> GetMapSeriesDatas()
    {
        // The five series come back in chapter order only as long as no caller has reordered this
        // same list.
        return mapSeriesDatas;
    }
    /// <summary>
    /// Does a linear scan by series id over the table. Ids here are unique, so the first match is
    /// the only one; for example, 9003 gives the third entry. An id not in the table yields
    /// default(MapSeriesData), which is null if MapSeriesData is a class. Examples are 0, taken
    /// from the last series' targetMapSeriesId, or a map id such as 1. Callers following
    /// targetMapSeriesId need to check the result before using it.
    /// </summary>
    public static MapSeriesData GetMapSeriesDataById(int id)
    {
        // FirstOrDefault throws ArgumentNullException on a null source, so calling this before
        // Init fails instead of returning a default.
        return mapSeriesDatas.FirstOrDefault(x => (x.id == id));
    }
    /// <summary>
    /// Returns the zero-based position of an entry in the table, or -1 if it is not there. For the
    /// entries as built, 9001 gives 0 and 9005 gives 4, one less than their mapchapter.
    /// </summary>
    public static int GetIndex(MapSeriesData data)
    {
        // List.IndexOf compares with EqualityComparer<MapSeriesData>.Default. For a class with no
        // Equals override, that is reference equality, so only an object taken from the current
        // list is found, and one kept from before a repeated Init gives -1. Before Init the list
        // is null, and this call throws NullReferenceException.
        return mapSeriesDatas.IndexOf(data);
    }
}
