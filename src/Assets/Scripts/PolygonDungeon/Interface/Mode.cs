/*
 * Two-value mode enum. Move is first, so it is the default value.
 */
namespace PolygonDungeon
{
    public enum Mode
    {
        Move,
        Around,
    }
}
