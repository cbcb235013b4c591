/// <summary>
/// Level modifiers that ObjectProperty adds into power, weight and velocity totals.
/// </summary>
public class PropertyAttach
{
    public int PowerLevel;
    public int WeightLevel;
    public int VelocityLevel;
    public float EnergyCostReduce = 1;
}
