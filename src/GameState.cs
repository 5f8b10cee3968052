/// <summary>
/// Static current and unlocked chapter and level numbers, each starting at 1.
/// </summary>
public class GameState
{
    public static int currentChapter = 1;
    public static int currentLevel = 1;

    public static int unlockedChapter = 1;
    public static int unlockedLevel = 1;

}
