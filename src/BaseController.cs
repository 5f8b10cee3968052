/*
 * Base for scene controllers: on Start it registers itself with SceneHelper and starts a coroutine
 * that saves CPlayerPrefs every five seconds. StartAsyncAction runs WillLoad, then the overridable
 * DoAsyncAction, then DidLoad, and only after that lets escape open the quit prompt. Dispose runs
 * Deinitialize and turns escape handling back off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseController : MonoBehaviour, IDisposable {
    protected abstract void WillLoad();
    protected abstract void DidLoad();
    
    private bool isEscActive;
    
	protected virtual void Initialize(){
        SceneHelper.ChangeController(this);
	}

	protected virtual void Deinitialize(){
	}

    protected virtual void Start(){
        Initialize();
        StartCoroutine(SavePrefs());
    }
	
	protected virtual IEnumerator SavePrefs(){
		while(true){
			Save();
			yield return new WaitForSeconds(5);
		}
	}

    protected virtual void Save()
    {
        CPlayerPrefs.Save();
    }
    
    public virtual bool CanPopQuitDialog(){
		return isEscActive;
	}
    
    public virtual void OnEscape(){
		// An open dialog that can be closed takes the escape press; the quit prompt shows only
		// when nothing was closed.
		if(CanPopQuitDialog() && !MonoSingleton<DialogController>.Instance.TryCloseCurrentDialog())
			MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.PromptQuit, DialogShow.DONT_SHOW_IF_OTHERS_SHOWING);
	}
	
	public void Dispose(){
		Deinitialize();
        isEscActive = false;
	}

    public IEnumerator StartAsyncAction()
    {
        WillLoad();
        yield return DoAsyncAction();
        isEscActive = true;
        DidLoad();
    }

    protected virtual IEnumerator DoAsyncAction()
    {
        yield return null;
    }
}
