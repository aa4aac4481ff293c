/*
 * Declares two plain data containers. One describes an object or button to place: position, scale,
 * texture, children, settings-set name, animations, sounds, parent and bounds. The other holds
 * button settings, all as raw strings.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using UnityEngine;

namespace EngineObjects
{
	public static class AbstractButtonSetter
	{
		public class BtnOrObjectInfo
		{
			public GameObject gObj=null;
			public Vector3 pos=Vector3.zero;
			public Vector3 scale=Vector3.zero;
			public string TextureName=null;
			public string ListOfChildren=null;
			public string ButtonSettingsSet=null;
			
			public List<string> Animations;
			public List<string> Sounds;
			
			public GameObject Parent=null;
			
			public bool bThisIsButton=false;
			
			/// <summary>
			/// All four limits, the maxima included, start at positive infinity.
			/// </summary>
			public float MinX=Mathf.Infinity;
			public float MinY=Mathf.Infinity;
			public float MaxX=Mathf.Infinity;
			public float MaxY=Mathf.Infinity;
		}
		
		public class ButtonSettingsSet
		{
			public string AreaType;
			public string ButtonGroup;
			public string BtnType;
			public string bLockAllGroups;
			public string bLockOwnGroup;
			public string LockingInterval;
		}
	}


}
