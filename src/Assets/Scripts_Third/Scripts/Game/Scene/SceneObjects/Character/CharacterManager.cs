/*
 * Holds a fixed table of six playable character definitions and serves them by ID.
 * InitCharacterData must run first, because it builds the list and both getters read _characters,
 * which stays null until then. A lookup by ID returns the result of Clone on the matching entry.
 * GetCharacterData hands out the list itself, so edits made through that list change what later
 * lookups clone.
 */
using System.Collections.Generic;
using System.Linq;
using Utils;

public class CharacterManager : Singleton<CharacterManager>
{
    private List<ObjectProperty> _characters;

    public void InitCharacterData()
    {
        // Each call replaces the whole list, so entries changed through GetCharacterData go back
        // to these values.
        _characters = new List<ObjectProperty>();

        // GetCharacterData returns entries in list order, not ID order: Panda (1002) comes before
        // Dog (1001), and 1005 has no entry.
        _characters.Add(new ObjectProperty
        {
            ID                  = 1002,
            Name                = "Panda",
            PowerLevel          = 4,
            VelocityLevel       = 4,
            WeightLevel         = 6,
            UnlockCost          = 0,
            KillEnergyGain      = 0,
            EnergyRecover       = 1,
        });

        _characters.Add(new ObjectProperty
        {
            ID                  = 1001,
            Name                = "Dog",
            PowerLevel          = 6,
            VelocityLevel       = 5,
            WeightLevel         = 4,
            UnlockCost          = 30,
            KillEnergyGain      = 0,
            EnergyRecover       = 1,
        });

        _characters.Add(new ObjectProperty
        {
            ID                  = 1003,
            Name                = "Chick",
            PowerLevel          = 4,
            VelocityLevel       = 8,
            WeightLevel         = 3,
            UnlockCost          = 40,
            KillEnergyGain      = 0,
            EnergyRecover       = 1,
        });

        _characters.Add(new ObjectProperty
        {
            ID                  = 1004,
            Name                = "Monkey",
            PowerLevel          = 3,
            VelocityLevel       = 6,
            WeightLevel         = 4,
            UnlockCost          = 20,
            KillEnergyGain      = 0,
            EnergyRecover       = 1,
        });

        _characters.Add(new ObjectProperty
        {
            ID                  = 1006,
            Name                = "Hippo",
            PowerLevel          = 5,
            VelocityLevel       = 3,
            WeightLevel         = 7,
            UnlockCost          = 70,
            KillEnergyGain      = 0,
            EnergyRecover       = 1,
        });

        _characters.Add(new ObjectProperty
        {
            ID                  = 1007,
            Name                = "Unicorn",
            PowerLevel          = 5,
            VelocityLevel       = 7,
            WeightLevel         = 3,
            UnlockCost          = 120,
            KillEnergyGain      = 0,
            EnergyRecover       = 1
        });
    }

    public ObjectProperty GetCharacterDataById(int id)
    {
        // Takes the first entry with a matching ID. When none matches, for example ID 1005,
        // FirstOrDefault yields null, the null-conditional skips Clone, and the caller gets null.
        return _characters.FirstOrDefault(i => i.ID == id)?.Clone();
    }

    public List<ObjectProperty> GetCharacterData()
    {
        return _characters;
    }
}
