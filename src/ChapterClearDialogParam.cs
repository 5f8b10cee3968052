using System.Collections.Generic;

/// <summary>
/// Carries a cleared chapter's details to the chapter-clear dialog; everything is set only through
/// the constructor. HangmanBonus is already decided (0 when the bonus was paid before or the level
/// is replayed) and is paid by the dialog.
/// </summary>
public class ChapterClearDialogParam : IDialogParam
{
    public bool HasHangmanRecord { get; private set; }
    public int HangmanBonus { get; private set; }
    public int CurrentChapter { get; private set; }
    public int CurrentLevel { get; private set; }
    public int CurrentLevelOrdinal { get; private set; }
    public string CurrentLevelId { get; private set; }
    public bool IsInLastUnlockedLevel { get; private set; }
    public int CostOfDiamonds { get; private set; }

    /// <summary>
    /// The collection items of the chapter's answers.
    /// </summary>
    public List<WordDataFormat.WordItem> WordItems { get; private set; }

    public ChapterClearDialogParam(bool hasHangmanRecord, int hangmanBonus, int chapter, int level, int levelOrdinal, string levelId, bool isInLastUnlockedLevel, int costOfDiamonds, List<WordDataFormat.WordItem> wordItems)
    {
        HasHangmanRecord = hasHangmanRecord;
        HangmanBonus = hangmanBonus;
        CurrentChapter = chapter;
        CurrentLevel = level;
        CurrentLevelOrdinal = levelOrdinal;
        CurrentLevelId = levelId;
        IsInLastUnlockedLevel = isInLastUnlockedLevel;
        CostOfDiamonds = costOfDiamonds;
        WordItems = wordItems;
    }
}
