/*
 * Keeps a static registry of clickable sprite buttons and resolves pointer clicks against it.
 * Sprite objects are built from Resources textures as a mesh with an unlit material and cached by
 * name. Each is then wrapped in ButtonObjParams, which joins the button to its ButtonsGroup, and
 * radio buttons are also listed under their radio group name. CheckButtons is the per-call entry.
 * It hit-tests every button that is unlocked and in an unlocked group against the pointer's world
 * position, records the front-most hit in ClickedButton, and then starts a drag or switches the
 * radio group for that button. ClearLists resets the registries and can keep Interface buttons.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EngineObjects
{
	public class ButtonObj
	{
		/// <summary>
		/// Every registered button, keyed by its GameObject; the click scan walks only this
		/// dictionary, so only objects passed through CreateButtonObj can be hit.
		/// </summary>
		static Dictionary<GameObject, ButtonObjParams> ButtonsList;
		/// <summary>
		/// Sprite objects made by the name-based CreateButtonObj, keyed by object name, so a later
		/// call with the same name reuses the object.
		/// </summary>
		static Dictionary<string, GameObject> CreatedObjects;
		public static bool bKeepInterfaceButtons = true;

		/// <summary>
		/// Radio buttons listed per radio group name; the empty name is a valid key, so radio
		/// buttons created without a name all share one group.
		/// </summary>
		static Dictionary<string, List<ButtonObjParams>> RadioButtons;

		public static bool
			bNullObjMet;

		/// <summary>
		/// Last button hit by the click scan; within this class it is only overwritten, never
		/// cleared, so it keeps its value across calls.
		/// </summary>
		public static ButtonObjParams
			ClickedButton;

		public static void ClearLists()
		{
			if (CreatedObjects != null)
			{
				CreatedObjects.Clear();
			}

			if (RadioButtons != null)
			{
				RadioButtons.Clear();
			}

			if (ButtonsList != null)
			{
				if (!bKeepInterfaceButtons)
				{
					ButtonsList.Clear();
				}
				else
				{
					Dictionary<GameObject, ButtonObjParams> ButtonsListSave = new Dictionary<GameObject, ButtonObjParams>();

					// Kept entries are copied into a new dictionary rather than removed in place,
					// because removing from a Dictionary while enumerating it throws.
					foreach (KeyValuePair<GameObject, ButtonObjParams> Pair in ButtonsList)
					{
						if (Pair.Value.ButtonGroupType == ButtonGroupType.Interface)
						{
							ButtonsListSave.Add(Pair.Key, Pair.Value);
						}
					}

					ButtonsList = ButtonsListSave;
				}
			}
		}

		public static GameObject CreateObjectFromTexture(string ObjectName, string PathToObjTexture)
		{
			GameObject gObj;

			// If the path has no texture, an asset of the same name with "_copy" appended is
			// tried; one of the two must load, because the texture's width and height size the
			// mesh.
			Texture tex = Resources.Load<Texture>(PathToObjTexture);
			if (tex == null)
			{
				tex = Resources.Load<Texture>(PathToObjTexture + "_copy");
			}

			float wdt = tex.width;
			float hgt = tex.height;

			gObj = new GameObject(ObjectName);

			gObj.AddComponent<MeshFilter>();

			MeshFilter meshF = gObj.GetComponent<MeshFilter>();
			meshF.sharedMesh = MeshUtils.CreateRectMesh(wdt, hgt);
			meshF.sharedMesh.name = gObj.name;
            
			// Shader.Find returns null when the shader isn't available, so the built-in
			// Unlit/Transparent shader is the fallback.
			Shader shdr = Shader.Find("Unlit/AlphaSelfIllumWithFade");
			if (shdr == null)
			{
				shdr = Shader.Find("Unlit/Transparent");
			}
			Material newMat = new Material(shdr);
			newMat.mainTexture = tex;

			gObj.AddComponent<MeshRenderer>();
			gObj.GetComponent<Renderer>().material = newMat;

			return gObj;
		}


		/// <summary>
		/// Builds the same object as the path-only overload, but a texture passed in is used as is,
		/// and the path is read only when tex is null.
		/// </summary>
		public static GameObject CreateObjectFromTexture(string ObjectName, Texture tex, string PathToObjTexture)
		{
			if (tex == null)
			{
				tex = Resources.Load<Texture>(PathToObjTexture);
				if (tex == null)
				{
					tex = Resources.Load<Texture>(PathToObjTexture + "_copy");
				}
			}

			float wdt = tex.width;
			float hgt = tex.height;

			GameObject gObj;
			gObj = new GameObject(ObjectName);

			gObj.AddComponent<MeshFilter>();

			MeshFilter meshF = gObj.GetComponent<MeshFilter>();
			meshF.sharedMesh = MeshUtils.CreateRectMesh(wdt, hgt);
			meshF.sharedMesh.name = gObj.name;

			Shader shdr = Shader.Find("Unlit/AlphaSelfIllumWithFade");
			if (shdr == null)
			{
				shdr = Shader.Find("Unlit/Transparent");
			}
			Material newMat = new Material(shdr);
			newMat.mainTexture = tex;

			gObj.AddComponent<MeshRenderer>();
			gObj.GetComponent<Renderer>().material = newMat;

			return gObj;

		}

		public static ButtonObjParams CreateButtonObj(
			string ObjectName,
			string PathToObjTexture,
			bool _bLockOwnGroup,
			bool _bLockAllGroups,
			float LockingInterval,
			ButtonAreaType BtnArea = ButtonAreaType.RectBtn,
			ButtonGroupType ButtonGroup = ButtonGroupType.Common,
			ButtonType BtnType = ButtonType.PushButton)
		{
			if (string.IsNullOrEmpty(ObjectName) || string.IsNullOrEmpty(PathToObjTexture))
			{
				return null;
			}

			GameObject gO = null;

			if (CreatedObjects == null)
			{
				CreatedObjects = new Dictionary<string, GameObject>();
			}

			// A cached object is reused only if its texture name equals the requested file name
			// without extension, e.g. path "Buttons/play.png" matches a texture named "play"; on a
			// mismatch gO stays null and the overload below returns null.
			if (CreatedObjects.ContainsKey(ObjectName))
			{
				GameObject gObj = CreatedObjects[ObjectName];
				string CreatedTexName = gObj.GetComponent<Renderer>().sharedMaterial.mainTexture.name.Trim();
				string WantedTexName = System.IO.Path.GetFileNameWithoutExtension(PathToObjTexture).Trim();

				if (CreatedTexName == WantedTexName)
				{
					gO = CreatedObjects[ObjectName];
				}
			}
			else
			{
				gO = CreateObjectFromTexture(ObjectName, PathToObjTexture);
				CreatedObjects.Add(ObjectName, gO);
			}

			if (ButtonsList == null)
			{
				ButtonsList = new Dictionary<GameObject, ButtonObjParams>();
			}

			return CreateButtonObj(
				gO,
				BtnArea,
				ButtonGroup,
				BtnType);
		}


		public static ButtonObjParams CreateButtonObj(
			GameObject gObj,
			ButtonAreaType BtnArea = ButtonAreaType.RectBtn,
			ButtonGroupType ButtonGroup = ButtonGroupType.Common,
			ButtonType BtnType = ButtonType.PushButton,
			Rect r = new Rect(),
			string RadioButtonGroupName = "")
		{
			if (gObj == null)
			{
				return null;
			}

			if (ButtonsList == null)
			{
				ButtonsList = new Dictionary<GameObject, ButtonObjParams>();
			}

			// Registering the same GameObject again returns its existing parameters, so the group
			// and radio lists don't receive duplicates.
			if (ButtonsList.ContainsKey(gObj))
			{
				return ButtonsList[gObj];
			}

			// Constructing the parameters already appends the button to its ButtonsGroup, which is
			// why this happens only after the duplicate check.
			ButtonObjParams btnPrms = new ButtonObjParams(
				gObj,
				BtnArea,
				ButtonGroup,
				BtnType,
				r,
				RadioButtonGroupName);

			if (!ButtonsList.ContainsKey(gObj))
			{
				if (BtnType == ButtonType.RadioButton)
				{
					List<ButtonObjParams> RBGroup = null;
					if (RadioButtons == null)
					{
						RadioButtons = new Dictionary<string, List<ButtonObjParams>>();
						RBGroup = new List<ButtonObjParams>();
						RadioButtons.Add(RadioButtonGroupName, RBGroup);
					}
					else
					{
						if (RadioButtons.ContainsKey(RadioButtonGroupName))
						{
							RBGroup = RadioButtons[RadioButtonGroupName];
						}
						else
						{
							RBGroup = new List<ButtonObjParams>();
							RadioButtons.Add(RadioButtonGroupName, RBGroup);
						}
					}

					RBGroup.Add(btnPrms);
				}

				ButtonsList.Add(btnPrms.gObj, btnPrms);

				if (GeneralGameObject.GeneralObjectsList == null)
				{
					GeneralGameObject.GeneralObjectsList = new Dictionary<GameObject, GeneralGameObject>();
				}
				// A GeneralGameObject is built from the parameters only when none exists for this
				// object; the instance isn't stored here.
				if (!GeneralGameObject.GeneralObjectsList.ContainsKey(gObj))
				{
					new GeneralGameObject(btnPrms);
				}
			}

			return btnPrms;
		}

		/// <summary>
		/// Every member of the button's radio group is unlocked and shown with its inactive
		/// texture, then the chosen one is locked and shown with its active texture. Because the
		/// click scan skips locked buttons, the selected button can't be clicked again until
		/// another member is chosen. The button's radio group name must be a key in RadioButtons.
		/// </summary>
		public static void SwitchRadioButton(ButtonObjParams btnObj)
		{
			List<ButtonObjParams> RBGroup = RadioButtons[btnObj.RadioButtonGroupName];

			// Listeners receive the chosen button before any lock or texture changes.
			Messenger.Broadcast("RadioButtonReleased", btnObj);
			for (int ind = 0; ind < RBGroup.Count; ind++)
			{
				ButtonObjParams btnParams = RBGroup[ind];
				btnParams.bLocked = false;

				if (btnParams.Texture_ActiveState != null || btnParams.Texture_InactiveState != null)
				{
					btnParams.gObj.GetComponent<Renderer>().sharedMaterial.mainTexture = btnParams.Texture_InactiveState;
				}
			}

			btnObj.bLocked = true;
			if (btnObj.Texture_ActiveState != null || btnObj.Texture_InactiveState != null)
			{
				btnObj.gObj.GetComponent<Renderer>().sharedMaterial.mainTexture = btnObj.Texture_ActiveState;
			}
		}

		/// <summary>
		/// Shows or hides the first button in the group whose name contains PartOfButtonName,
		/// ignoring case, e.g. "play" matches "BtnPlay_01". A hidden button is also locked, so the
		/// click scan ignores it. The group must already exist in ButtonsGroup.GroupsList.
		/// </summary>
		public static void ActivateButton(ButtonGroupType ButtonGrpType, string PartOfButtonName, bool bSetActive)
		{
			ButtonsGroup ButtonGrp = ButtonsGroup.GroupsList[ButtonGrpType];

			foreach (ButtonObjParams btnObj in ButtonGrp.ButtonsInGroup)
			{
				if (btnObj.gObj.name.ToLower().Contains(PartOfButtonName.ToLower()))
				{
					if (btnObj.gObj.GetComponent<Renderer>() != null)
					{
						btnObj.gObj.GetComponent<Renderer>().enabled = bSetActive;
					}
					btnObj.bLocked = !bSetActive;
					break;
				}
			}
		}

		/// <summary>
		/// Copies the BoxCollider's world-space x/y bounds into ButtonRect, which the click scan
		/// uses for objects without a Renderer; without a collider the rectangle is left as it was.
		/// </summary>
		public static void RenewButtonRectangleParams(ButtonObjParams Btn)
		{
			BoxCollider bCol = Btn.gObj.GetComponent<BoxCollider>();

			if (bCol != null)
			{
				Btn.ButtonRect = new Rect(bCol.bounds.min.x, bCol.bounds.min.y, bCol.bounds.size.x, bCol.bounds.size.y);
			}
		}

		/// <summary>
		/// CheckButtons_Rect never returns null and sets ClickedButton itself during the scan; the
		/// drag and radio handling below act on that field.
		/// </summary>
		static void CheckClick()
		{
			ButtonObjParams[] ClickedButtons = CheckButtons_Rect();

			ButtonObjParams ClkedBtn = null;
			if (ClickedButtons != null)
			{
				ClkedBtn = CheckButtons_Alpha(ClickedButtons);
				if (ClkedBtn != null)
				{
					ClickedButton = ClkedBtn;
				}

				if (ClickedButton != null)
				{
					if (ClickedButton.ButtonGroupType == ButtonGroupType.Draggable)
					{
						DraggedObj.CurrentDraggedObj = new DraggedObj(ClickedButton.gObj);
					}

					if (ClickedButton.BtnType == ButtonType.RadioButton)
					{
						SwitchRadioButton(ClickedButton);
					}
				}

			}
		}

		/// <summary>
		/// Hit-tests the pointer against each unlocked button in world x/y, with edges inclusive. A
		/// hit is kept only if its z is no greater than that of every earlier hit. For example,
		/// with hits at z 5, then 2, then 3, the array holds the z 5 and z 2 buttons and
		/// ClickedButton ends on the z 2 one. The array is sized to ButtonsList.Count, so the slots
		/// after the hits are null.
		/// </summary>
		static ButtonObjParams[] CheckButtons_Rect()
		{
			Vector3 mousePos = InputMT.mousePosition;
			// The ray origin gives the pointer's world position, and only its x and y are kept.
			Vector2 mPos2D = Camera.main.ScreenPointToRay(mousePos).origin;

			float MinZ = Mathf.Infinity;
            ButtonObjParams[] ClickedButtons = new ButtonObjParams[ButtonsList.Count];
			int NumCl = 0;

			foreach (KeyValuePair<GameObject, ButtonObjParams> Pair in ButtonsList)
			{
				if (Pair.Value.bLocked || Pair.Value.BtnGroup.bLocked)
				{
					continue;
				}

				GameObject gObj = Pair.Value.gObj;

				if (gObj == null)
				{
					continue;
				}


				bool BtnRectClicked = false;

				// Renderer bounds are used when there is a Renderer; otherwise the stored
				// ButtonRect is used.
				if (gObj.GetComponent<Renderer>() != null)
				{
					Bounds b = gObj.GetComponent<Renderer>().bounds;

					BtnRectClicked = (mPos2D.x >= b.min.x && mPos2D.y >= b.min.y && mPos2D.x <= b.max.x && mPos2D.y <= b.max.y);
				}
				else
				{
					Rect BtnR = Pair.Value.ButtonRect;
					BtnRectClicked = (mPos2D.x >= BtnR.xMin && mPos2D.y >= BtnR.yMin && mPos2D.x <= BtnR.xMax && mPos2D.y <= BtnR.yMax);
				}

				if (BtnRectClicked)
				{
					// MinZ is lowered by any hit, but only RectBtn buttons are recorded, so a
					// closer hit of another area type hides farther RectBtn hits.
					if (MinZ >= gObj.transform.position.z)
					{
						MinZ = gObj.transform.position.z;

                        if (Pair.Value.BtnArea == ButtonAreaType.RectBtn)
                        {
                            ClickedButton = Pair.Value;
                            ClickedButtons[NumCl] = ClickedButton;
                            NumCl++;
                        }
					}
				}
			}

            return ClickedButtons;
		}

		static ButtonObjParams CheckButtons_Alpha(ButtonObjParams[] ClickedButtons)
		{
			ButtonObjParams BtnObj = null;

			foreach (ButtonObjParams Btn in ClickedButtons)
			{

			}

			return BtnObj;
		}

		static ButtonObjParams CheckButtons_Tex(ButtonObjParams[] ClickedButtons)
		{
			ButtonObjParams BtnObj = null;

			foreach (ButtonObjParams Btn in ClickedButtons)
			{

			}

			return BtnObj;
		}

		/// <summary>
		/// Runs one pointer check and does nothing until at least one button has been registered.
		/// </summary>
		public static void CheckButtons()
		{
			if (ButtonsList == null)
			{
				return;
			}

			CheckClick();

			foreach (KeyValuePair<GameObject, ButtonObjParams> Pair in ButtonsList)
			{
				ButtonObjParams Btn = Pair.Value;

				if (Btn.gObj == null)
				{
					continue;
				}
			}
		}
	}

}
