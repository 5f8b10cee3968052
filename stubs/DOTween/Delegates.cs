// Stand-in for DOTween's getter and setter delegates of DOTween.To (no Unity on .NET).
namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

// The game names this namespace in a using directive; DOTween keeps its plugin options here.
namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
}
