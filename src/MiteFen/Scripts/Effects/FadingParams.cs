/*
 * Serializable fade settings with defaults; SetDefaultValues restores all of them except color.
 */
using UnityEngine;
namespace Mage.Effects
{
  [System.Serializable]
  public class FadingParams
  {
    public float duration = 0.5f;
    public MageAppFadingMode mode = MageAppFadingMode.OutContinued;
    public Color color = Color.white;
    public bool isAutoSetUIViewMode = true;

    public FadingParams ShallowCopy()
    {
      // Every field is a value type, so this copy can change independently.
      return (FadingParams)this.MemberwiseClone();
    }

    public void SetDefaultValues ()
    {
      duration = 0.5f;
      mode = MageAppFadingMode.OutContinued;
      isAutoSetUIViewMode = true;
    }
  }
}
