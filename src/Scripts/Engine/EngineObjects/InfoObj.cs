/*
 * Shows modal info panels that can stack on one another. Opening one instantiates a prefab, puts a
 * fading background behind it, scales it to the camera and locks every existing button group. Each
 * group's prior lock state is saved, and groups created while the panel is open are recorded
 * through the GroupTypeCreated message. Closing the last panel restores those lock states in
 * reverse order and removes the recorded groups from the registry. It also frees both depth slots
 * and destroys the background and the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace EngineObjects
{


public class InfoObj
{
    
	private class GroupState{
		public ButtonsGroup Grp;
		public bool bGrpLocked;
		
	}
	
	private class CameraParams{
		public Vector3 pos;
		public float size;
		public float near;
		public float far;
	}

	private const float CamStep = 10;
	
	private GameObject Background;
	private static Texture ScreenTex;
    private int LockedGroupsCntr = 0;

    private GameObject MainObj;
    private Dictionary<string, string> ChildParentDictionary;
    private Dictionary<string, GameObject> NameObjectDictionary;
    
    
    private CameraParams CamParams;
    
    private List<ButtonsGroup> CreatedButtonGroups = new List<ButtonsGroup>();

    private bool bNoButtons = true;
    private System.Collections.Stack PreviouslyLockedGroups = new System.Collections.Stack();
    
    
    public InfoObj(GameObject _MainObj)
    {
            MainObj = _MainObj;
    }
    

    //---------------------------------------------------------------------------------------------
    private static int zInfo_Idx = 0;
    static System.Collections.Stack InfoObjectsStack = new System.Collections.Stack(); 
    static InfoObj LastInfoObj = null;
    
    static int ObjCounter = 0;

	
    public static void CreateInfoObject(string PrefabName, float scale, Color col)
    {
        GameObject go = GameObject.Instantiate(Resources.Load(PrefabName)) as GameObject;

        LastInfoObj = new InfoObj(go);

        EngineUtils.CalculateBounds(go.transform);
        // Each panel takes two depth slots. The first, shifted one Heap_zStep toward larger z,
        // holds the background, and the second holds the panel; closing releases both.
        float z = GetZ();

        ScreenTex = Resources.Load("Textures/white_fon", typeof(Texture2D)) as Texture;
        LastInfoObj.Background = AlphaObj.CreateFadingScreen(col, ScreenTex, Camera.main.gameObject, true, 0.0f, false, z + zStackManager.Heap_zStep);

        z = GetZ();

        // With orthographic size 5, a prefab 2 units tall and scale 1.5, the factor is 5 / 2 * 1.5
        // = 3.75.
        float size = Camera.main.orthographicSize/EngineUtils.CalculatedBounds.size.y * scale;
        go.transform.localScale = new Vector3(size, size, 1);
        go.transform.position = new Vector3(go.transform.position.x, go.transform.position.y, z);

		        
        InfoObjectsStack.Push(LastInfoObj);
        LastInfoObj.LockExistingGroups();
    }
    

    static float GetZ(){
        // Slots run downward from Min_zInfo: indices 0 and 1 go to the first panel, 2 and 3 to a
        // panel opened over it.
        float z = zStackManager.Min_zInfo - zInfo_Idx * zStackManager.Heap_zStep;

        zInfo_Idx++;

        return z;
    }

    static void ReleaseZ()
    {
        zInfo_Idx--;
    }
    
    
    public static void CloseLastInfoObject()
    {
        // LastInfoObj must be non-null here; its groups are restored before the stack is popped.
        LastInfoObj.UnlockPreviouslyLockedGroups();
        
        InfoObjectsStack.Pop();

        ReleaseZ();

        GameObject.Destroy(LastInfoObj.Background);
        GameObject.Destroy(LastInfoObj.MainObj);
        


        if (InfoObjectsStack.Count > 0)
            LastInfoObj = InfoObjectsStack.Peek() as InfoObj;
        else
            LastInfoObj = null;

        ReleaseZ();

    }
    
    private void AddCreatedGroupToList(ButtonGroupType _GroupType)
    {
        CreatedButtonGroups.Add( ButtonsGroup.GroupsList[_GroupType] );
    }


    private void LockExistingGroups()
    {
        // Registered before the null check, so new groups are recorded even when no group existed
        // yet.
        Messenger.AddListener<ButtonGroupType>("GroupTypeCreated", AddCreatedGroupToList);

        if (ButtonsGroup.GroupsList == null)
            return;

    	foreach ( KeyValuePair < ButtonGroupType, ButtonsGroup> g in ButtonsGroup.GroupsList)
        {
            bool bAlreadySaved = false;
            // Skips a ButtonsGroup already saved, as when two group types map to the same group
            // object.
            foreach (GroupState state in PreviouslyLockedGroups)
            {
                if (state.Grp == g.Value)
                {
                    bAlreadySaved = true;
                    break;
                }
            }

            if (!bAlreadySaved)
            {
                GroupState state = new GroupState();
                state.Grp = g.Value;
                // The prior state is saved even when the group is already locked. Panel A saves G
                // unlocked and panel B over it saves G locked, so closing B leaves G locked and
                // closing A unlocks it.
                state.bGrpLocked = g.Value.bLocked;
                g.Value.bLocked = true;

                Debug.Log("Locking group " + g.Value.GroupType + ": Group is locked = " + g.Value.bLocked);

                PreviouslyLockedGroups.Push(state);
                LockedGroupsCntr++;
            }

        }

    }

    private void UnlockPreviouslyLockedGroups()
    {
        Messenger.RemoveListener<ButtonGroupType>("GroupTypeCreated", AddCreatedGroupToList);
        foreach (ButtonsGroup Grp in CreatedButtonGroups)
        {
            ButtonsGroup.GroupsList.Remove(Grp.GroupType);
        }
        CreatedButtonGroups.Clear();

        // k fixes the loop count at the starting counter, because LockedGroupsCntr is decremented
        // inside the loop.
        for (int k = LockedGroupsCntr, t = 0; t < k; t++)
        {
            GroupState state = (GroupState)PreviouslyLockedGroups.Pop();
            ButtonsGroup grp = state.Grp;
            grp.bLocked = state.bGrpLocked;
            Debug.Log("Unlocking group " + grp.GroupType + ": Group is locked = " + grp.bLocked);
            LockedGroupsCntr--;
        }
    }

    void OnDestroy()
    {
        UnlockPreviouslyLockedGroups();
    }

}//--


}
