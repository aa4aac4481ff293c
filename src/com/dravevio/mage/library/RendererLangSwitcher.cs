/*
 * Switches Renderer.enabled on configured objects by UI language instead of activating
 * GameObjects. At Awake-time init, the two settings dictionaries are reduced to Renderer lookups,
 * skipping null objects and objects without a Renderer. Each language change then walks those
 * lookups. Objects in the activate map are visible only for their own language; objects in the
 * deactivate map are hidden only for theirs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FullInspector;

[DisallowMultipleComponent()]
public class RendererLangSwitcher : BaseLangSwitcher
{
	#region структуры данных
	/// <summary>
	/// задание из каких объектов активировать рендереры для переключения активности рендерера
	/// </summary>
	[System.Serializable]
	public class RendererLangSwitcherSettings: BaseObject
	{
		[InspectorComment(CommentType.None, "Словарь объектов из которых активируется для активного языка")]
		public Dictionary<MageAppUILang, GameObject> activateRendererCurrLang = null;
		[InspectorComment(CommentType.None, "Словарь объектов из которого активируются для неактивных языков")]
		public Dictionary<MageAppUILang, GameObject> deactivateRendererCurrLang = null;
	}
	#endregion

	#region данные объекта
	[InspectorMargin(16)]
	[InspectorHeader("Параметры Lang Switcher:")]
	public RendererLangSwitcherSettings settings;

	// pool компонентов для активации в режиме работы
	[NonSerialized]
	Dictionary<MageAppUILang, Renderer> _activateRenderers = new Dictionary<MageAppUILang, Renderer>();
	/// <summary>
	/// Both lookups are filled only by DoInitAwake and kept out of Unity serialization. Example:
	/// activate map {en: A, ru: B} and deactivate map {ru: C}. Switching to ru enables B and
	/// disables A and C; switching to en enables A and C and disables B.
	/// </summary>
	[NonSerialized]
	Dictionary<MageAppUILang, Renderer> _deactivateRenderers = new Dictionary<MageAppUILang, Renderer>();
	#endregion

	#region локальная логика
	/// <summary>
	/// Вызывается при переключении языка приложения
	/// </summary>
	/// <param name="newLang">язык ui</param>
	protected override void OnChangeLangUI(MageAppUILang newLang)
	{
		// активировать
		foreach (KeyValuePair<MageAppUILang, Renderer> kv in _activateRenderers)
			kv.Value.enabled = kv.Key == newLang ? true : false;

		// деактивировать
		foreach (KeyValuePair<MageAppUILang, Renderer> kv in _deactivateRenderers)
			kv.Value.enabled = kv.Key == newLang ? false : true;
	}

	/// <summary>
	/// Вызывается при вызове Awake
	/// </summary>
	protected override void DoInitAwake()
	{
		Renderer vRenderer;
		// рендереры для режима активации
		if (null != settings.activateRendererCurrLang)
			foreach (KeyValuePair<MageAppUILang, GameObject> item in settings.activateRendererCurrLang)
			{
				if (null != item.Value)
				{
					// Only the Renderer on the object itself is taken, not its children's. A
					// language whose object lacks one is simply never toggled.
					vRenderer = item.Value.GetComponent<Renderer>();
					if (null != vRenderer)
						_activateRenderers.Add(item.Key, vRenderer);
				}
			}

		// рендереры для режима дезактивации
		if (null != settings.deactivateRendererCurrLang)
			foreach (KeyValuePair<MageAppUILang, GameObject> item in settings.deactivateRendererCurrLang)
			{
				if (null != item.Value)
				{
					vRenderer = item.Value.GetComponent<Renderer>();
					if (null != vRenderer)
						_deactivateRenderers.Add(item.Key, vRenderer);
				}
			}
	}
	#endregion
}
