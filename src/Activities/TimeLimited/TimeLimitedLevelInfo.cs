namespace Activities.TimeLimited
{
	/// <summary>
	/// The endless timed level: every word of the time-limited lists is an answer, and the
	/// controller deals a new set of letters each turn.
	/// </summary>
	public class TimeLimitedLevelInfo : LevelInfo<AnswerInfo>
	{
		public TimeLimitedLevelInfo()
		{
			id = "time_limited";
			name = "Time";
			letters = string.Empty;
		}
	}
}
