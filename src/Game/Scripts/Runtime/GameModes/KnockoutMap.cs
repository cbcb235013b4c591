/*
 * Runs a knockout map whose floor blocks drop away in timed waves. Start puts every group block
 * plus mainHex into blockList, each with a revive cooldown. Each frame, BlocksFall sends chosen
 * blocks to Twinkle and removes them from blockList. GetRandomRevivePlayerPos and IsPositionSafe
 * both read blockList, so a block stops counting as ground once its wave picks it.
 */
using System.Collections.Generic;
using UnityEngine;
using Utils;

public class KnockoutMap : GameMap
{
    float mapBlockStartTimer;

    public List<Map.MapBlockGroup> mapBlockGroups;

    private readonly List<HexagonBlock> blockList = new List<HexagonBlock>();
    private readonly Dictionary<HexagonBlock, float> blockReviveTimer = new Dictionary<HexagonBlock, float>();
    protected override void Start()
    {
        base.Start();
        foreach (var group in mapBlockGroups)
        {
            foreach (var block in group.blocks)
            {
                blockList.Add(block);
                blockReviveTimer[block] = 0f;
            }
        }
        // mainHex can be a revive spot, but it belongs to no group, so BlocksFall never picks it.
        blockList.Add(mainHex);
        blockReviveTimer[mainHex] = 0f;
        foreach (var group in mapBlockGroups)
        {
            // This runs after blockList is filled, so it affects only the order BlocksFall walks
            // each group.
            Utils.Tools.Shuffle(group.blocks, 100);
        }
        ShowOpeningObstacle(openingPropsShowPoints);
    }

    protected override void Update()
    {
        BlocksFall();
        // Cooldowns keep ticking after the game ends and may go negative; any value at or below
        // zero counts as free.
        foreach (var block in blockList)
        {
            if (blockReviveTimer.ContainsKey(block))
                blockReviveTimer[block] -= Time.deltaTime;
        }

        if (GameSceneController.instance.CurrentGameState == GameState.End)
        {
            return;
        }

        ShowProps();
    }

    private void BlocksFall()
    {
        mapBlockStartTimer += Time.deltaTime;
        foreach (var group in mapBlockGroups)
        {
            if (group.fixTime > mapBlockStartTimer)
            {
                continue;
            }
            group.fallTimeInterval += Time.deltaTime;
            if (group.fallTimeInterval >= group.fallTimer)
            {
                // Subtracting keeps the overshoot: with fallTimer 3, an interval of 3.02 leaves
                // 0.02 toward the next wave.
                group.fallTimeInterval -= group.fallTimer;
                group.fallLoopCount++;
                // fallLoopCount keeps growing, but only the first fallLoops waves drop blocks.
                if (group.fallLoopCount <= group.fallLoops)
                {
                    int currentFallCount = 0;
                    foreach (var hexBlock in group.blocks)
                    {
                        if (!hexBlock.isAutoFall)
                        {
                            hexBlock.Twinkle();
                            blockList.Remove(hexBlock);
                            currentFallCount++;
                            if (currentFallCount >= group.fallAmount)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    public override Vector3 GetRandomRevivePlayerPos()
    {
        Tools.Shuffle(blockList, 3);
        foreach (var block in blockList)
        {
            if (!block.isAutoFall && !block.IsTwinkleing)
            {
                if (blockReviveTimer[block] > 0)
                {
                    continue;
                }
                var randomPos = block.Mesh.bounds.center;
                // The chosen block is held for one second, so two revives close together land on
                // different blocks.
                blockReviveTimer[block] = 1f;
                return new Vector3(randomPos.x + 2f, randomPos.y + 20f, randomPos.z + 2f);
            }
        }
        Vector3 mainPos = mainHex.Mesh.bounds.center;
        return new Vector3(mainPos.x + 2f, mainPos.y + 20f, mainPos.z + 2f);
    }
    public override bool IsPositionSafe(Vector3 target)
    {
        foreach(var block in blockList)
        {
            if (!block.isAutoFall && !block.IsTwinkleing)
            {
                // Moving the target to the block's centre height leaves only x and z to decide
                // containment in the axis-aligned renderer bounds.
                Vector3 vec3Y = new Vector3(target.x, block.Mesh.bounds.center.y, target.z);
                if (block.Mesh.bounds.Contains(vec3Y))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
