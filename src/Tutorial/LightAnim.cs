using DG.Tweening;
using UnityEngine;

public class LightAnim : MonoBehaviour
{
    // Start is called before the first frame update



    void Start()
    {
        transform.localScale = Vector3.zero;
        // Grows from zero to 0.5, then pulses between 0.5 and 0.55 forever.
        transform.DOScale(0.5f,1.8f).onComplete = () => {
            transform.DOScale(0.55f,1.3f).SetLoops(-1, LoopType.Yoyo);
        };
    }

    // Update is called once per frame
    void Update()
    {
        // Turns 0.1 degrees per frame, so 6 degrees per second at 60 fps.
        transform.RotateAround(this.transform.position, Vector3.forward, 0.1f);
    }
}
