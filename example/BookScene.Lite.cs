// The Lite flavour's objects: the lock container over the main screen, the place of the get-full-version
// view, a lock holder under each preview, and two objects that only the Lite build shows.
using UnityEngine;

public static partial class BookScene
{
    static void Lite()
    {
        var getFull = Node("GetFull_container", null, 0, -60, -45);
        Node("IAPLockContainer", null, 0, 0, -8).AddComponent<PacksIAPLocker>().getFullContainer = getFull;
        foreach (Transform preview in GameObject.Find("previews").transform) Node("lock", preview, 0, 0, -1);
        Plane("lite_banner", null, 0, 470, 8, 600, 60).AddComponent<OnlyForLite>().deactivate = true;
        Plane("lite_badge", null, 900, 470, 8, 120, 60).AddComponent<JustLite>();
    }
}
