/*
 * Deactivates every object in this hierarchy that has a renderer, then activates only the direct
 * child named "ru" or "en", choosing "en" for any language but Russian. With no renderers, or no
 * such child, it removes itself and logs a warning in debug builds.
 */
using UnityEngine;

public class BWLangBilingSwitcher : MonoBehaviour{
	
	void Start(){
		Renderer[] childen = GetComponentsInChildren<Renderer>(true);
		if(childen == null || childen.Length == 0){
			if(Debug.isDebugBuild){
				Debug.LogWarning("This object is unsuitable for lang switching! At "+Time.time);
			}
			Destroy(this);
			return;
		}
		
		foreach(Renderer r in childen){
			r.gameObject.SetActive(false);
		}
		childen = null;
		
		string activeName = GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLang == MageAppUILang.ru ? "ru" : "en";
		Transform tr = transform.Find(activeName);
		if(tr == null){
			if(Debug.isDebugBuild){
				Debug.LogWarning("This object is unsuitable for lang switching! At "+Time.time);
			}
			Destroy(this);
			return;
		}
		tr.gameObject.SetActive(true);
		tr = null;
	}
}
