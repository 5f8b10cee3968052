/// <summary>
/// The path GetMovePath draws from a source to its target.
/// </summary>
public enum ParticleMoveType
{
    LeftUp,
    Circle
}
