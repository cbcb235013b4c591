// Stand-in for DOTween's (Demigiant) small types: the callback delegate, the ease, loop, path and rotate enums, ColorOptions.
namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutQuad,
        InCirc,
        OutCirc,
        InOutSine,
        InOutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum PathType
    {
        Linear,
        CatmullRom
    }

    public enum PathMode
    {
        Full3D
    }

    public enum RotateMode
    {
        Fast
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct ColorOptions
    {
    }
}
