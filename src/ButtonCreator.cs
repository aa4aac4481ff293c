/*
 * Turns the GameObject this is attached to into a button through ButtonObj.CreateButtonObj, once.
 * It uses the renderer's textured material when there is one, and otherwise uses the BoxCollider's
 * world bounds as the button rectangle.
 */
using UnityEngine;
using EngineObjects;

public class ButtonCreator : MonoBehaviour
{
	private bool bButtonCreated=false;
	public ButtonAreaType AreaType;
	public ButtonGroupType ButtonGroup;
	public ButtonType BtnType;
	public string RadioButtonGroupName=string.Empty;
	ButtonObjParams btnObj=null;

	void Update ()
	{
		// Start already runs CreateButton and sets the flag, so this branch normally never fires
		// after Start.
		if (!bButtonCreated) 
		{
			CreateButton();
		}
	}
	
	private void CreateButton()
    {
		#region 
		bButtonCreated=true;
		bool bNoTexture=true;
		
		if (gameObject.GetComponent<Renderer>()!=null && gameObject.GetComponent<Renderer>().sharedMaterial!=null && gameObject.GetComponent<Renderer>().sharedMaterial.mainTexture!=null)
		{
			bNoTexture=false;
			
			btnObj=ButtonObj.CreateButtonObj(gameObject,AreaType, ButtonGroup, BtnType, new Rect(), RadioButtonGroupName);
		}
		
		// With neither a textured material nor a BoxCollider, btnObj stays null.
		if (bNoTexture)
		{
			BoxCollider boxCollider=gameObject.GetComponent<BoxCollider>();
			if (boxCollider!=null)
			{
				Rect r=new Rect(boxCollider.bounds.min.x,
				                boxCollider.bounds.min.y,
				                boxCollider.bounds.size.x,
				                boxCollider.bounds.size.y);
				
				btnObj=ButtonObj.CreateButtonObj(gameObject, AreaType, ButtonGroup, BtnType, r, RadioButtonGroupName);
				
				Debug.Log(name+" sadf");
			}
		}
		#endregion
	}

    private void Start()
    {
       	CreateButton();
	}
}
