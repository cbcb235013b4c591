public enum BehaviourType
{
    Search,
}
