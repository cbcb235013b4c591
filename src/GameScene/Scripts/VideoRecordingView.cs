/*
 * Prepares a video-recording point race. Start sets the mode, a random map ID and the recording
 * flag, and Update shows whole elapsed seconds before loading the PointRace scene after two
 * seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class VideoRecordingView : MonoBehaviour
{
    public Text timerTxt;
    float timer;
    List<int> ids = new List<int> { 1002, 1003, 1004 };
    bool isLoadScene;

    private void Start()
    {
        Debug.Log("Vedio");
        GameController.instance.GameMode = GameMode.PointRace;
        // The integer Random.Range excludes its maximum, so the index is 0, 1 or 2 and one of the
        // three IDs is chosen.
        GameController.instance.ChooseModeID = ids[UnityEngine.Random.Range(0, ids.Count)];
        GameController.instance.IsVedioRecording = true;
    }

    private void Update()
    {
        if (!isLoadScene)
        {
            timer += Time.deltaTime;
            // Truncates the time, so 1.7 seconds displays as "1".
            timerTxt.text = ((int)timer).ToString();
            if (timer >= 2)
            {
                //加载地图
                SceneManager.LoadScene("PointRace");
                // Stops the timer and prevents the scene from being loaded again in later frames.
                isLoadScene = true;
            }
        }
    }

}
