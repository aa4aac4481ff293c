/*
 * Declares the button area kinds; RectBtn is the only one.
 */
namespace EngineObjects
{
	public enum ButtonAreaType { RectBtn }
}
