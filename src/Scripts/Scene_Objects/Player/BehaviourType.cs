/// <summary>
/// An enum with one value, Search.
/// </summary>
public enum BehaviourType
{
    Search,
}
