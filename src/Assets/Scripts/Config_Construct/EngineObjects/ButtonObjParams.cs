/*
 * Holds one button's state: its GameObject, hit area, group and radio membership, lock flags,
 * state textures and the bounds read from scene files. Constructing one also registers it in the
 * shared ButtonsGroup for its group type.
 */
using UnityEngine;

namespace EngineObjects
{
	public class ButtonObjParams
	{
		public GameObject 
			gObj;

		public int
			PrevLayer;

		public bool
			bLocked,
			bClicked,
			bBadObject;

		public ButtonAreaType
			BtnArea;

		public ButtonGroupType
			ButtonGroupType;

		public ButtonsGroup 
			BtnGroup;

		public bool
			bEnabled = true;

		public Rect
			ButtonRect;

		public string
			RadioButtonGroupName = string.Empty;

		public ButtonType 
			BtnType = ButtonType.RadioButton;

		public Texture
			Texture_ActiveState,
			Texture_InactiveState;

		public int
			IndexInButtonGroup = -1;

		/// <summary>
		/// These stay at Infinity unless ButtonsImportExport reads bounds fields for the button.
		/// </summary>
		public float
			MinX = Mathf.Infinity,
			MinY = Mathf.Infinity,
			MaxX = Mathf.Infinity,
			MaxY = Mathf.Infinity;

		public ButtonObjParams(GameObject _gObj,
			ButtonAreaType _BtnArea, 
			ButtonGroupType _ButtonGroup, 
			ButtonType _BtnType, 
			Rect _ButtonRect = new Rect(),
			string _RadioButtonGroupName = "")
		{
			gObj = _gObj;
			BtnArea = _BtnArea;
			ButtonGroupType = _ButtonGroup;
			BtnType = _BtnType;

			// Joining the group also sets IndexInButtonGroup. bEnabled copies the group's flag at
			// this moment and does not follow later changes.
			BtnGroup = ButtonsGroup.CreateButtonsGroup(_ButtonGroup, this);
			bEnabled = BtnGroup.bEnabled;

			ButtonRect = _ButtonRect;
			RadioButtonGroupName = _RadioButtonGroupName;
		}
	}
	
}
