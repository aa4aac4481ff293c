/*
 * Shows at most one GameObject from a language-keyed dictionary, the one matching the UI language,
 * and hides the rest. Awake applies the current language, then subscribes to the Messenger langUI
 * event so later switches repeat the same toggling. OnDestroy unsubscribes.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;

[DisallowMultipleComponent()]
public class ObjectLangSwitcher : MonoBehaviour
{
	#region struct
	[System.Serializable]
	public class ObjectLangSwitcherSettings: BaseObject
	{
		[InspectorMargin(18)]
		[InspectorComment("словарь локализации объектов")]
		public Dictionary<MageAppUILang, GameObject> langObjects = null;
	}
	#endregion

	public ObjectLangSwitcherSettings settings;

	private MageAppUILang _curentLang;

	#region event hadlers
	private void OnChangeLangUI(MageAppUILang newLang)
	{
		if (null == settings.langObjects)
			return;

		if (_curentLang == newLang)
			return;

		// A language missing from the dictionary falls back to the app default. For example, with
		// keys {en, ru}, newLang de and default en, the en object is shown and the ru object
		// hidden. If the default is missing too, every non-null object is hidden.
		_curentLang = settings.langObjects.ContainsKey(newLang) ? newLang : AppSettings.Instance.UI.DefaultLang;
		foreach (MageAppUILang lang in settings.langObjects.Keys)
		{
			if (settings.langObjects[lang] != null)
				settings.langObjects[lang].SetActive(_curentLang == lang);
		}
	}
	#endregion

	#region Unity API
	void Awake()
	{
		OnChangeLangUI(AppState.Instance.CurrentLang);
		Messenger.AddListener<MageAppUILang>(AppState.EventTypes.langUI, OnChangeLangUI);
	}

	void OnDestroy()
	{
		// The listener is removed only while the Messenger table still has the langUI key.
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.langUI))
			Messenger.RemoveListener<MageAppUILang>(AppState.EventTypes.langUI, OnChangeLangUI);
	}
	#endregion
}
