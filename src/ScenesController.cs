/*
 * Switches Unity scenes with an optional four-leaf transition and holds the current scene
 * controller. LoadScene disposes the old controller and sets IsSceneLoading to block re-entry. It
 * may play a closing tween, then runs LoadSceneAsync, which waits for the load and for the new
 * controller's StartAsyncAction. It then clears the flag, or plays an opening tween that destroys
 * the panel and clears it. The loading panel is separate: created on first use and then reused.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class ScenesController : MonoSingleton<ScenesController>
{
	public bool IsSceneLoading { get; private set; }

	public GameObject LeavesPrefab, loadingPrefab;
	private Transform topLeftImage, topRightImage, bottomLeftImage, bottomRightImage;
	private GameObject leavesPanel;
    private LoadingPanel loadingPanel;
    private BaseController currentController;
	const float ANIM_DURATION = 0.25f;

    public void ShowLoadingPanel()
    {
        // The first call instantiates the panel and later calls reactivate it; Restart runs in
        // both cases.
        if (loadingPanel == null)
            loadingPanel = Instantiate(loadingPrefab).GetComponent<LoadingPanel>();
        else
            loadingPanel.gameObject.SetActive(true);
        loadingPanel.Restart();
    }

    public void HideLoadingPanel()
    {
        if (loadingPanel != null)
            loadingPanel.gameObject.SetActive(false);
    }

    public bool IsLoading()
    {
        if (null != loadingPanel)
        {
            return loadingPanel.gameObject.activeSelf;
        }
        return false;
    }

    public void ChangeSceneController(BaseController controller)
    {
        currentController = controller;
    }

    public BaseController GetSceneController()
    {
        return currentController;
    }

	public void LoadScene(string sceneName, bool hasTransition)
	{
		// A request made while loading is dropped, not queued.
		if(IsSceneLoading)
		{
			return;
		}

        // StartAsyncAction is later called on currentController, so the new scene must set it
        // through ChangeSceneController before the load finishes.
        if(null != currentController)
        {
            currentController.Dispose();
            currentController = null;
        }

		IsSceneLoading = true;

        if (hasTransition)
		{            
            // The panel is placed under the child named "LeavesCanvas" of this object's parent.
            leavesPanel = Instantiate(LeavesPrefab, transform.parent.transform.Find("LeavesCanvas"));
            topLeftImage = leavesPanel.transform.Find("TopLeft");
            topRightImage = leavesPanel.transform.Find("TopRight");
            bottomLeftImage = leavesPanel.transform.Find("BottomLeft");
            bottomRightImage = leavesPanel.transform.Find("BottomRight");

            // Join makes all four quarters rotate together over ANIM_DURATION, and the scene load
            // starts only once they have closed.
            var seq = DOTween.Sequence();
			seq.Append(topLeftImage.DOLocalRotate(new Vector3(0, 180, 0), ANIM_DURATION));
			seq.Join(topRightImage.DOLocalRotate(new Vector3(0, 0, 0), ANIM_DURATION));
			seq.Join(bottomLeftImage.DOLocalRotate(new Vector3(0, 0, -180), ANIM_DURATION));
			seq.Join(bottomRightImage.DOLocalRotate(new Vector3(0, 180, -180), ANIM_DURATION));
			seq.OnComplete(()=>
				{
					StartCoroutine(LoadSceneAsync(sceneName, true));
				}
			);
		}
		else
		{
			StartCoroutine(LoadSceneAsync(sceneName, false));
		}
	}

	IEnumerator LoadSceneAsync(string sceneName, bool hasTransition)
	{
		var operation = SceneManager.LoadSceneAsync(sceneName);
		operation.allowSceneActivation = true;
		while (!operation.isDone)
		{
			yield return null;
		}
        
		// The transition stays up until the new controller's async work finishes.
		yield return currentController.StartAsyncAction();
        
		if(hasTransition)
		{
			// IsSceneLoading stays true until the opening animation completes.
			StartCoroutine(HideLeaves());
		}
		else
		{
			IsSceneLoading = false;
		}
	}

	IEnumerator HideLeaves()
	{
		// A 0.1 s pause comes before the leaves open.
		yield return new WaitForSeconds(0.1f);

		var seq = DOTween.Sequence();
		seq.Append(topLeftImage.DOLocalRotate(new Vector3(0, 180, 90), ANIM_DURATION));
		seq.Join(topRightImage.DOLocalRotate(new Vector3(0, 0, 90), ANIM_DURATION));
		seq.Join(bottomLeftImage.DOLocalRotate(new Vector3(0, 0, -90), ANIM_DURATION));
		seq.Join(bottomRightImage.DOLocalRotate(new Vector3(0, 180, -90), ANIM_DURATION));
		seq.OnComplete(()=>
			{
				GameObject.Destroy(leavesPanel);
				leavesPanel = null;
				IsSceneLoading = false;
			}
		);
	}
}
