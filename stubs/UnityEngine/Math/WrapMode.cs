// Stand-in for UnityEngine's WrapMode (no Unity on .NET): what an AnimationCurve does before its first key and after its last.
namespace UnityEngine
{
    public enum WrapMode
    {
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }
}
