/// <summary>
/// The three difficulty grades of a level, from Easy to Hard.
/// </summary>
public enum LevelDifficulty
{
    Easy,
    Normal,
    Hard
}
