/// <summary>
/// Which trigger contact a TriggerListener's Notify reports: enter, exit or stay.
/// </summary>
public enum TriggerEvent
{
    enter,
    exit,
    stay,
}
