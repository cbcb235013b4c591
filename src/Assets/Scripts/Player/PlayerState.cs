/*
 * Lists player states. Normal is first, so it is the enum's default value.
 */
namespace Player
{
    public enum PlayerState
    {
        Normal,
        Stun,
        SkillFocus,
    }
}
