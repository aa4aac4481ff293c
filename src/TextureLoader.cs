/*
 * Collects static helpers for textured objects: headlight textures loaded lazily from Resources,
 * cached lookups of two unlit shaders, renderer-bound sizes in world units or pixels, and a
 * full-screen fade overlay. The global alias lets other files refer to the shader helpers as
 * ShadersKeeper. On first use the overlay is found by name, given the alpha shader, scaled to
 * cover the camera's screen rect, and its starting alpha is saved. ShowFadeTexture tweens that
 * overlay's material color with HOTween over 0.25 s and calls the supplied action when the tween
 * completes.
 */
global using ShadersKeeper = TextureLoader.Shaders;
using UnityEngine;
using Holoville.HOTween;
using System;

public static class TextureLoader{

	private static Texture[] _headlightTextures;
	public static Texture[] HeadlightTextures{
		get{
			if(_headlightTextures == null){
				// Index 0 holds the normal headlight and index 1 the active one.
				_headlightTextures = new Texture[2];
				_headlightTextures[0] = Resources.Load("UI/Design/Headlight/headlight") as Texture;
				_headlightTextures[1] = Resources.Load("UI/Design/Headlight/headlight_active") as Texture;
			}
			return _headlightTextures;
		}
	}

	private static GameObject _fadeTexture;
	private static float _savedFadeTextureAlpha;
	private static GameObject FadeTexture{ 
		get{
			if(_fadeTexture == null){
				// GameObject.Find only finds active objects, so the overlay must be active on
				// first access. The lookup runs again once the cached object is destroyed, because
				// destroyed Unity objects compare equal to null.
				_fadeTexture = GameObject.Find("fadeTexture");
				if(_fadeTexture.GetComponent<Renderer>().material.shader.name != "Unlit/AlphaSelfIllumWithFade"){
					_fadeTexture.GetComponent<Renderer>().material.shader = Shaders.AlphaShader;
				}
				Vector3 scale = Vector3.one;
				// Scale is screen size divided by current bounds. With unit scale, a quad 2 units
				// wide on a 10-unit-wide screen gets x scale 5.
				scale.x = 1f/(_fadeTexture.GetComponent<Renderer>().bounds.size.x/CamerasManager.main.ScreenRectInUnits.width);
				scale.y = 1f/(_fadeTexture.GetComponent<Renderer>().bounds.size.y/CamerasManager.main.ScreenRectInUnits.height);
				_fadeTexture.transform.localScale = scale;
				_fadeTexture.transform.position = new Vector3(0f, CamerasManager.main.VerticalShift, _fadeTexture.transform.position.z);
				// This alpha is the full-cover level that FadeOut tweens up to and FadeIn starts
				// from.
				_savedFadeTextureAlpha = _fadeTexture.GetComponent<Renderer>().material.color.a;
			}
			return _fadeTexture;
		}
	}

	public static class Shaders{
		private static Shader _alphaShader;
		public static Shader AlphaShader{
			get{
				if(_alphaShader == null){
					// If Shader.Find returns null, the search is repeated on the next read.
					_alphaShader = Shader.Find("Unlit/AlphaSelfIllumWithFade");
				}
				return _alphaShader;
			}
		}

		private static Shader _hsvShader;
		public static Shader HSVShader{
			get{
				if(_hsvShader == null){
					_hsvShader = Shader.Find("Unlit/AlphaSelfIllumHSV");
				}
				return _hsvShader;
			}
		}

		public static void SetAlphaShader(Material mat){
			// A null material is ignored, and a material already using the alpha shader is left
			// unchanged.
			if(mat != null && mat.shader != AlphaShader){
				mat.shader = AlphaShader;
			}
		}
	}

