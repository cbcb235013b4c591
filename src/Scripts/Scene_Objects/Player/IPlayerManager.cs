/*
 * A contract to list the players and to give a player's rank.
 */
using System.Collections.Generic;

public interface IPlayerManager
{
    List<PlayerData> GetPlayers();

    int GetPlayerRank(PlayerData data);
}
