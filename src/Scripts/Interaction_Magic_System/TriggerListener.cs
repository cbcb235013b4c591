/*
 * A TriggerDetector notifies its listeners of each collider's trigger contact and its kind.
 */
using UnityEngine;

public interface TriggerListener
{
    void Notify(TriggerDetector detector, Collider other, TriggerEvent eventType);
}
