/// <summary>
/// Kinds of letter effect; None is the only member.
/// </summary>
public enum LetterEffectType
{
    None
}
