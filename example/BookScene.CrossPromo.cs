// Cross-promotion in the book scene: the stamp badge in the bottom right corner (its parent is moved there, the
// Animator shows, bounces and hides it), which opens the "more apps" view behind the parental gate and hides the
// main screen's bars and previews meanwhile; and the object that downloads the ad-frequency config.
using UnityEngine;

public static partial class BookScene
{
    static void CrossPromo()
    {
        var holder = Node("CPStamp", null);
        var stamp = Node("CPAppStamp", holder.transform);
        stamp.AddComponent<BoxCollider>().size = new Vector3(260, 260, 0);
        Plane("stamp", stamp.transform, 0, 0, 0, 260, 260);
        Plane("icon", stamp.transform, 0, 0, -0.5f, 200, 200);
        stamp.AddComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("UI/CP/CPAppStamp");
        var controller = stamp.AddComponent<CPStampController>();
        controller.leftAnchor = false;
        controller.widgetSettings.parentalGate = true;
        controller.deactivateObjects = new[] { GameObject.Find("top_bar"), GameObject.Find("previews"), GameObject.Find("bottom_bar") };

        Node("RZ_RateWindowRemoteController", null).AddComponent<RZ_RateWindowRemoteController>();
    }
}
