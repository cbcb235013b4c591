/// <summary>
/// The three equipment kinds: hat, clothes and weapon.
/// </summary>
public enum EquipmentType
{
    Hat,
    Clothes,
    Weapon,
}
