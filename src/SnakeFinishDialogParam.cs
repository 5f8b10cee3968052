/*
 * Holds the data passed to the snake game's finish dialog: score, bonus diamonds, try-mode outcome
 * and a callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SnakeFinishDialogParam : DialogBaseParam
{
	public System.Action callback;
	public bool isInTryMode;
	public bool isTrySucceed;
	public int score;
	public int bonusDiamonds;

	public SnakeFinishDialogParam(string from) : base(from)
	{ }
}
