/*
 * Tracks the single object being dragged. The constructor needs the GameObject to be in
 * GeneralObjectsList already, or the dictionary indexer throws. It keeps the planar offset from
 * the mouse and re-pushes the wrapper onto the z stack. Delete broadcasts DraggedObjReleased,
 * takes the object off the z stack and drops its registry entry if no behaviour remains.
 */
using UnityEngine;



namespace EngineObjects{
public class DraggedObj{

    public GeneralGameObject MasterObj;
    
    public GameObject gObj;
    public Vector3 Position_start;
    public Vector3 Position_current;
    public Vector3 MouseShift;
    public Vector3 AdditionalShift = Vector3.zero;


    public DraggedObj(GameObject _gObj)
    {
        gObj = _gObj;
        Position_start = gObj.transform.position; 
        MasterObj = GeneralGameObject.GeneralObjectsList[gObj];
        MouseShift = gObj.transform.position - EngineScript.MouseWorldCoords;
        MouseShift.z = 0;

        zStackManager.RemoveFrom_zStack(MasterObj);
        zStackManager.PutTo_zStack(MasterObj);
    }

    
  
    public static DraggedObj CurrentDraggedObj = null;

    public static void Delete()
    {
        Messenger.Broadcast<ButtonObjParams>("DraggedObjReleased", CurrentDraggedObj.MasterObj.btnObj );
        
        // Depth is read before the z-stack removal and written back after it, so the object keeps
        // its z whatever that call does to the position.
        float z = CurrentDraggedObj.MasterObj.gObj.transform.position.z;

        zStackManager.RemoveFrom_zStack(CurrentDraggedObj.MasterObj);


        
        Vector3 pos = CurrentDraggedObj.MasterObj.gObj.transform.position;
        pos.z = z;
        CurrentDraggedObj.MasterObj.gObj.transform.position = pos;


        GeneralGameObject.CheckAndDelete(CurrentDraggedObj.MasterObj.btnObj.gObj);
        
        CurrentDraggedObj = null;
    }



}


}//----------------------------------
