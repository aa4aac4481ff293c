using UnityEngine;

public abstract class BaseLangSwitcher : MonoBehaviour
{
	#region локальная логика
	/// <summary>
	/// Вызывается при вызове Awake
	/// </summary>
	protected virtual void DoInitAwake()
	{
	}

	/// <summary>
	/// Вызывается при переключении языка приложения
	/// </summary>
	/// <param name="newLang">язык ui</param>
	protected abstract void OnChangeLangUI(MageAppUILang newLang);
	#endregion

	#region Unity API
	void Awake()
	{
		DoInitAwake();
		OnChangeLangUI(AppState.Instance.CurrentLang);
		Messenger.AddListener<MageAppUILang>(AppState.EventTypes.langUI, OnChangeLangUI);
	}

	void OnDestroy()
	{
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.langUI))
			Messenger.RemoveListener<MageAppUILang>(AppState.EventTypes.langUI, OnChangeLangUI);
	}
	#endregion
}
