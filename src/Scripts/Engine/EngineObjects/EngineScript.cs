/*
 * Drives the engine objects from a single scene object. Awake records that object as the holder,
 * initializes DeviceObj and listens for ShowEffect. Each frame it sets the shared time step and
 * the mouse world position, hit-tests buttons on a press, drags while the button is held and ends
 * the drag on release. It then moves, scales, rotates, fades, bounces and pans, in that order.
 */
using UnityEngine;
using System.Collections.Generic;


namespace EngineObjects
{
// the engine: steps the engine objects each frame, clicks the buttons, drags the dragged object, shows the effects
public class EngineScript : MonoBehaviour
{
    public static int zStackLength = 10;
    public static int HeapCapacity = 100;

    public static GameObject ScriptsParent;
    public static List<GameObject> Effects = new List<GameObject>();
    public static Vector3 MouseWorldCoords;


    void Awake()
    {
        ScriptsParent = gameObject;
        DeviceObj.Initialize();

        Messenger.AddListener<GameObject, EffectsObj.EffectType, EffectsObj.StarSize>("ShowEffect", ShowEffect);
    }

    void Update()
    {
        CommonVariables.TimeDelta = Time.deltaTime;

        // Updated before Drag, which reads it; z is zeroed here, and Drag restores the dragged
        // object's own z.
        Vector3 mPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mPos.z = 0;
        MouseWorldCoords = mPos;

        if (Input.GetMouseButtonDown(0))
        {
            // Cleared first so that a press hitting no button broadcasts nothing, instead of
            // resending the last button clicked.
            ButtonObj.ClickedButton = null;
            ButtonObj.CheckButtons();

            if (ButtonObj.ClickedButton != null)
            {
                Messenger.Broadcast<ButtonObjParams>("ButtonClicked", ButtonObj.ClickedButton);
            }
        }
        else if (Input.GetMouseButton(0))
        {
            Drag();
        }

        if (Input.GetMouseButtonUp(0) && DraggedObj.CurrentDraggedObj != null)
        {
            DraggedObj.Delete();
        }

        MovingObj.Move();
        ScalingObj.Scale();
        RotatingObj.Rotate();
        AlphaObj.ChangeAlpha();
        BouncingObj.Bounce();
        // A copy is iterated so that a camera leaving PanningCameras during Pan does not break the
        // loop.
        foreach (CameraPanObj Cam in new List<CameraPanObj>(CameraPanObj.PanningCameras))
        {
            Cam.Pan();
        }
    }

    // the dragged object follows the finger within its limits (Infinity is no limit), at its own z
    private void Drag()
    {
        DraggedObj dObj = DraggedObj.CurrentDraggedObj;
        if (dObj == null || dObj.gObj == null)
            return;

        ButtonObjParams Btn = dObj.MasterObj.btnObj;
        Vector3 pos = MouseWorldCoords + dObj.MouseShift + dObj.AdditionalShift;

        // e.g. a MinX of -5 clamps a pos.x of -7 to -5, while an infinite bound leaves that side
        // free.
        if (Btn.MinX != Mathf.Infinity && pos.x < Btn.MinX) pos.x = Btn.MinX;
        if (Btn.MaxX != Mathf.Infinity && pos.x > Btn.MaxX) pos.x = Btn.MaxX;
        if (Btn.MinY != Mathf.Infinity && pos.y < Btn.MinY) pos.y = Btn.MinY;
        if (Btn.MaxY != Mathf.Infinity && pos.y > Btn.MaxY) pos.y = Btn.MaxY;

        pos.z = dObj.gObj.transform.position.z;
        dObj.Position_current = pos;
        dObj.gObj.transform.position = pos;
    }

    private void ShowEffect(GameObject gObj, EffectsObj.EffectType EffType, EffectsObj.StarSize Size)
    {
        switch (EffType)
        {
            case EffectsObj.EffectType.Stars:
                // Each shown effect is kept in Effects.
                Effects.Add(Instantiate(EffectsObj.StarsObj(Size, gObj)) as GameObject);
                break;
        }
    }

    // the engine objects go with the engine
    void OnDestroy()
    {
        // Removal is guarded because the event may already be gone from the table.
        if (Messenger.eventTable.ContainsKey("ShowEffect"))
        {
            Messenger.RemoveListener<GameObject, EffectsObj.EffectType, EffectsObj.StarSize>("ShowEffect", ShowEffect);
        }

        GeneralGameObject.ClearObjectsList();
        // GroupsList may never have been created; the interface groups are kept.
        if (ButtonsGroup.GroupsList != null)
        {
            ButtonsGroup.ClearAllGroupsExceptInterface();
        }
    }
}
}
