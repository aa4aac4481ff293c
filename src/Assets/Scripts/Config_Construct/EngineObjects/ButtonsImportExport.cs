/*
 * Builds a scene from a text description: it creates sprite GameObjects, registers some of them as
 * buttons, sets up the main camera, and parents everything under a root object. SetSceneSettings
 * drives the steps in order. It empties the PlayButton group, creates the "MainSceneObject" root
 * and runs ImportButtons, which fills the name-to-object and name-to-parent maps while parsing. It
 * then calls SetParents, which links the objects and discards both maps. RemoveButtons undoes an
 * import by destroying the root.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

namespace EngineObjects
{
	public static class ButtonsImportExport
	{
		public const string ChildrenSeparator = "$";
		public const string ClassSeparator = "@";
		public const string NameSeparator = "%";
		public const string FirstNameSeparator = ":";
		public const string ParameterSeparator = ";";
		public const string ValueSeparator = ",";

		public static List<AbstractButtonSetter.BtnOrObjectInfo> ObjectsList = null;

		public static List<AbstractButtonSetter.BtnOrObjectInfo> ButtonsList = null;
		/// <summary>
		/// Filled per import by CreateGameObj and consumed, then set to null, by SetParents.
		/// </summary>
		static Dictionary<string, string> ChildParentDictionary;
		static Dictionary<string, GameObject> NameObjectDictionary;
		static GameObject MainObj;

		static Dictionary<string, int> ja;


		public static void ImportButtons(string Settings)
		{
			ChildParentDictionary = new Dictionary<string, string>();
			NameObjectDictionary = new Dictionary<string, GameObject>();

			string[] CamParam,
					SplittedSettings;

			// Input is split into non-empty lines. The first line must read "label:SceneName" and
			// supplies the scene name for texture paths; every later line describes objects. A
			// trailing '\r' is trimmed so that files with Windows line ends parse the same way.
			SplittedSettings = Settings.Split("\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);

			string[] FirstParam = SplittedSettings[0].Split(FirstNameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
			for (int k = 1; k < SplittedSettings.Length; k++)
			{
				ParseParam(SplittedSettings[k].Trim("\r".ToCharArray()), FirstParam[1].Trim("\r".ToCharArray()));


			}

		}


		static void ParseParam(string ParamString, string SceneName)
		{
			// A line holds sections separated by '@'. A section whose first ':' field is "camera",
			// in any case, sets the main camera; otherwise every ':' field of the section is
			// parsed as a separate object record.
			string[] SplittedParamArr = ParamString.Split(ClassSeparator.ToCharArray());

			Transform parent = null;

			for (int i = 0; i < SplittedParamArr.Length; i++)
			{
				string[] SplittedParam = SplittedParamArr[i].Split(FirstNameSeparator.ToCharArray());
				switch (SplittedParam[0].Trim().ToLower())
				{
					case "camera":
						Camera cam = Camera.main;

						// The camera values come in this order, eleven numbers in all: background
						// r, g, b, a; position x, y, z; orthographic size; near clip; far clip;
						// depth.
						string[] splt = SplittedParam[1].Split(ValueSeparator.ToCharArray());
						int ii = 0;
						Color bckgrnd = new Color(float.Parse(splt[ii++]), float.Parse(splt[ii++]), float.Parse(splt[ii++]), float.Parse(splt[ii++]));

						Vector3 pos = new Vector3(float.Parse(splt[ii++]), float.Parse(splt[ii++]), float.Parse(splt[ii++]));
						cam.orthographicSize = float.Parse(splt[ii++]);
						cam.nearClipPlane = float.Parse(splt[ii++]);
						cam.farClipPlane = float.Parse(splt[ii++]);
						cam.depth = float.Parse(splt[ii++]);
						cam.backgroundColor = bckgrnd;

						cam.transform.position = pos;
						break;
					default:
						for (int j = 0; j < SplittedParam.Length; j++)
						{
							ParseButtonInfo(SplittedParam[j], SceneName);
						}
						break;


				}
			}

		}




		/// <summary>
		/// Reads one object record. Text from the first '$' onward isn't read here, and the rest
		/// splits on ';' into "key%value" fields whose key text isn't checked. The fields are
		/// positional: name, position and scale, then optional texture and parent, then button
		/// parameters, and finally MinX, MinY, MaxX and MaxY, e.g.
		/// "n%Play;p%0,1,5;s%1,1,1;t%play.png;pa%Menu;b%RectBtn,Interface,PushButton". Returns the
		/// created object's transform.
		/// </summary>
		static Transform ParseButtonInfo(string BtnInfo, string SceneName)
		{
			float
				MinX = Mathf.Infinity,
				MinY = Mathf.Infinity,
				MaxX = Mathf.Infinity,
                MaxY = Mathf.Infinity;
			string[] SplittedChildren,
					SplittedCreationInfo,
					SplittedCreationName,
					SplittedCreationPos,
					SplittedCreationScale,
					SplittedCreationTextr,
					SplittedCreationParent;

			SplittedChildren = BtnInfo.Split(ChildrenSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
			Transform ret = null;

			SplittedCreationInfo = SplittedChildren[0].Split(ParameterSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);

			int ind = 0;
			SplittedCreationName = SplittedCreationInfo[ind++].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
			string ObjName = SplittedCreationName[1];

			SplittedCreationPos = SplittedCreationInfo[ind++].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
			string Pos = SplittedCreationPos[1];

			SplittedCreationScale = SplittedCreationInfo[ind++].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
			string Scale = SplittedCreationScale[1];

			string PathToTexture = string.Empty;
			if (SplittedCreationInfo.Length > ind)
			{
				SplittedCreationTextr = SplittedCreationInfo[ind++].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
				if (SplittedCreationTextr.Length > 1)
				{
					PathToTexture = SplittedCreationTextr[1];
				}
			}

			string ParentName = string.Empty;
			if (SplittedCreationInfo.Length > ind)
			{
				SplittedCreationParent = SplittedCreationInfo[ind++].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
				if (SplittedCreationParent.Length > 1)
				{
					ParentName = SplittedCreationParent[1];
				}
			}

			GameObject gO = CreateGameObj(ObjName, Pos, Scale, PathToTexture, ParentName, SceneName);

			ButtonObjParams Prms = null;
			if (SplittedCreationInfo.Length > ind)
			{
				string BtnParams = SplittedCreationInfo[ind++].Trim("\r".ToCharArray());
				if (BtnParams != string.Empty)
				{
					Prms = SetButtonParams(BtnParams, gO);
				}
			}


			// The four bounds fields are read only when a button was registered, and all four must
			// then be present.
			if (SplittedCreationInfo.Length > ind && Prms != null)
			{
				SplittedCreationParent = SplittedCreationInfo[ind++].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                Prms.MinX = float.Parse(SplittedCreationParent[1]);
				SplittedCreationParent = SplittedCreationInfo[ind++].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                Prms.MinY = float.Parse(SplittedCreationParent[1]);
				SplittedCreationParent = SplittedCreationInfo[ind++].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                Prms.MaxX = float.Parse(SplittedCreationParent[1]);
				SplittedCreationParent = SplittedCreationInfo[ind++].Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                Prms.MaxY = float.Parse(SplittedCreationParent[1]);
			}
			if (gO != null)
			{
				ret = gO.transform;
			}
			return ret;
		}




		/// <summary>
		/// Reads "key%Area,Group,Type" and matches each name exactly against the enum values 0 to
		/// count-1; a name with no match keeps the default RectBtn, Common or PushButton. The
		/// button is registered without a radio group name.
		/// </summary>
		static ButtonObjParams SetButtonParams(string BtnParams, GameObject gObj)
		{
			ButtonAreaType Area = ButtonAreaType.RectBtn;
			ButtonGroupType Group = ButtonGroupType.Common;
			ButtonType Type = ButtonType.PushButton;

			string[] SplittedBtnInfo = BtnParams.Split(NameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
			SplittedBtnInfo = SplittedBtnInfo[1].Split(ValueSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
			int i = 0;

			for (ButtonAreaType t = 0; (int)t < System.Enum.GetNames(typeof(ButtonAreaType)).Length; t++)
			{
				if (t.ToString() == SplittedBtnInfo[i])
				{
					Area = t;
					break;
				}
			}

			i++;
			for (ButtonGroupType t = 0; (int)t < System.Enum.GetNames(typeof(ButtonGroupType)).Length; t++)
			{
				if (t.ToString() == SplittedBtnInfo[i])
				{
					Group = t;
					break;
				}
			}
			i++;
			for (ButtonType t = 0; (int)t < System.Enum.GetNames(typeof(ButtonType)).Length; t++)
			{
				if (t.ToString() == SplittedBtnInfo[i])
				{
					Type = t;
					break;
				}
			}
			return ButtonObj.CreateButtonObj(gObj, Area, Group, Type);
		}

		static GameObject CreateGameObj(string name, string Pos, string Scale, string PathToTexture, string ParentName, string SceneName)
		{

			// Textures load from Resources under "Scenes/<SceneName>/Textures/" by file name
			// without extension, so scene "Intro" with "art/play.png" loads
			// "Scenes/Intro/Textures/play".
			string AbsPathToTexture = "Scenes/" + SceneName + "/Textures/";

			GameObject gO = new GameObject(name);

			Shader shdr = Shader.Find("Unlit/AlphaSelfIllumWithFade");
			if (shdr == null)
			{
				shdr = Shader.Find("Unlit/Transparent");
			}
			Material newMat = new Material(shdr);
			gO.AddComponent<MeshRenderer>();
			gO.GetComponent<Renderer>().material = newMat;


			// Position needs three comma-separated numbers, and float.Parse reads them with the
			// current culture.
			string[] SplittedPos = Pos.Split(ValueSeparator.ToCharArray());
			gO.transform.position = new Vector3(float.Parse(SplittedPos[0]), float.Parse(SplittedPos[1]), float.Parse(SplittedPos[2]));
			// scale
			if (Scale != string.Empty)
			{
				string[] SplittedScale = Scale.Split(ValueSeparator.ToCharArray());
				gO.transform.localScale = new Vector3(float.Parse(SplittedScale[0]), float.Parse(SplittedScale[1]), float.Parse(SplittedScale[2]));
			}

			if (!string.IsNullOrEmpty(PathToTexture))
			{
				string path = AbsPathToTexture + System.IO.Path.GetFileNameWithoutExtension(PathToTexture);

				gO.GetComponent<Renderer>().sharedMaterial.mainTexture = (Texture2D)Resources.Load(path, typeof(Texture2D));
				// A mesh is added only when the texture loaded, sized from its pixel width and
				// height; otherwise the object has a renderer but no mesh.
				if (gO.GetComponent<Renderer>().sharedMaterial.mainTexture != null)
				{
					// add mesh
					gO.AddComponent<MeshFilter>();
					MeshFilter MFilter = gO.GetComponent<MeshFilter>();
					MFilter.sharedMesh = EngineUtils.CreateRectMesh(gO.GetComponent<Renderer>().sharedMaterial.mainTexture.width, gO.GetComponent<Renderer>().sharedMaterial.mainTexture.height);
				}

            }

            // Names must be unique within one import, because Dictionary.Add throws
            // ArgumentException on a repeated name.
            ChildParentDictionary.Add(name, ParentName);
			NameObjectDictionary.Add(name, gO);
			return gO;
		}


		public static void RemoveButtons()
		{
			// Destroying the root also destroys every object that SetParents placed below it.
			GeneralGameObject.ClearObjectsList();

			GameObject gO = GameObject.Find("MainSceneObject");
			UnityEngine.Object.DestroyImmediate(gO);
		}

		public static void SetSceneSettings(string SceneSettings)
		{
			// Entries from an earlier load are dropped from the PlayButton group before the new
			// scene adds its own.
			if (ButtonsGroup.GroupsList != null && ButtonsGroup.GroupsList.ContainsKey(ButtonGroupType.PlayButton))
			{
				ButtonsGroup BtnsGroup = ButtonsGroup.GroupsList[ButtonGroupType.PlayButton];
				if (BtnsGroup.ButtonsInGroup != null)
				{
					BtnsGroup.ButtonsInGroup.Clear();
				}
			}

			MainObj = new GameObject("MainSceneObject");
			ImportButtons(SceneSettings);
			SetParents();
		}
	

		/// <summary>
		/// An object whose parent name matches an imported object is placed under that object; an
		/// empty or unknown parent name puts it under the root. Both maps are cleared and nulled at
		/// the end, so SetParents works only once per ImportButtons.
		/// </summary>
		static void SetParents()
		{
			foreach (KeyValuePair<string, string> Pair in ChildParentDictionary)
			{
				GameObject gObj = NameObjectDictionary[Pair.Key];
				if (!string.IsNullOrEmpty(Pair.Value))
				{
					if (NameObjectDictionary.ContainsKey(Pair.Value))
					{
						GameObject Parent = NameObjectDictionary[Pair.Value];
						gObj.transform.parent = Parent.transform;
					}
					else
					{
						gObj.transform.parent = MainObj.transform;
					}

				}
				else
				{
					gObj.transform.parent = MainObj.transform;
				}
			}

			NameObjectDictionary.Clear();
			NameObjectDictionary = null;

			ChildParentDictionary.Clear();
			ChildParentDictionary = null;
		}
	}
}
