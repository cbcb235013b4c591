/// <summary>
/// Two kinds of tutorial goal: Single and MultiSteps.
/// </summary>
public enum TutorialGoalType
{
    Single,
    MultiSteps,
}
