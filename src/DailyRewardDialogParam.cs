/// <summary>
/// Holds one read-only flag, ShowWin, set by the constructor.
/// </summary>
public class DailyRewardDialogParam : IDialogParam
{
    public DailyRewardDialogParam(bool shoWin)
    {
        ShowWin = shoWin;
    }
    public bool ShowWin { get; private set; }
}
