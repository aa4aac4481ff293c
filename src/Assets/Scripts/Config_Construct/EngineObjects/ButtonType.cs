/*
 * Lists three button kinds; PushButton, value zero, is the default.
 */
namespace EngineObjects
{
	public enum ButtonType { PushButton, RadioButton, TactButton }
}
