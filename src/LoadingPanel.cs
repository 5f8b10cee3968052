/*
 * Reveals the letter images one more per FrameTimer tick, then hides them all and starts over.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : MonoBehaviour {
    public FrameTimer frameTimer;
    public Image[] letters;
    private int currIndex;

    private void Awake() {
        // Assigned in Awake so FrameTimer ticks reach OnFrameUpdated from the start.
        frameTimer.onFrameUpdated = OnFrameUpdated;
    }

    public void Restart() {
        this.currIndex = 0;
        UpdateFrame();
        if (!frameTimer.IsRunning) {
            frameTimer.Play();    
        }    
    }

    protected void OnFrameUpdated(float frameTime) {
        // currIndex may reach letters.Length, so the full word is shown for one tick before the
        // reset. With 3 letters, the ticks show 0, 1, 2, 3 and then 0 letters again.
        if (currIndex > letters.Length) {
            currIndex = 0;
        }
        
        UpdateFrame();

        currIndex += 1;
    }

    protected void UpdateFrame() {
        for (int i=0; i<letters.Length; i++) {
            if (i < currIndex) {
                letters[i].gameObject.SetActive(true);
            } else {
                letters[i].gameObject.SetActive(false);
            }
        }
    }
}
