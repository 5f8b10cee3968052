/*
 * Publishes the live component through a static reference that is set in Awake and cleared in
 * OnDestroy, and forwards initialize, show and done calls to each guide in the serialized array
 * whose type matches.
 */
using UnityEngine;

public class GuideController : MonoBehaviour {
	public static GuideController instance = null;
	public Guide[] guides;
	void Awake(){
		instance = this;
	}
	void OnDestroy(){
		instance = null;
	}
	
	public void Initialize(){
		foreach(Guide guide in guides) {
			guide.Initialize();
		}
	}
	public void Deinitialize(){
		foreach(Guide guide in guides) {
			guide.Deinitialize();
		}
	}
	public void Show(Guide.GuideType type, GuideContext context = null){
		UpdateList();
		foreach(Guide guide in guides) {
			if(guide.type == type){
				guide.Show(context);
			}
		}
	}
	public void Done(Guide.GuideType type){
		UpdateList();
		foreach(Guide guide in guides) {
			if(guide.type == type){
				guide.Done();
			}
		}
	}
	/// <summary>
	/// Show and Done act on every guide of the type, but this reports only the first match; a null
	/// array yields false.
	/// </summary>
	public bool IsShowing(Guide.GuideType type) {
		if(guides != null) {
			foreach(Guide guide in guides) {
				if(guide.type == type) {
					return guide.IsShowing();
				}
			}
		}
		
		return false;
	}
	
	private void UpdateList() {
	}
}
