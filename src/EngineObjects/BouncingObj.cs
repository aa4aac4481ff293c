/*
 * Applies a decaying sine bounce to an object's local scale. Each constructed BouncingObj joins a
 * static list. Bounce, called once per frame, advances every entry and writes its scale. When an
 * entry completes, Bounce stops it and, if asked, deletes its object through GeneralGameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EngineObjects
{
	public class BouncingObj
	{
		public enum BounceParam
		{
			Scale,
			Position,
			Rotation
		};
		
		private static List<BouncingObj> BouncingObjects;
		public float BounceTime;
		public bool bBouncing;
		public bool bDeleteWhenFinish;
		public float Omega;
		public float BounceAmplitude;
		public float BounceDuration;
		public float Decrement;
		
		private int ParamDimension=2;
		
		private Vector3 Param_3D;
		private Vector2 Param_2D;
		private Single Param_1D;
		
		private Vector3 InitialParamValue;		
		private Vector3 CurrentParamValue;
		
		public GameObject gObj;
		
		private BounceParam BncParam;
		
		public BouncingObj(GameObject _gObj, 
			               float NumOfBounceCycles,
						   float _BounceAmplitude,
						   float _BounceDuration,
						   float _Decrement, 
						   Vector3 _InitialParamValue, 
						   int _ParamDimension=2,
						   BounceParam _BncParam=BounceParam.Scale,
						   bool _bDeleteWhenFinish=true)
		{
			gObj=_gObj;
			
			BounceTime=0f;
			bBouncing=true;
			// Omega is in radians per unit of normalised time, so NumOfBounceCycles full
			// oscillations fit into one BounceDuration.
			Omega=NumOfBounceCycles*2*Mathf.PI;
			BounceAmplitude=_BounceAmplitude;
			BounceDuration=_BounceDuration;
			Decrement=_Decrement;
			bDeleteWhenFinish=_bDeleteWhenFinish;
			
			ParamDimension=_ParamDimension;
			
			InitialParamValue=_InitialParamValue;
			CurrentParamValue=InitialParamValue;
			
			BncParam=_BncParam;
			
			if (BouncingObjects==null)
			{
				BouncingObjects=new List<BouncingObj>();
			}
			
			BouncingObjects.Add(this);

            new GeneralGameObject(this);
		}
		
		public static void Bounce()
		{
			if (BouncingObjects==null)
			{
				return;
			}

			float t=Time.deltaTime;
			for (int i=BouncingObjects.Count-1;  i>=0; i--)
			{
				BouncingObj bObj=BouncingObjects[i];
				if (bObj.gObj==null)
				{
					int index=BouncingObjects.IndexOf(bObj);
					BouncingObjects.RemoveAt(index);
				}
				else
				{
					if (bObj.bBouncing)
					{
						// BounceTime is normalised and reaches 1 after BounceDuration seconds of
						// Time.deltaTime.
						float shift=t/bObj.BounceDuration;
						
						bObj.BounceTime+=shift;

						switch (bObj.BncParam)
						{
							case BounceParam.Scale:
								// The value written here is the one computed on the previous call,
								// so the first call writes the initial scale; z is forced to 1.
								bObj.gObj.transform.localScale=new Vector3(bObj.CurrentParamValue.x, bObj.CurrentParamValue.y, 1.0f);
								break;
							case BounceParam.Position:
								break;
							case BounceParam.Rotation:
								break;
						}
						
						
					    if (bObj.BounceTime>=1f)
						{
							bObj.bBouncing=false;
							
					        bObj.CurrentParamValue=bObj.InitialParamValue;
							
							if (bObj.bDeleteWhenFinish)
							{
								GeneralGameObject.CheckAndDelete(bObj.gObj);
								
								int index=BouncingObjects.IndexOf(bObj);
								BouncingObjects.RemoveAt(index);
								bObj = null;
							}
						}
						else
						{
							// Amplitude decays by exp(-Decrement·t). With the standard values (2
							// cycles, amplitude 0.1, decrement 2.5) at t=0.125, the sine is 1 and
							// the decay factor is exp(-0.3125)≈0.73, giving a scale about 1.073
							// times the initial.
							float shift_value=bObj.BounceAmplitude*Mathf.Exp(-bObj.BounceTime*bObj.Decrement)*Mathf.Sin(bObj.Omega*bObj.BounceTime);
							
							bObj.CurrentParamValue=bObj.InitialParamValue*(1+shift_value);
							
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Empties the registry without touching the objects, so they stop bouncing wherever they
		/// are.
		/// </summary>
		public static void ClearList()
		{
			if (BouncingObjects!=null)
			{
				BouncingObjects.Clear();
			}
		}
		
		/// <summary>
		/// Bounces two cycles over 1.5 seconds at 10 percent amplitude around the object's current
		/// scale, and deletes the object when done.
		/// </summary>
		public static void CreateStandardBounceObj(GameObject gObj)
		{
			new BouncingObj(gObj,
										            2f,
										            0.1f,
										            1.5f,
										            2.5f,
										            gObj.transform.localScale,
										            2,
										            BounceParam.Scale,true);
		}
	}
}
