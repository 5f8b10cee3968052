/*
 * Tutorial step that moves a hand from its resting spot to the centre of either the hint button or
 * the shuffle button. It then "presses" that button by dispatching the button's event, hides the
 * hand and saves a flag marking the guide done. OnShow starts the motion and Update moves the hand
 * each frame. Delayed Invoke calls chain the press and then the hide, and OnHide and Deinitialize
 * cancel those calls and restore the buttons and the hand position.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class BottomButtonGuideContext : SwipeToFormAWordContext {
	public Guide.BottomButtonGuideType buttonType;
}
public class BottomButtonGuide : Guide {

	public Image handMove2Button;
	public Button shuffleButton;
	public Button hintTipButton;
	public Sprite handPressedSprite;
	private bool isMoving;
	private float movingStep = 0.1f;
	private Vector3 targetPosition;
	private Vector3 handRecoveryPosition;
	private BottomButtonGuideType guideType;




	public override void Deinitialize() {
		this.CancelInvoke ();
		this.handMove2Button.transform.position = this.handRecoveryPosition;
	}

	protected override void OnShow(GuideContext ctx){
		// The context must be a BottomButtonGuideContext; any other type makes the cast null, and
		// this line then throws.
		this.guideType = (ctx as BottomButtonGuideContext).buttonType;
		Reg.EventDispatcher.AddEventListener<AppEvent>("moveCompleted", this.OnMoveCompleted);

		this.StartMoveToButton ();
	}

	protected override void OnHide() {
        LineDrawer.instance.Clear ();

		Reg.EventDispatcher.RemoveEventListener<AppEvent>("moveCompleted", this.OnMoveCompleted);

		this.CancelInvoke ();
		this.hintTipButton.interactable = true;
		this.shuffleButton.interactable = true;
	}

	private void Update(){
		if (isMoving) {
			if (this.handMove2Button.transform.position != targetPosition) {
				// MoveTowards lands exactly on the target, so the equality check eventually
				// succeeds and ends the motion.
				this.handMove2Button.transform.position = Vector3.MoveTowards (this.handMove2Button.transform.position, targetPosition, movingStep);
			} else {
                this.FinishedMoveToButton();
            }
		}
	}

	private void StartMoveToButton(){
		this.handRecoveryPosition = this.handMove2Button.transform.position;
		gameObject.SetActive (true);
		handMove2Button.gameObject.SetActive (true);
		targetPosition = guideType == BottomButtonGuideType.HintTipButton ?
			hintTipButton.transform.Find ("CenterPoint").position:
			shuffleButton.transform.Find ("CenterPoint").position;
        // The step is fixed from the frame delta at the start, so at 60 fps each frame moves about
        // 0.15 units, whatever later frame times are.
        this.movingStep = 9f * Time.deltaTime;
        isMoving = true;
	}

	private void FinishedMoveToButton(){
		isMoving = false;
		// Invoke finds the method by its name string, so renaming PreformClickButton or HideHand
		// breaks the chain without a compile error.
		this.Invoke ("PreformClickButton", 0.5f);
	}

	private void PreformClickButton(){
		handMove2Button.sprite = this.handPressedSprite;
		if (guideType == BottomButtonGuideType.HintTipButton) {
			Reg.EventDispatcher.DispatchEvent ("useHintForFree");
			this.hintTipButton.interactable = false;
		} else {
			Reg.EventDispatcher.DispatchEvent ("requestShuffle");
			this.shuffleButton.interactable = false;
		}

		this.Invoke ("HideHand", 1f);
	}

	private void HideHand(){
		gameObject.SetActive (false);
		if (guideType == BottomButtonGuideType.HintTipButton) {
			this.hintTipButton.interactable = true;
			// The saved flag is written only after the press has completed and the hand has been
			// hidden.
			CPlayerPrefs.SetBool("done_hint_guide", true);
		} else {
			this.shuffleButton.interactable = true;
			CPlayerPrefs.SetBool("done_shuffle_guide", true);
		}

		this.handMove2Button.transform.position = this.handRecoveryPosition;
	}

	private void OnMoveCompleted(AppEvent evt){
		GuideController.instance.Done (Guide.GuideType.BottomButton);
	}
}
