// Stand-in for the native bundle-info binding: the installed app's display name and version, as the player's
// build gives them (Application.productName, Application.version).
using UnityEngine;

public static class BundleInfoBindings
{
    public static string bundleDisplayName { get { return Application.productName; } }
    public static string bundleVersion { get { return Application.version; } }
}
