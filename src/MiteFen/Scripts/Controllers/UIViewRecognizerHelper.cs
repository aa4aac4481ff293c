/// <summary>
/// Shared switches, all on by default, that Reset turns back on, plus the name of an exit message.
/// </summary>
public static class UIViewRecognizerHelper {
	public const string exitTriggeredMsg = "mg_uiExitTriggered";

	public static bool enableRecognizer = true;
	public static bool enableExitRecognition = true;
	public static bool enableExitView = true;

	public static void Reset() {
		enableRecognizer = true;
		enableExitRecognition = true;
		enableExitView = true;
	}
}
