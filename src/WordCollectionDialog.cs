/*
 * Shows how many words the player has collected and lists them in a scroll grid. Setup runs once
 * per show, guarded by isInited. It fills the count text, binds the grid to the collected word
 * items and wires the two buttons. Which buttons do what depends on whether the dialog parameter
 * equals HOME. Cleanup undoes this setup and is reached from both DoClose and OnDestroy.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WordCollectionDialog : Dialog
{
    [SerializeField]
    private Text      descText;
    [SerializeField]
    private ScrollGridView scrollView;
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button gotoButton;
    
    /// <summary>
    /// Holds dialogParam cast with "as", so a parameter of another type becomes null and takes the
    /// non-HOME branch.
    /// </summary>
    private WordCollectionDialogParam currParam;

    private bool isInited;

    private void Awake()
    {
        scrollView.Init();
    }

    protected override void OnDestroy()
    {
        Cleanup();
        base.OnDestroy();
    }

    private void Cleanup()
    {
        if (isInited)
        {
            // The flag is cleared first, so a second Cleanup call, such as OnDestroy after
            // DoClose, does nothing.
            isInited = false;
            closeButton.onClick.RemoveAllListeners();
            gotoButton.onClick.RemoveAllListeners();
            scrollView.Dispose();
            scrollView = null;
        }
    }
    
    protected override void OnShow()
    { 
        base.OnShow();
        if (!isInited)
        {
            isInited = true;
            
            SoundHelper.Open();
            
            // Existing listeners are removed before adding, so a handler is never registered twice
            // on the same button.
            closeButton.onClick.RemoveAllListeners();
            gotoButton.onClick.RemoveAllListeners();
            currParam = dialogParam as WordCollectionDialogParam;

            var allAmount = MonoSingleton<LevelController>.Instance.AllWordsAmount;
            var amount = MonoSingleton<LevelController>.Instance.WordDataFormat.wordItems.Count;
            // For example, 12 collected out of 200 total shows "You have collected 12/200 words".
            descText.text = $"You have collected {amount}/{allAmount} words";
            
            scrollView.SetDataSource(MonoSingleton<LevelController>.Instance.WordDataFormat.wordItems, allAmount, 0);

            // From home, the goto button enters play; otherwise both buttons only close the
            // dialog.
            if (WordCollectionDialogParam.HOME == currParam)
            {
               closeButton.gameObject.SetActive(true);
                closeButton.onClick.AddListener(OnCloseButtonClicked);
                gotoButton.onClick.AddListener(OnGotoButtonClicked);
                gotoButton.GetComponentInChildren<Text>().text = "Play";
            }
            else
            {
                closeButton.gameObject.SetActive(true);
                closeButton.onClick.AddListener(OnCloseButtonClicked);
                gotoButton.onClick.AddListener(OnCloseButtonClicked);
                gotoButton.GetComponentInChildren<Text>().text = "Continue";
            }
        }
    }

    public void OnGotoButtonClicked()
    {
        SoundHelper.Close();
        Close();
        // The dialog is closed first, then levels are updated and the current level is opened.
        MonoSingleton<LevelController>.Instance.TryUpdateLevels(false);
        MonoSingleton<LevelController>.Instance.GotoCurrentLevel();
        
        FirebaseAnalyticsUtil.recordUserBehavior("Collection_play");
    }
    
    public void OnCloseButtonClicked()
    {
        SoundHelper.Close();
        Close();
        
        FirebaseAnalyticsUtil.recordUserBehavior("Collection_close");
    }

    protected override void DoClose()
    {
        // Cleanup runs before the base close, so listeners and the grid are released whenever the
        // dialog closes.
        Cleanup();
        base.DoClose();
    }
}
