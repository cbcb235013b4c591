/*
 * Pins UI images over objects in the world. Word converts a transform's world position to a screen
 * point with the main camera and adds an offset. The rank helpers activate the champion, runner-up
 * or third-place image before positioning it, while the "you" image is only moved.
 */
using UnityEngine;
using UnityEngine.UI;

public class WordView : MonoBehaviour
{
    public static WordView instance;
    public Image youImage;
    public Image championImg;
    public Image runnerUpImg;
    public Image thirdWinnerImg;

    void Awake()
    {
        instance = this;
    }
    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// The offset is added in screen pixels. For example, a screen point of (400, 300, 10) plus (0,
    /// 50, 0) gives (400, 350, 10), with z keeping the distance from the camera.
    /// </summary>
    public void Word(Transform trans, Vector3 offset, Image image)
    {
        Vector3 pos = Camera.main.WorldToScreenPoint(trans.position);
        image.transform.position = pos + offset;
    }
    /// <summary>
    /// Unlike the ranked helpers, this one does not activate its image, so it must already be
    /// visible to be seen.
    /// </summary>
    public void WordYou(Transform trans, Vector3 offset)
    {
        Word(trans,offset, youImage);
    }
    public void WordChampion(Transform trans, Vector3 offset)
    {
        championImg.gameObject.SetActive(true);
        Word(trans, offset, championImg);
    }
    public void WordRunnerUp(Transform trans, Vector3 offset)
    {
        runnerUpImg.gameObject.SetActive(true);
        Word(trans, offset, runnerUpImg);
    }
    public void WordThirdWinner(Transform trans, Vector3 offset)
    {
        thirdWinnerImg.gameObject.SetActive(true);
        Word(trans, offset, thirdWinnerImg);
    }
    /// <summary>
    /// Ranks are zero-based: 0 is champion, 1 runner-up and 2 third. Any other rank shows nothing.
    /// </summary>
    public void WordPlayerOfRank(int rank, Transform trans, Vector3 offset)
    {
        switch (rank)
        {
            default:
                break;
            case 0:
                WordChampion(trans, offset);
                break;
            case 1:
                WordRunnerUp(trans, offset);
                break;
            case 2:
                WordThirdWinner(trans, offset);
                break;
        }
    }
}
