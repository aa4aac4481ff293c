// The links of the settings view: rate the app, write to support, the maker's site and a per-platform page,
// each behind the parental gate; the review button keeps the screen under the settings locked until the gate is done.
using UnityEngine;

public static partial class BookScene
{
    static void Links(Transform view)
    {
        var locker = Node("links_locker", null, 0, 0, -15);
        locker.AddComponent<BoxCollider>().size = new Vector3(8192, 8192, 0);
        locker.SetActive(false);
        var review = Plane("btn_review", view, 200, -40, -2, 100, 60, null, true).AddComponent<ReviewButton>();
        var support = Plane("btn_support", view, 320, -40, -2, 100, 60, null, true).AddComponent<SupportButton>();
        var site = Plane("btn_site", view, 440, -40, -2, 100, 60, null, true).AddComponent<UrlHomeButton>();
        var uri = Plane("btn_uri", view, 560, -40, -2, 100, 60, null, true).AddComponent<UriOpenButton>();
        uri.defaultUri = "http://cyredor.com/privacy";
        foreach (ButtonWidget button in new ButtonWidget[] { review, support, site, uri }) button.widgetSettings.parentalGate = true;
        review.gameObject.AddComponent<ButtonWidgetFollower>().lockerObj = locker;
    }
}
