/*
 * Carries a GameState as a read-only EventArgs payload for state-change events.
 */
using System;

public class GameStateChangedArgs : EventArgs
{
    public readonly GameState gameState;

    public GameStateChangedArgs(GameState gameState)
    {
        this.gameState = gameState;
    }
}
