/*
 * Picks one of the values at random, in proportion to its weight. GetRandomValue sums the positive
 * weights, rolls a number with GameRoll.Roll, then walks the lists and subtracts each weight until
 * the roll falls inside one. Weights and values are paired by index.
 */
using System.Collections.Generic;
using Utils;

public static class RandomHelper
{
    // values picked at random, each with the chance of its weight in the sum of the weights
    public class Weight<T>
    {
        private readonly List<int> weights;
        private readonly List<T> values;

        public Weight(List<int> weights, List<T> values)
        {
            this.weights = weights;
            this.values = values;
        }

        public T GetRandomValue()
        {
            int total = 0;
            for (int i = 0; i < weights.Count; i++)
            {
                if (weights[i] > 0)
                {
                    total += weights[i];
                }
            }
            // When no weight is positive, default(T) is returned without rolling.
            if (total <= 0)
            {
                return default;
            }

            // Example: weights 3, 0 and 5 give a total of 8. A roll of 4 passes the first value
            // (the roll drops to 1), skips the zero weight, and picks the third value.
            int roll = GameRoll.Roll(0, total);
            for (int i = 0; i < weights.Count; i++)
            {
                if (weights[i] <= 0)
                {
                    continue;
                }
                if (roll < weights[i])
                {
                    return values[i];
                }
                roll -= weights[i];
            }
            return default;
        }
    }
}
