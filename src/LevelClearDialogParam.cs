/*
 * Carries level-clear data into a dialog: chapter, level, ordinal, chapter size, diamond cost, and
 * a floating video ad with its candidate positions.
 */
using DG.Tweening;
using UnityEngine;

public class LevelClearDialogParam : IDialogParam
{
    public int CurrentChapter { get; private set; }
    public int CurrentLevel { get; private set; }
    public int CurrentLevelOrdinal { get; private set; }
    public int NumberOfLevelsInChapter { get; private set; }

    public int CostOfDiamonds { get; private set; }

    public FloatVideoAd FloatVideoAd { get; private set; }
    public GameObject[] FloatVideoAdPositions;
    /// <summary>
    /// The argument order differs from the property order: chapter, then chapter size, then level
    /// and ordinal. FloatVideoAdPositions stays a public field that callers can reassign.
    /// </summary>
    public LevelClearDialogParam(int chapter, int numberOfLevelsInChapter, int level, int levelOrdinal, int costOfDiamonds, FloatVideoAd floatVideoAd, GameObject[] floatVideoAdPositions)
    {
        CurrentChapter = chapter;
        NumberOfLevelsInChapter = numberOfLevelsInChapter;
        CurrentLevel = level;
        CurrentLevelOrdinal = levelOrdinal;
        CostOfDiamonds = costOfDiamonds;
        FloatVideoAd = floatVideoAd;
        FloatVideoAdPositions = floatVideoAdPositions;
    }
}
