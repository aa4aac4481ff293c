/*
 * Button that sets the app-wide UI language to its configured lang when pressed.
 */
using UnityEngine;
using FullInspector;

[DisallowMultipleComponent()]
public class SelectLangButton : ButtonWidget
{
	#region данные объекта
	[InspectorCategory("Action")]
	[InspectorMargin(16)]
	[InspectorHeader("Параметры Select Lang:")]
	public MageAppUILang lang = MageAppUILang.none;

	AppState _appState;
	#endregion

	#region события виджета
	protected override void DoAwake()
	{
		_appState = AppState.Instance;
	}


	/// <summary>
	/// Вызывается из DoPress
	/// </summary>
	protected override bool DoBreakTouch()
	{
		// True when this button's language is already the current one, so pressing it again has
		// nothing to change.
		return lang == _appState.CurrentLang;
	}

	/// <summary>
	/// Обработка нажатия (вызывается из DoPress)
	/// </summary>
	protected override void DoTouch()
	{
		_appState.CurrentLang = lang;
	}
	#endregion
}
