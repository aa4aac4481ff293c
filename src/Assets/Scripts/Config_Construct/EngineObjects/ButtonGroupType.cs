/*
 * Names five button groups; Common, value zero, is the default.
 */
namespace EngineObjects
{
	public enum ButtonGroupType { Common, Draggable, Interface, PlayButton, Special }
}
