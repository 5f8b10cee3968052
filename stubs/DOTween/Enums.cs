// Stand-in for DOTween's path and rotation options (no Unity on .NET): every path runs straight
// between its points.
namespace DG.Tweening
{
    public enum PathType { Linear }

    public enum PathMode { Full3D }

    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd = 3 }
}