	/// <summary>
	/// Renderer.bounds is the world-space axis-aligned box, so for a rotated object these sizes
	/// describe the enclosing box.
	/// </summary>
	public static Vector2 TextureSizeInUnits(GameObject textureObj){
		return new Vector2(textureObj.GetComponent<Renderer>().bounds.size.x, 
						   textureObj.GetComponent<Renderer>().bounds.size.y);
	}
	public static Vector2 TextureSizeInUnits(Renderer textureRenderer){
		return new Vector2(textureRenderer.bounds.size.x, 
						   textureRenderer.bounds.size.y);
	}

	public static float TextureWidthInUnits(GameObject textureObj){
		return textureObj.GetComponent<Renderer>().bounds.size.x;
	}
	public static float TextureWidthInUnits(Renderer textureRenderer){
		return textureRenderer.bounds.size.x;
	}

	public static float TextureHeightInUnits(GameObject textureObj){
		return textureObj.GetComponent<Renderer>().bounds.size.y;
	}

	public static Vector2 TextureSizeInPixels(GameObject textureObj){
		// Uses the main camera's world-to-screen multiplier: 2 units at 100 per unit gives 200
		// pixels.
		return new Vector2(textureObj.GetComponent<Renderer>().bounds.size.x*CamerasManager.main.WorldToScreenMultiplier, 
						   textureObj.GetComponent<Renderer>().bounds.size.y*CamerasManager.main.WorldToScreenMultiplier);
	}

	public static void ShowFadeTexture(EnumLibrary.FadeMode fadeMode, Action onCompleteAction){
		switch(fadeMode){
			// Covers the screen: the overlay is made transparent, placed at z -50 and activated,
			// then its alpha is tweened up to the saved level.
			case EnumLibrary.FadeMode.FadeOut:
				FadeTexture.GetComponent<Renderer>().material.color = new Color(FadeTexture.GetComponent<Renderer>().material.color.r, 
																				FadeTexture.GetComponent<Renderer>().material.color.g, 
																				FadeTexture.GetComponent<Renderer>().material.color.b,
																				0f);
				FadeTexture.transform.position = new Vector3(FadeTexture.transform.position.x, 
															 FadeTexture.transform.position.y,
															 -50f);
				FadeTexture.SetActive(true);
				HOTween.To(FadeTexture.GetComponent<Renderer>().material, 
					       0.25f, 
						   new TweenParms().Prop("color", new Color(FadeTexture.GetComponent<Renderer>().material.color.r, 
																		 FadeTexture.GetComponent<Renderer>().material.color.g, 
																		 FadeTexture.GetComponent<Renderer>().material.color.b,
																		 _savedFadeTextureAlpha))
										 .OnComplete(()=>{onCompleteAction();}));
				break; 
			// Uncovers the screen: alpha jumps to the saved level and tweens to 0. Only on
			// completion is the overlay deactivated and moved to z 50, after which the action
			// runs.
			case EnumLibrary.FadeMode.FadeIn:
				FadeTexture.GetComponent<Renderer>().material.color = new Color(FadeTexture.GetComponent<Renderer>().material.color.r, 
																				FadeTexture.GetComponent<Renderer>().material.color.g, 
																				FadeTexture.GetComponent<Renderer>().material.color.b,
																				_savedFadeTextureAlpha);
				HOTween.To(FadeTexture.GetComponent<Renderer>().material, 
					       0.25f, 
						   new TweenParms().Prop("color", new Color(FadeTexture.GetComponent<Renderer>().material.color.r, 
																		 FadeTexture.GetComponent<Renderer>().material.color.g, 
																		 FadeTexture.GetComponent<Renderer>().material.color.b,
																		 0f))
										 .OnComplete(()=>{
															FadeTexture.SetActive(false);
															FadeTexture.transform.position = new Vector3(FadeTexture.transform.position.x, 
																		 FadeTexture.transform.position.y,
																		 50f);
															onCompleteAction();
														  }));
				break;
			// Any other mode does nothing, and onCompleteAction is not called.
			default:
				break;
		}
	}
}
