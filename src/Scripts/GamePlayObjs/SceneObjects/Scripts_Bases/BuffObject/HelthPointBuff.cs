/*
 * Heals the player in Knockout mode, or gives experience when health is already at 3 or more, then
 * returns to the pool in every mode.
 */
using UnityEngine;

public class HelthPointBuff : BuffObject
{
    [Header("血量")]
    public int addHpValue = 1;
    [Header("经验")]
    public int addExpValue = 2;

    protected override void OnSceneObjectCollision(SceneObject sender, SceneObjectArgs e)
    {
        if (e.sceneObject is PlayerAPRRoot)
        {
            PlayerAPRRoot player = e.sceneObject as PlayerAPRRoot;
            PlayerData data = player.playerObject.GetPlayerData();
            if (GameController.instance.GameMode == GameMode.Knockout)
            {
                GameController.instance.audioManager.Play("GetGold", 1);
                // Example: health 2 with addHpValue 1 becomes 3, so the next pickup gives
                // experience instead.
                if (data.HelthPoint >= 3)
                {
                    data.onGetGold?.Invoke(data, addExpValue);
                }
                else
                {
                    data.HelthPoint += addHpValue;
                    data.onGetHP?.Invoke(data, addHpValue);
                }
            }
            // Recycled even outside Knockout, where it has no effect.
            SceneObjectPool<BuffObjectPool, BuffObject>.Instance.Recycle(this);
        }
    }
}
