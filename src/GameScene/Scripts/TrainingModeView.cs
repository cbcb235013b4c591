/*
 * Loads the scene named by the option text chosen in the dropdown, then marks the GameController
 * as a training point race.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TrainingModeView : MonoBehaviour
{
    public Dropdown dropdown;

    void Awake()
    {
        dropdown.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnValueChanged(int index)
    {
        //加载场景
        var sceneName = dropdown.options[index].text;
        LoadScene(sceneName);
    }
    void LoadScene(string name)
    {
        try
        {
            SceneManager.LoadScene(name);
            // The flags are set on the GameController right after the load request, so they are in
            // place when the new scene starts running.
            GameController.instance.IsTraining = true;
            GameController.instance.GameMode = GameMode.PointRace;
        }
        catch (Exception)
        {
            // Any failure is rethrown as an ArgumentNullException that carries the scene name.
            throw new ArgumentNullException(name, "不存在名为<color=yellow>" + name + "</color>的场景.");
        }

    }
}
