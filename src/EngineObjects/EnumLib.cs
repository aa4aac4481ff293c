/*
 * Holds a nested SystemLanguage enum whose only value is en.
 */
namespace EngineObjects
{
	public static class EnumLib
	{
		public enum SystemLanguage { en }
	}
}
