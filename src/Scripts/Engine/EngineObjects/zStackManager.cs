using UnityEngine;
using System.Collections.Generic;


namespace EngineObjects
{
public static class zStackManager
{
    // the objects lie at Base_z and before it (the heap), the stack of the objects brought to the top lies before the heap,
    // the info objects lie before the stack
    public static float Heap_zStep = 1;
    public static float Min_zHeap;
    public static float Min_zInfo;

    private static int StackLength;
    private static List<GeneralGameObject> zStack = new List<GeneralGameObject>();


    /// <summary>
    /// Clears the stack. Example: Base_z 0, HeapCapacity 10, step 1, stack 5 give Min_zHeap -10 and
    /// Min_zInfo -16. Stack slots then lie at -11..-15.
    /// </summary>
    public static void Set_zStack(int _StackLength, int HeapCapacity, float Base_z)
    {
        StackLength = _StackLength;
        zStack.Clear();

        Min_zHeap = Base_z - HeapCapacity * Heap_zStep;
        Min_zInfo = Min_zHeap - (StackLength + 1) * Heap_zStep;
    }

    // the object goes to the top of the stack; the lowest one leaves a full stack
    public static void PutTo_zStack(GeneralGameObject GO)
    {
        // Removing first means a re-put object moves to the top instead of appearing twice.
        RemoveFrom_zStack(GO);
        // StackLength 0 or less means the stack has no limit.
        if (StackLength > 0 && zStack.Count >= StackLength)
        {
            RemoveFrom_zStack(zStack[0]);
        }

        zStack.Add(GO);
        GO.zStackIdx = zStack.Count - 1;
        Set_z(GO);
    }

    // the object leaves the stack, the ones above it go down a place
    public static void RemoveFrom_zStack(GeneralGameObject GO)
    {
        // A negative zStackIdx means the object is not on the stack, and the call does nothing.
        if (GO == null || GO.zStackIdx < 0)
            return;

        zStack.Remove(GO);
        GO.zStackIdx = -1;

        // Every remaining index and z is rewritten, so zStackIdx always equals the list position.
        for (int i = 0; i < zStack.Count; i++)
        {
            zStack[i].zStackIdx = i;
            Set_z(zStack[i]);
        }
    }

    private static void Set_z(GeneralGameObject GO)
    {
        if (GO.gObj == null)
            return;

        Vector3 pos = GO.gObj.transform.position;
        pos.z = Min_zHeap - (GO.zStackIdx + 1) * Heap_zStep;
        GO.gObj.transform.position = pos;
    }
}
}
