using System.Collections.Generic;
using UnityEngine;

namespace Activities.TimeLimited
{
	/// <summary>
	/// Deals the letters of each timed turn: a target word is picked from the answers and its
	/// letters are shuffled. Targets grow from 4 to 7 letters, one step every three turns, and
	/// none is dealt twice in a run.
	/// </summary>
	public class TimeLimitedLevelGenerator
	{
		private const int MinLength = 4;
		private const int MaxLength = 7;
		private const int TurnsPerLength = 3;

		private readonly HashSet<string> usedWords = new HashSet<string>();
		private int turn;

		public void Reset()
		{
			usedWords.Clear();
			turn = 0;
		}

		public List<char> Next(Dictionary<string, AnswerInfo> answerInfos, out string targetAnswer)
		{
			return Next(answerInfos, out targetAnswer, null, null);
		}

		/// <summary>
		/// The word just matched is not dealt later, and the new letters differ from the current
		/// ones as a set. Shorter targets are tried when no word of the wanted length is left;
		/// null means none is left at all.
		/// </summary>
		public List<char> Next(Dictionary<string, AnswerInfo> answerInfos, out string targetAnswer, string matchedWord, string letters)
		{
			if (!string.IsNullOrEmpty(matchedWord))
			{
				usedWords.Add(matchedWord);
			}
			int wantedLength = Mathf.Min(MaxLength, MinLength + turn / TurnsPerLength);
			++turn;

			int currentMask = string.IsNullOrEmpty(letters) ? 0 : VocabularyManager.GetMask(letters);
			var candidates = new List<string>();
			for (int length = wantedLength; length >= 2 && candidates.Count == 0; length--)
			{
				foreach (var word in answerInfos.Keys)
				{
					if (word.Length == length && !usedWords.Contains(word) && VocabularyManager.GetMask(word) != currentMask)
					{
						candidates.Add(word);
					}
				}
			}
			if (candidates.Count == 0)
			{
				targetAnswer = null;
				return null;
			}

			targetAnswer = candidates[Random.Range(0, candidates.Count)];
			usedWords.Add(targetAnswer);
			return Arrange(targetAnswer);
		}

		/// <summary>
		/// Shuffles until the letters no longer spell the word, unless they cannot (e.g. "AA").
		/// </summary>
		private static List<char> Arrange(string word)
		{
			var arranged = new List<char>(word);
			for (int i = 0; i < 10; i++)
			{
				arranged.Shuffle();
				if (new string(arranged.ToArray()) != word)
				{
					break;
				}
			}
			return arranged;
		}
	}
}
