/*
 * Turns knockout experience into levels, with each level adding random stat points and recomputing
 * the energy cost factor.
 */
using System;
using Random = UnityEngine.Random;

public class KnockoutBonus : PropertyAttach
    {
        public int Ally;
        public bool AI;
        public int Level;
        public int Exp;
        public int ExpTotal;
        public Player.PlayerSkill PlayerSkill;
        public Action<KnockoutBonus, int> OnKnockoutBonusChange;
        public Action<int[], int, KnockoutBonus> OnKnockoutBonusLevelUp;
        public void AddExp(int exp)
        {
            Exp += exp;
            ExpTotal += exp;
            // Every 3 points is one level. For example, Exp 2 plus 5 gives 7, which makes two
            // level-ups and leaves Exp at 1. The change event fires once, after all level-ups.
            while (Exp >= 3)
            {
                Exp -= 3;
                Level++;
                LevelUp();
            }
            OnKnockoutBonusChange?.Invoke(this, exp);
        }

        public void LevelUp()
        {
            // Power always gets 1 point, and one more point goes to a random stat, so each level
            // grants 2 points.
            var array = new int[3];
            array[1] += 1;
            int i;
            for (i = 0; i < 1; ++i)
            {
                var j = Random.Range(0, 3);
                array[j] += 1;
            }
            WeightLevel += array[0];
            PowerLevel += array[1];
            VelocityLevel += array[2];
            // Recomputed rather than accumulated, as the skill base raised to Level. A base of 0.9
            // at level 3 would give 0.729.
            EnergyCostReduce = (float)Math.Pow(AI ? PlayerSkill.EnergyCostReduceAI : PlayerSkill.EnergyCostReduce, Level);
            OnKnockoutBonusLevelUp?.Invoke(array, Ally, this);
        }
    }
