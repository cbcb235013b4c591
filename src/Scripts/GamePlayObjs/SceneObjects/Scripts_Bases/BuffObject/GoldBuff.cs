/*
 * Replaces the buff pickup with score or experience that depends on the game mode, without
 * granting a timed buff. In PointRace it adds score and refreshes the ranking, and only ally 1
 * gets sound and UI feedback. In Knockout it plays the sound and reports exp, and in every mode
 * the coin is recycled.
 */
using UnityEngine;

public class GoldBuff : BuffObject
{
    public enum GoldType
    {
        Big,Small
    }
    [Header("可旋转")]
    public float rotateSpeed = 2;
    [Header("积分增量")]
    public int score;
    [Header("经验增量")]
    public int exp;
    public GoldType goldType;
    /// <summary>
    /// Does not call the base, so no GetBuff and no target clearing happen here.
    /// </summary>
    protected override void OnSceneObjectCollision(SceneObject sender, SceneObjectArgs e)
    {
        if (e.sceneObject is PlayerAPRRoot)
        {
            PlayerAPRRoot player = e.sceneObject as PlayerAPRRoot;
            PlayerData data = player.playerObject.GetPlayerData();
            if (GameController.instance.GameMode == GameMode.PointRace)
            {
                data.totalScore += score;
                RealTimeRankingView.instance.UpdateRanking();
                if (data.ally == 1)
                {
                    // 金币音效
                    GameController.instance.audioManager.Play("GetGold", 1);
                    
                    GetPropsView.instance.ShowGetGoldImage(goldType, PointRaceScene.instance.IsCraze);
                    PointRaceView.instance.OnScore();
                }
            } 
            else if(GameController.instance.GameMode == GameMode.Knockout)
            {
                GameController.instance.audioManager.Play("GetGold", 1);
                // Experience is passed through the event; this class does not change data
                // directly.
                data.onGetGold?.Invoke(data, exp);
            }

            SceneObjectPool<BuffObjectPool, BuffObject>.Instance.Recycle(this);
        }
    }

    protected override void Update()
    {
        base.Update();
        
        if (GameController.instance && GameController.instance.GameMode == GameMode.Knockout)
        {
            // Rotates by rotateSpeed degrees per frame, so 2 at 60 frames per second is 120
            // degrees per second.
            transform.RotateAround(transform.position, Vector3.up, rotateSpeed);
        }
    }
}
