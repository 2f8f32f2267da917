// Stand-in for DOTween (DG.Tweening): the enums and delegate types the project names.

namespace DG.Tweening
{
    /// <summary>Easing curves; only the names the project uses.</summary>
    public enum Ease
    {
        Linear,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        OutCubic,
        InOutCubic,
        InOutQuart,
        InQuint,
        OutQuint,
        OutExpo,
        OutCirc,
        OutBack
    }

    /// <summary>How rotation tweens reach their end angles.</summary>
    public enum RotateMode
    {
        /// <summary>Each angle takes the shortest way (at most 180 degrees).</summary>
        Fast
    }

    /// <summary>Which frame callback advances a tween.</summary>
    public enum UpdateType
    {
        /// <summary>Advanced in Update (the default).</summary>
        Normal,
        /// <summary>Advanced in LateUpdate.</summary>
        Late
    }

    /// <summary>A callback with no arguments (OnStart, OnComplete, OnKill, AppendCallback).</summary>
    public delegate void TweenCallback();

    /// <summary>Reads the current value of a tweened property.</summary>
    public delegate T DOGetter<out T>();

    /// <summary>Writes a tweened property.</summary>
    public delegate void DOSetter<in T>(T value);
}
