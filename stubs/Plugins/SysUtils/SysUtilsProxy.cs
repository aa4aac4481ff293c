// Stand-in for the game's native SysUtils plugin (the device's app checks): no app is installed here
// unless a test's own call adds it to installedApps; OpenApp prints one line.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class SysUtilsProxy
{
    public static HashSet<string> installedApps = new HashSet<string>();

    public static bool AppIsInstalled(string uri)
    {
        return installedApps.Contains(uri);
    }

    public static void OpenApp(string uri, bool closeCurrent)
    {
        Debug.Log("[OpenApp] " + uri);
    }

    public static long FreeDiskSpace
    {
        get { return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(Application.persistentDataPath))).AvailableFreeSpace; }
    }
}
