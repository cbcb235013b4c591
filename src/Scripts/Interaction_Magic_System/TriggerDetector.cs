/*
 * Forwards each trigger enter, exit and stay to a single listener, passing itself as sender so the
 * listener can tell detectors apart. Events that arrive before SetListener is called are dropped.
 */
using UnityEngine;

public class TriggerDetector : MonoBehaviour
{
    // trigger listener
    private TriggerListener listener;
    public void SetListener(TriggerListener listener)
    {
        this.listener = listener;
    }
    protected virtual void OnTriggerEnter(Collider other)
    {
        if (listener != null) listener.Notify(this, other, TriggerEvent.enter);
    }
    protected virtual void OnTriggerExit(Collider other)
    {
        if (listener != null) listener.Notify(this, other, TriggerEvent.exit);
    }
    protected virtual void OnTriggerStay(Collider other)
    {
        if (listener != null) listener.Notify(this, other, TriggerEvent.stay);
    }
}
