/// <summary>
/// Serializable record holding diamond count, level and daily level.
/// </summary>
[System.Serializable]
public class SyncRecord
{
    public int diamond;
    public int level;
    public int daily_level;
}
