/*
 * Holds the diamond bonus amount for a free-hint collect dialog, fixed at construction.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeHintCollectDialogParam : IDialogParam
{
    public FreeHintCollectDialogParam(int diamondsBonus)
    {
        DiamondsBonus = diamondsBonus;
    }

    public int DiamondsBonus { get; private set; }
}
