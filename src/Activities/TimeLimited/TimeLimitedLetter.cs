namespace Activities.TimeLimited
{
	/// <summary>
	/// Letter values of the timed mode: rare letters score more, and longer words earn more
	/// seconds.
	/// </summary>
	public static class TimeLimitedLetter
	{
		// Points of 'A' to 'Z'.
		private static readonly int[] values =
		{
			1, 3, 3, 2, 1, 4, 2, 4, 1, 8, 5, 1, 3, 1, 1, 3, 10, 1, 1, 1, 1, 4, 4, 8, 4, 10
		};

		public static int GetValue(char letter)
		{
			int index = char.ToUpperInvariant(letter) - 'A';
			// Anything outside A-Z is worth nothing.
			return index >= 0 && index < values.Length ? values[index] : 0;
		}

		/// <summary>
		/// Letter points times the word length, e.g. "CAT" is (3 + 1 + 1) * 3 = 15.
		/// </summary>
		public static int CalculateScore(string word)
		{
			if (string.IsNullOrEmpty(word))
			{
				return 0;
			}
			int sum = 0;
			foreach (char c in word)
			{
				sum += GetValue(c);
			}
			return sum * word.Length;
		}

		/// <summary>
		/// Half a second a letter, a full second a letter for a word using every letter: "CAT"
		/// earns 1.5 s, or 3 s as a perfect word.
		/// </summary>
		public static float CalculateSeconds(string word, bool isPerfect)
		{
			if (string.IsNullOrEmpty(word))
			{
				return 0f;
			}
			return word.Length * (isPerfect ? 1f : 0.5f);
		}
	}
}
