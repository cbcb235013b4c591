/*
 * Each frame, writes the current map's ReachingCount over reachingMaxCount into standardTxt (for
 * example "3/10"); instance points to this view from Awake until OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MarathonView : MonoBehaviour
{
    public static MarathonView instance;//实例

    public Text standardTxt;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    void Update()
    {
        DisplayStandard();
    }

    void DisplayStandard()
    {
        standardTxt.text = GameController.instance.CurrentMap.ReachingCount + "/" + GameController.instance.CurrentMap.reachingMaxCount;
    }
}
