/*
 * Loads two word lists from Resources into dictionaries keyed by word, exposes filtered views of
 * them, and routes entry to each mini-game mode. LoadLevels parses both lists once, spreading the
 * parsing over frames; later calls do nothing, so the dictionaries persist for this singleton's
 * lifetime. The swipe-guide trigger has conditions only and is used purely to test them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class OthersLevelController : MonoSingleton<OthersLevelController>
{
	public TimeLimitedContext timeLimitedContext;
	public TriggerObject<TriggerBaseContext> timelimitedSwipeToFormAWordTrigger;

	private Dictionary<string, AnswerInfo> answerInfoDict = new Dictionary<string, AnswerInfo>();
	private Dictionary<string, AnswerInfo> otherAnswersInfoDict = new Dictionary<string, AnswerInfo>();
	string[] assetNames = new string[2] { "timeLimitedLevels", "all_out" };
	bool isAllCompleted = false;

	/// <summary>
	/// CheckSwipeToFormAWordGuideConditions depends on this having run, since the trigger is only
	/// created here.
	/// </summary>
	protected void OnStart()
	{
		timelimitedSwipeToFormAWordTrigger = new TriggerObject<TriggerBaseContext>();
		timelimitedSwipeToFormAWordTrigger.AddConditions(new TimeLimitedSwipeToFormAWordTriggerContidion());
	}

	public bool CheckSwipeToFormAWordGuideConditions()
	{
		return timelimitedSwipeToFormAWordTrigger.DetectAllConditions(new TriggerBaseContext());
	}

	/// <summary>
	/// isAllCompleted is set only after both lists finish, so an interrupted load parses again from
	/// the start; the dictionaries are not cleared first, and any keys already present are skipped.
	/// </summary>
	public IEnumerator LoadLevels()
	{
		if (!isAllCompleted)
		{
			yield return ParseConfig(assetNames[0], answerInfoDict);
			yield return ParseConfig(assetNames[1], otherAnswersInfoDict);
			isAllCompleted = true;
		}
	}

	/// <summary>
	/// Splitting with a limit of 651 keeps everything after the 650th comma unsplit in the last
	/// piece, which becomes the next pass's input after yielding a frame. For example, 1000 words
	/// take two passes of 650 and 350. When a transferred word repeats, only its first occurrence
	/// is kept.
	/// </summary>
	private IEnumerator ParseConfig(string assetName, Dictionary<string, AnswerInfo> infoDict)
	{
		int threshold = 650;
		TextAsset asset = Resources.Load<TextAsset>(assetName);
		string content = asset.text;
		do
		{
			var words = content.Split(new[] { ',' }, threshold + 1);
			int numWords = Mathf.Min(words.Length, threshold);
			for (int i = 0; i < numWords; i++)
			{
				var value = LevelInfo<AnswerInfo>.Transfer(words[i]);
				if (!infoDict.ContainsKey(value))
				{
					AnswerInfo answerInfo = new AnswerInfo();
					answerInfo.word = value;
					foreach (char c in value)
					{
						LetterInfo letterInfo = new LetterInfo();
						letterInfo.letterChar = c;
						answerInfo.AddLetterInfo(letterInfo);

						letterInfo = null;
					}

					infoDict.Add(value, answerInfo);
					answerInfo = null;
				}
			}

			if (words.Length <= threshold) { break; }
			content = words[numWords];
			yield return null;
		} while (true);
	}

	public IEnumerator LoadTimeLimitedLevels()
	{
		yield return null;
	}

	/// <summary>
	/// With a non-empty list, keeps entries whose word matches none of the given answers under
	/// AnswerInfo.Equals; a null or empty list keeps every entry.
	/// </summary>
	public Dictionary<string, AnswerInfo> FilterAnswers(List<string> answers = null)
	{
		if (answers != null && answers.Count > 0)
		{
			return CollectionHelper.FindAll(answerInfoDict, x => !answers.Exists(y => AnswerInfo.Equals(x.word, y)));
		}
		else
		{
			return CollectionHelper.FindAll(answerInfoDict, x => true);
		}
	}

	public Dictionary<string, AnswerInfo> FilterOthersAnswers(List<string> answers = null)
	{
		if (answers != null && answers.Count > 0)
		{
			return CollectionHelper.FindAll(otherAnswersInfoDict, x => !answers.Exists(y => AnswerInfo.Equals(x.word, y)));
		}
		else
		{
			return CollectionHelper.FindAll(otherAnswersInfoDict, x => true);
		}
	}


	/// <summary>
	/// Each Goto method calls Load on the mode's controller when its Instance exists, and loads
	/// that mode's scene otherwise.
	/// </summary>
	public void GotoTimeLimitedScene()
	{
		if (null != TimeLimitedLevelController.Instance)
		{
			TimeLimitedLevelController.Instance.Load();
		}
		else
		{
			SceneHelper.GotoTimeLimitedScene(true);
		}
	}

	public void GotoMoleScene()
	{
		if (null != WhacAMoleController.Instance)
		{
			WhacAMoleController.Instance.Load();
		}
		else
		{
			SceneHelper.GotoMoleScene(true);
		}
	}

	public void GotoNailItScene()
	{
		if (null != NailItController.Instance)
		{
			NailItController.Instance.Load();
		}
		else
		{
			SceneHelper.GotoNailItScene(true);
		}
	}

	public void GotoToothScene()
	{
		if (null != ToothLevelController.Instance)
		{
			ToothLevelController.Instance.Load();
		}
		else
		{
			SceneHelper.GotoToothScene(true);
		}
	}


	public void GotoSnakeScene()
	{
		if (null != NewSnakeController.Instance)
		{
			NewSnakeController.Instance.Load();
		}
		else
		{
			SceneHelper.GotoSnakeScene(true);
		}
	}

	public void GotoEmojiScene()
	{
		if (null != Pic2WordController.Instance)
		{
			Pic2WordController.Instance.Load();
		}
		else
		{
			SceneHelper.GotoPic2WordScene(true);
		}
	}

	public void GotoFindModeScene()
	{
		if (null != FindWordController.Instance)
		{
			FindWordController.Instance.Load();
		}
		else
		{
			SceneHelper.GotoFindModeScene(true);
		}
	}

	public void GotoLenovoModeScene()
	{
		if (null != LenovoModeController.Instance)
		{
			LenovoModeController.Instance.Load();
		}
		else
		{
			SceneHelper.GotoLenovoModeScene(true);
		}
	}
}

public class TimeLimitedContext
{
	public int unlockedRequireLevel;
}
