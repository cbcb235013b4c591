/*
 * Shows only the image in list at the given index and hides the rest. An index outside the list's
 * range, such as -1, hides every image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerReviveImage : MonoBehaviour
{
    public List<Image> list;

    /// <summary>
    /// 显示复活倒计时，按索引显示
    /// </summary>
    public void ShowReviveCountDownImage(int index)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (i == index)
            {
                list[i].gameObject.SetActive(true);
            }
            else
            {
                list[i].gameObject.SetActive(false);
            }
        }
    }
}
