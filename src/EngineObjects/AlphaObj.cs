/*
 * Fades material alpha over time for GameObjects and their descendants. Constructing an AlphaObj
 * records the start and target alpha and adds the entry to the static AlphaObjects list.
 * ChangeAlpha must then be called once per frame to advance every entry, snap it to the target
 * when its timer reaches 1, and optionally destroy its object. SetAlpha changes alpha at once
 * without registering anything. CreateFadingScreen builds a camera-sized quad and can start such a
 * fade on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EngineObjects
{
	public class AlphaObj
	{
		public static List<AlphaObj> AlphaObjects;
		public GameObject gObj;
		public static bool bNullObjMet=false;
		
		public float FinalAlpha;
		public float OrigAlpha;
		public float timer;
		public float TimeScale=1.0f;
		public float shift;
		public float direction=1.0f;
		
		public bool bDeleteWhenFinish=true;
		public bool bAlphaChanging=false;
		public static bool bAlphaObjects=false;
		public bool bBadObject=false;
		
		public string name;
		
		public static float FadingScreenDistFromCamera=10.0f;
		
		public AlphaObj(GameObject _gObj, float _FinalAlpha, 
			            bool _bDeleteWhenFinish=true, 
			            float _TimeScale=1.0f, 
			            bool bApplyToChildren=true)
		{
			// A null object returns before anything is created or registered.
			if (_gObj==null)
			{
				return;
			}

			if (AlphaObjects==null)
			{
				AlphaObjects=new List<AlphaObj>();
			}
			
			bool bHasColor=false;
			gObj=_gObj;
			
			if (gObj.GetComponent<Renderer>()!=null && gObj.GetComponent<Renderer>().sharedMaterial!=null && gObj.GetComponent<Renderer>().sharedMaterial.HasProperty("_Color"))
			{
				bHasColor=true;
			}
			
			// Only objects whose material has a _Color property are registered; the others are
			// skipped, but their children are still visited below.
			if (bHasColor)
			{				
				gObj.GetComponent<Renderer>().enabled=true;
				
				name=_gObj.name;
				OrigAlpha=gObj.GetComponent<Renderer>().sharedMaterial.color.a;
				
                bDeleteWhenFinish = _bDeleteWhenFinish;
                TimeScale = _TimeScale;
                // A zero or negative scale is replaced by a tiny positive one, so the division in
                // ChangeAlpha never divides by zero; such a fade ends on its first call.
                if (TimeScale <= 0f)
                {
                    TimeScale = 1E-06f;
                }
                FinalAlpha = _FinalAlpha;
                bAlphaChanging = true;
                timer = 0f;
                // shift is the whole alpha change. ChangeAlpha adds shift times each frame's
                // fraction, and the fractions sum to 1. Example: fading 1 to 0 with TimeScale 2
                // and a 0.02 step moves alpha by 0.01 per call for 100 calls.
                shift = FinalAlpha - OrigAlpha;

                new GeneralGameObject(this);
                AlphaObjects.Add(this);
			
			}
			
			// Each child gets its own AlphaObj with the same arguments, so the hierarchy fades
			// together while each entry finishes on its own.
			if (bApplyToChildren)
			{
				Transform T=gObj.transform;
				foreach (Transform ChildCandidate in T)
				{
					new AlphaObj(ChildCandidate.gameObject,_FinalAlpha, _bDeleteWhenFinish, _TimeScale,bApplyToChildren);
				}
			}
		}
		
		public static AlphaObj CreateAlphaObj(GameObject _gObj, float _FinalAlpha, 
			            bool _bDeleteWhenFinish=true, 
			            float _TimeScale=1.0f, 
			            bool bApplyToChildren=true)
		{
			return new AlphaObj(_gObj, _FinalAlpha, _bDeleteWhenFinish, _TimeScale, bApplyToChildren);
		}

        public static void SetAlpha(GameObject wObj, float _Alpha, bool bApplyToChildren = true)
        {
            if (wObj == null)
            {
                return;
            }


            bool bHasColor = false;

            if (wObj.GetComponent<Renderer>() != null && wObj.GetComponent<Renderer>().sharedMaterial != null &&
                wObj.GetComponent<Renderer>().sharedMaterial.HasProperty("_Color"))
            {
                bHasColor = true;
            }

            if (bHasColor)
            {
                // The colour is written to sharedMaterial, so every renderer sharing that material
                // changes too.
                wObj.GetComponent<Renderer>().enabled = true;

                Color MaterialColor = wObj.GetComponent<Renderer>().sharedMaterial.color;
                MaterialColor.a = _Alpha;
                wObj.GetComponent<Renderer>().sharedMaterial.color = MaterialColor;
            }

            if (bApplyToChildren)
            {
                Transform T = wObj.transform;
                foreach (Transform ChildCandidate in T)
                {
                    SetAlpha(ChildCandidate.gameObject, _Alpha, bApplyToChildren);
                }
            }
        }
		
		public void Initialize()
		{
			bNullObjMet=false;
		}
		

		
		public static void Delete(AlphaObj aObj, bool bDeleteChildren=true)
		{
			if (aObj==null)
			{
				return;
			}
			if (aObj.gObj==null)
			{
				return;
			}
			
			// Nothing is destroyed unless GeneralGameObject has an entry keyed by this object.
			if (GeneralGameObject.GeneralObjectsList.ContainsKey(aObj.gObj))
			{
				GeneralGameObject ggObj=GeneralGameObject.GeneralObjectsList[aObj.gObj];
				GeneralGameObject.Delete(ggObj);
				
				if (bDeleteChildren)
				{
					DeleteChildren(aObj.gObj.transform);
				}
				UnityEngine.Object.Destroy(aObj.gObj);
			}
		}
		
		private static void DeleteChildren(Transform Parent)
		{
			foreach (Transform ChildCandidate in Parent)
			{
				DeleteChildren(ChildCandidate);
			}
			
			UnityEngine.Object.Destroy(Parent.gameObject);
		}
		
		
		public static void ChangeAlpha()
		{
			if (AlphaObjects==null)
			{
				return;
			}
			
			// Walking backwards keeps removals from shifting entries not yet visited.
			for (int i=AlphaObjects.Count-1; i>=0; i--)
			{
				AlphaObj aObj=AlphaObjects[i];
				
				// An entry whose object was destroyed elsewhere is dropped, and bNullObjMet is
				// set.
				if (aObj.gObj==null)
				{
					aObj.bBadObject=true;
					aObj.timer=1.0f;
					bNullObjMet=true;
					aObj.bBadObject=true;
					AlphaObjects.RemoveAt(i);
					continue;
				}
				
				
				if (!aObj.bBadObject)
				{
					float time_shift=CommonVariables.TimeDelta/aObj.TimeScale;
				
					aObj.timer+=time_shift;
				
					// This reads and writes renderer.material, the per-renderer instance, whereas
					// OrigAlpha came from sharedMaterial.
					Color AlphaColor=aObj.gObj.GetComponent<Renderer>().material.color;
					float AlphaCurrentCalculated=AlphaColor.a;
					AlphaCurrentCalculated+=time_shift*aObj.shift;
					AlphaColor.a=AlphaCurrentCalculated;
					aObj.gObj.GetComponent<Renderer>().material.color=AlphaColor;
				}
				
				
				// Finishing snaps alpha exactly to FinalAlpha, so rounding in the per-frame steps
				// cannot leave it off target.
				if (aObj.timer>=1.0f)
				{
					Color FinalAlphaColor=aObj.gObj.GetComponent<Renderer>().material.color;
					FinalAlphaColor.a=aObj.FinalAlpha;
					aObj.gObj.GetComponent<Renderer>().material.color=FinalAlphaColor;
					aObj.bAlphaChanging=false;
					int index=AlphaObjects.IndexOf(aObj);
					AlphaObjects.RemoveAt(index);
					if (aObj.bDeleteWhenFinish)
					{
						Delete(aObj);
					}
				}
			}
		}
		
		
		public static GameObject CreateFadingScreen(Color _Color, 
			                                        Texture ScreenTexture, 
			                                        GameObject Parent, 
			                                        bool bFromZeroToOne=true, 
			                                        float _TimeScale=1f, 
			                                        bool bDeleteWhenFinish=false, 
			                                        float z=Mathf.Infinity)
		{			
			// An orthographic camera sees twice orthographicSize vertically. The 2.1 factor makes
			// the quad a little larger than the view, and the width follows from the aspect ratio.
			float GlobalCameraHeight=Camera.main.orthographicSize*2.1f;
            float GlobalCameraWidth = GlobalCameraHeight * Camera.main.aspect;
            Rect r = new Rect(0f, 0f, GlobalCameraWidth, GlobalCameraHeight);
			
			GameObject FadingScreen=MeshUtils.Sprite(r, false);
			
			Shader sh=Shader.Find("Unlit/AlphaSelfIllumWithFade");
			FadingScreen.GetComponent<Renderer>().material=new Material(sh);
			
			FadingScreen.GetComponent<Renderer>().sharedMaterial.mainTexture=ScreenTexture;
			FadingScreen.GetComponent<Renderer>().sharedMaterial.color=_Color;
			
			FadingScreen.transform.parent=Parent.transform;
			// The quad is offset by half its width and height and placed
			// FadingScreenDistFromCamera along the parent's local z.
			FadingScreen.transform.localPosition=new Vector3(-1f*r.width/2f, -1f*r.height/2f, FadingScreenDistFromCamera);
			
			Vector3 pos=FadingScreen.transform.position;
			
			// Infinity, the default, keeps that z; any other value overrides the world z.
			if (z!=Mathf.Infinity)
			{
				pos.z=z;
				FadingScreen.transform.position=pos;
			}
			
			FadingScreen.AddComponent<BoxCollider>();
			BoxCollider FSBoxCollider=FadingScreen.GetComponent<BoxCollider>();
			if (FSBoxCollider)
			{
				FSBoxCollider.enabled=true;
			}
			
			// A zero or negative time scale leaves the screen static at _Color's alpha. Otherwise
			// it fades from that alpha to 1 or to 0.
			if (_TimeScale>0.0f)
			{
				float FinalAlpha=0.0f;
				if (bFromZeroToOne) {FinalAlpha=1.0f;}
						
				new AlphaObj(FadingScreen,FinalAlpha,bDeleteWhenFinish,_TimeScale);
			}
					
			return FadingScreen;
		}
	}
}
