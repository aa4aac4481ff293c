/// <summary>
/// Shared UI lock flags plus an event name; Reset clears all three flags.
/// </summary>
public static class LA_UIEventProxyState
{
    public static string stampAndLockEvent = "la_uiStampAndLock";

    public static bool noStamp;
    public static bool isLocked;
    public static bool ButtonWidgetLock;

    public static void Reset()
    {
        noStamp = false;
        isLocked = false;
        ButtonWidgetLock = false;
    }
}
