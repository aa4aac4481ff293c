/*
 * Swaps this renderer's main texture, and optionally an _AlphaMap texture, for language-specific
 * images loaded from Resources whenever the UI language changes. Files are found by naming
 * convention from rootLocation, the GameObject name and the language name. When the language's own
 * file is missing, the default language's file is used instead.
 */
using UnityEngine;
using FullInspector;

[DisallowMultipleComponent()]
public class TextureLangSwitcher : BaseLangSwitcher
{
	#region данные объекта
	[Tooltip("Использовать режим выбора текстур с префиксом _uni для языков с неполной локализацией")]
	public bool uniMode = false;
	public string rootLocation = "UI/Textures";

	// контроллер текстур
	Renderer _renderer;
	#endregion
	
	#region локальная логика
	/// <summary>
	/// Вызывается при вызове Awake
	/// </summary>
	protected override void DoInitAwake()
	{
		_renderer = GetComponent<Renderer>();
	}

	/// <summary>
	/// Вызывается при переключении языка приложения
	/// </summary>
	/// <param name="newLang">язык ui</param>
	protected override void OnChangeLangUI(MageAppUILang newLang)
	{
		// The enum member's name forms the file suffix. For example, rootLocation UI/Textures,
		// object Logo and language ru give UI/Textures/Logo_ru, with alpha
		// UI/Textures/Logo_ru_Alpha.
		string vLang = System.Enum.GetName(newLang.GetType(), newLang);

		// In uniMode, every language that is not fully supported shares the _uni files.
		if (uniMode && !MgCommonUtils.IsFullSupportLang(newLang))
			vLang = "uni";

		// установка основной текстуры
		string vUIPath = rootLocation + "/" + name + "_" + vLang;
		Texture2D vTexture = Resources.Load<Texture2D>(vUIPath);
		if (null == vTexture)
		{
			vUIPath = rootLocation + "/" + name + "_" + AppSettings.Instance.UI.DefaultLangStr;
			vTexture = Resources.Load<Texture2D>(vUIPath);
		}
		
		// установка альфа канала
		vUIPath = rootLocation + "/" + name + "_" + vLang + "_Alpha";
		Texture2D vTextureAlpha = Resources.Load<Texture2D>(vUIPath);
		if (null == vTextureAlpha)
		{
			vUIPath = rootLocation + "/" + name + "_" + AppSettings.Instance.UI.DefaultLangStr + "_Alpha";
			vTextureAlpha = Resources.Load<Texture2D>(vUIPath);
		}
		
		// Nothing changes when no main texture is found, even if an alpha texture loaded.
		if (null != vTexture)
		{
			if (null == _renderer)
				_renderer = GetComponent<Renderer>();

			if (null != _renderer)
			{
				// Accessing material gives this renderer its own material instance.
				_renderer.material.mainTexture = vTexture;

				if (null != vTextureAlpha)
				{
					// The alpha texture is set only on shaders that declare _AlphaMap.
					if (_renderer.material.HasProperty("_AlphaMap"))
						_renderer.material.SetTexture("_AlphaMap", vTextureAlpha);
				}
			}
		}
	}
	#endregion
}
