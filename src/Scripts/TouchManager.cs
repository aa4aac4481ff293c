/// <summary>
/// Static holder for one nested enum of three touch kinds, with no members of its own.
/// </summary>
public static class TouchManager
{
	public enum TouchType { Tap, Pan, Swipe }
}
