/// <summary>
/// A crossword answer's direction; None when the level gives none.
/// </summary>
public enum Direction
{
    None,
    Horizontal,
    Vertical
}
