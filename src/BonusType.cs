/// <summary>
/// A letter bonus carries the star bit too, so (type &amp; Letter) is Letter only for a letter bonus
/// and Star only for a star.
/// </summary>
[System.Flags]
public enum BonusType
{
    None = 0,
    Star = 1,
    Letter = 3
}
