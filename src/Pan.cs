using System.Collections.Generic;

/// <summary>
/// Letter wheel of the classic levels: keeps each level's letter order in the prefs through
/// LevelController, shows the combo effect of the current streak of correct words, and exposes a
/// static instance while alive.
/// </summary>
public class Pan : OperatingZone<CrossAnswerInfo>
{
    public static Pan instance;

    public FirstComboEffect firstComboEffect;
    public SecondComboEffect secondComboEffect;
    public ThirdComboEffect thirdComboEffect;
    public ForthComboEffect forthComboEffect;

    private int currentCombo;

    protected override void Awake()
    {
        // Set before base.Awake so anything the base triggers during Awake can already reach this
        // instance.
        instance = this;
        base.Awake();
    }

    public override void Initialize()
    {
        Reg.EventDispatcher.AddEventListener<AppEvent<int>>("comboChanged", OnComboChanged);
        base.Initialize();
    }

    public override void Deinitialize()
    {
        base.Deinitialize();
        Reg.EventDispatcher.RemoveEventListener<AppEvent<int>>("comboChanged", OnComboChanged);
        instance = null;
    }

    protected override void OnSetup()
    {
        base.OnSetup();
        if (!isRefreshed)
        {
            // -1 never equals a real combo, so the following UpdateComboEffect(0) is not skipped.
            currentCombo = -1;
            UpdateComboEffect(0);
        }
    }

    private void OnComboChanged(AppEvent<int> evt)
    {
        UpdateComboEffect(evt.data);
    }

    /// <summary>
    /// One effect at a time: the first three for combos 1 to 3, the fourth from 4 on, none at 0.
    /// </summary>
    private void UpdateComboEffect(int combo)
    {
        if (currentCombo == combo)
            return;
        currentCombo = combo;

        if (null != firstComboEffect)
        {
            if (combo == 1) firstComboEffect.Show(); else firstComboEffect.Hide();
        }
        if (null != secondComboEffect)
        {
            if (combo == 2) secondComboEffect.Show(); else secondComboEffect.Hide();
        }
        if (null != thirdComboEffect)
        {
            if (combo == 3) thirdComboEffect.Show(); else thirdComboEffect.Hide();
        }
        if (null != forthComboEffect)
        {
            if (combo >= 4) forthComboEffect.Show(); else forthComboEffect.Hide();
        }
    }

    /// <summary>
    /// Saved per chapter and level of GameState, so a level reopened later keeps its order.
    /// </summary>
    protected override List<int> GetPanWordIndexes()
    {
        return MonoSingleton<LevelController>.Instance.GetPanWordIndexes();
    }

    protected override void SavePanWordIndexes()
    {
        MonoSingleton<LevelController>.Instance.SetPanWordIndexes(indexes, GameState.currentChapter, GameState.currentLevel);
    }
}
