/*
 * Queues kill-feedback images and shows them one at a time. Show enqueues the image for a slot
 * along with the struck player's rank, and during the Fight phase also shows a multiplier sprite.
 * Update shows the head of the queue for showTimer seconds, then dequeues it and calls
 * PointRaceView. In Fight it calls OnKillTheFirstThreeScore when the rank is 2 or less and OnScore
 * otherwise; outside Fight it always calls OnScore.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KillFeedbackView : MonoBehaviour
{
    public static KillFeedbackView instance;
    public List<Image> killFeedbackImages;
    public List<Image> killFeedbackMultipleImages;
    public List<Sprite> resources;
    /// <summary>
    /// Positions in a run of shown images at which the image is drawn opaque; every other image in
    /// the run is fully transparent.
    /// </summary>
    public List<int> extraKiilFeedbackCounts;
    private Image currentImage;
    private List<Image> show;
    private List<int> beStruckRanks;
    public float showTimer = 2.0f;
    public float otherShowTimer = 0.5f;

    private float timer;
    private float originShowTimer;
    private int showIndex;
    /// <summary>
    /// True while the head of the queue is new and its visibility still has to be decided; set
    /// again after each dequeue.
    /// </summary>
    bool isCount = true;

    private void Awake()
    {
        instance = this;
        show = new List<Image>();
        beStruckRanks = new List<int>();
        originShowTimer = showTimer;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void Show(int index, int multiple, int beStruckRank)
    {
        if (PointRaceScene.instance.pointRaceScenePhase == PointRaceScenePhase.Fight && multiple >= 1)
        {
            // A multiple of 1 uses resources[0] and 2 uses resources[1]. Outside Fight, or with a
            // multiple of 0 or less, the multiplier image is hidden.
            killFeedbackMultipleImages[index].sprite = resources[multiple - 1]; //倍数+1，加载对应的图片
            killFeedbackMultipleImages[index].SetNativeSize();
            killFeedbackMultipleImages[index].gameObject.SetActive(true);
        }
        else
        {
            killFeedbackMultipleImages[index].gameObject.SetActive(false);
        }

        show.Add(killFeedbackImages[index]);
        beStruckRanks.Add(beStruckRank);
    }

    public void UpdatePos(Transform trans, Vector3 offset)
    {
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(trans.position);
        if (currentImage)
        {
            currentImage.transform.position = screenPoint + offset;
        }
    }

    private void Update()
    {
        if (show.Count > 0)
        {
            currentImage = show[0];
            currentImage.gameObject.SetActive(true);
            timer += Time.deltaTime;

            var standRank = beStruckRanks[0];

            if (isCount) {//如果进入发奖的模式
                // showIndex counts the images shown since the queue was last empty. Example: with
                // extraKiilFeedbackCounts {3, 5}, the 3rd and 5th images are opaque and the rest
                // transparent.
                showIndex++;//第几个发奖的土豆
                currentImage.color = new Color(1, 1, 1, 0f); //把该土豆设为透明
                foreach(var i in extraKiilFeedbackCounts) {  //展示关键的土豆统计
                    Debug.Log(showIndex);
                    if (i == showIndex) { //到关键的土豆统计时让他显示
                        currentImage.color =new Color(1,1,1,1);//设为不透明
                        break;
                    }
                }
                isCount = false;

            }

            if (timer >= showTimer)
            {
                currentImage.gameObject.SetActive(false);
                show.RemoveAt(0);
                beStruckRanks.RemoveAt(0);
                timer = 0.0f;
                isCount = true;
                if (PointRaceScene.instance.pointRaceScenePhase == PointRaceScenePhase.Fight)
                {
                    if (standRank <= 2)
                    {
                        PointRaceView.instance.OnKillTheFirstThreeScore();
                    }
                    else
                    {
                        PointRaceView.instance.OnScore();
                    }
                }
                else
                {
                    PointRaceView.instance.OnScore();
                }
                // After the removal, if more than one entry is still queued, the next image uses
                // the shorter otherShowTimer. With one entry or none left, the original duration
                // is restored.
                if (show.Count > 1)
                {
                    showTimer = otherShowTimer;
                }
                else
                {
                    showTimer = originShowTimer;
                }
            }        
        }
        else
        {
            // Resetting here restarts the count, so the next run's images are matched against
            // extraKiilFeedbackCounts from 1.
            showIndex = 0;
        }
    }
}
