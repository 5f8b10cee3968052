/// <summary>
/// Names the kinds of daily reward; Win is the only member.
/// </summary>
public enum DailyRewardType
{
    Win
}
