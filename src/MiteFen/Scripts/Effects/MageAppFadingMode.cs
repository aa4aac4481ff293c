/*
 * Serializable enum of fading modes; In is the default value.
 */
namespace Mage.Effects
{
  [System.Serializable]
  public enum MageAppFadingMode { In, Out, OutContinued }
}
