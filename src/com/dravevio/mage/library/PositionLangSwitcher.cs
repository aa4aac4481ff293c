/*
 * Moves this object's localPosition to a per-language value whenever the UI language changes,
 * through the BaseLangSwitcher hooks. Awake-time init picks the fallback position and applies the
 * current language; later switches reuse that fallback.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;

public class PositionLangSwitcher : BaseLangSwitcher
{
	#region Структуры данных

	[System.Serializable]
	public class PositionLangSwitcherSettings : BaseObject
	{
		[InspectorComment(CommentType.None, "localPosition для активного языка. None - как значение поумолчанию.")]
		public Dictionary<MageAppUILang, Vector3> positions = null;
	}
	#endregion
	
	#region данные объекта
	public PositionLangSwitcherSettings localPositions;
	
	Vector3 _defLocalPosition = Vector3.zero;
	#endregion


#region Настройка геймобъекта
	/// <summary>
	/// Вызывается при переключении языка
	/// </summary>
	/// <param name="newLang">Активный язык игры</param>
	protected override void OnChangeLangUI(MageAppUILang newLang)
	{
		transform.localPosition = localPositions.positions.SafeGet(newLang, _defLocalPosition);
	}

	/// <summary>
	/// Вызывается при вызове Awake
	/// </summary>
	protected override void DoInitAwake()
	{
		// The none entry, when present, becomes the fallback passed to SafeGet for languages
		// without their own entry. Otherwise the fallback stays Vector3.zero.
		if (localPositions.positions.ContainsKey(MageAppUILang.none))
			_defLocalPosition = localPositions.positions[MageAppUILang.none];

		transform.localPosition = localPositions.positions.SafeGet(AppState.Instance.CurrentLang, _defLocalPosition);
	}
#endregion
}
