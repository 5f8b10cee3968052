using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Activities.TimeLimited
{
	/// <summary>
	/// Answers of one timed turn: each answer the dealt letters can spell gets a row of cells,
	/// hidden until a hint or a match shows it in the middle of the zone. Words found stay found
	/// for the run; once a match has played, the answers are rebuilt in place for the new letters,
	/// so the display zone keeps the same list.
	/// </summary>
	public class TimeLimitedDisplayZoneLayout<T> : IDisplayZoneLayout<T> where T : AnswerInfo
	{
		public const float MAX_CELL_SIZE = 198f;

		public const float CELL_GAP = 0.06f;

		protected LevelInfo<T> levelInfo;

		protected RectTransform parentTransform;

		private float cellSize;

		private List<WordAnswer> wordAnswers = new List<WordAnswer>();

		private Dictionary<WordAnswer, List<LetterCell>> answerCells = new Dictionary<WordAnswer, List<LetterCell>>();

		private HashSet<string> foundWords = new HashSet<string>();

		private WordAnswer shownAnswer;

		private Sequence tweener;

		public bool HasHangman
		{
			get { return false; }
		}

		public TimeLimitedDisplayZoneLayout(LevelInfo<T> info)
		{
			levelInfo = info;
		}

		public void PlayAppearAnimation(Action callback = null)
		{
			callback?.Invoke();
		}

		public void SetParent(RectTransform transform)
		{
			parentTransform = transform;
		}

		public void BuildAnswers()
		{
			string letters = levelInfo.letters ?? string.Empty;
			int lettersMask = VocabularyManager.GetMask(letters);
			foreach (var pair in levelInfo.answerInfos)
			{
				T answer = pair.Value;
				string word = answer.word;
				// The mask rejects most words before the letter count check.
				if (string.IsNullOrEmpty(word) || word.Length > letters.Length || foundWords.Contains(word)
					|| (VocabularyManager.GetMask(word) & ~lettersMask) != 0 || !CanSpell(word, letters))
				{
					continue;
				}
				var cells = new List<LetterCell>();
				foreach (var letterInfo in answer.letterInfos)
				{
					LetterCell cell = MonoUtil.instance.cellPooler.Get();
					cell.SetInfo(letterInfo);
					cell.myRectTransform.SetParent(parentTransform, worldPositionStays: false);
					cell.gameObject.SetActive(false);
					cells.Add(cell);
				}
				var wordAnswer = new WordAnswer();
				wordAnswer.SetData(answer, cells.ConvertAll<ILetterCell>(x => x));
				wordAnswers.Add(wordAnswer);
				answerCells[wordAnswer] = cells;
			}
		}

		/// <summary>
		/// Each letter of the word uses its own dealt letter, e.g. "TOOT" needs two Ts and two Os.
		/// </summary>
		private static bool CanSpell(string word, string letters)
		{
			var pool = new List<char>(letters.ToUpperInvariant());
			foreach (char c in word.ToUpperInvariant())
			{
				if (!pool.Remove(c))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Cells are sized for a row as long as the dealt letters, like one row of the cross grid.
		/// </summary>
		public void Layout()
		{
			int numLetters = Mathf.Max(1, levelInfo.NumLetters);
			cellSize = parentTransform.rect.width / (numLetters + (numLetters - 1) * CELL_GAP);
			cellSize = Mathf.Min(cellSize, parentTransform.rect.height, MAX_CELL_SIZE);
			foreach (var cells in answerCells.Values)
			{
				cells.ForEach(x => x.myRectTransform.sizeDelta = new Vector2(cellSize, cellSize));
			}
		}

		public void Recycle()
		{
			tweener.Kill(false);
			tweener = null;
			shownAnswer = null;
			foreach (var cells in answerCells.Values)
			{
				cells.ForEach(x => MonoUtil.instance.cellPooler.Put(x));
			}
			answerCells.Clear();
			wordAnswers.Clear();
		}

		public List<WordAnswer> GetAnswers()
		{
			return wordAnswers;
		}

		public List<string> GetValidWords()
		{
			return levelInfo.validWords;
		}

		public LevelInfo<T> GetLevelInfo()
		{
			return levelInfo;
		}

		/// <summary>
		/// Shows the hinted answer's row in place of any other.
		/// </summary>
		public void PlayHintAnimation(WordAnswer answer)
		{
			ShowRow(answer);
		}

		/// <summary>
		/// The first matched word's cells fly from the swiped letter boxes into the row; then
		/// "addScore" carries them, and after a pause (longer for a word using every letter)
		/// "answerAnimCompleted" carries the answers. The controller deals the next letters on that
		/// event, and the answers are then rebuilt for them.
		/// </summary>
		public void PlayAnswersAnimation(List<WordAnswer> answers, string letters, List<LetterBox> boxes)
		{
			tweener.Kill(false);
			answers.ForEach(x => foundWords.Add(x.answerInfo.word));
			WordAnswer answer = answers[0];
			List<LetterCell> cells;
			if (!answerCells.TryGetValue(answer, out cells))
			{
				cells = new List<LetterCell>();
			}
			ShowRow(answer);

			tweener = DOTween.Sequence();
			for (int i = 0; i < cells.Count && i < boxes.Count; i++)
			{
				Transform cellTransform = cells[i].transform;
				Vector3 target = cellTransform.position;
				cellTransform.position = boxes[i].transform.position;
				tweener.Insert(0, cellTransform.DOMove(target, 0.25f));
			}
			tweener.AppendCallback(() =>
			{
				Reg.EventDispatcher.DispatchEvent(new AppListEvent<LetterCell>("addScore", cells));
			});
			bool isPerfect = null != letters && answer.answerInfo.word.Length == letters.Length;
			tweener.AppendInterval(isPerfect ? 0.8f : 0.5f);
			tweener.OnComplete(() =>
			{
				tweener = null;
				HideRow();
				Reg.EventDispatcher.DispatchEvent(new AppListEvent<WordAnswer>("answerAnimCompleted", answers));
				// Skipped when the event replaced this layout or ended the run's use of it.
				if (null != parentTransform && answerCells.Count > 0)
				{
					Recycle();
					BuildAnswers();
					Layout();
				}
			});
		}

		private void ShowRow(WordAnswer answer)
		{
			if (shownAnswer != answer)
			{
				HideRow();
			}
			List<LetterCell> cells;
			if (null == answer || !answerCells.TryGetValue(answer, out cells))
			{
				return;
			}
			shownAnswer = answer;
			// The row is centred like a one-row cross grid: the start is the first cell's centre.
			float step = (1f + CELL_GAP) * cellSize;
			float startX = (parentTransform.rect.width - step * (cells.Count - 1)) * 0.5f;
			for (int i = 0; i < cells.Count; i++)
			{
				cells[i].gameObject.SetActive(true);
				cells[i].myRectTransform.anchoredPosition = new Vector2(startX + i * step, -parentTransform.rect.height * 0.5f);
			}
		}

		private void HideRow()
		{
			List<LetterCell> cells;
			if (null != shownAnswer && answerCells.TryGetValue(shownAnswer, out cells))
			{
				cells.ForEach(x => x.gameObject.SetActive(false));
			}
			shownAnswer = null;
		}
	}
}
