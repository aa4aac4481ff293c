using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
  public bool lookForDoubles = true;

  private void Awake ()
  {
    if (lookForDoubles)
    {
      // check if we already have an object of this type
      string name = gameObject.name;
      // Renaming first stops Find from matching this object, so any hit is an earlier instance,
      // which is kept.
      gameObject.name = name+"_TMP";
      // Destroy new object if we find doubles
      if (GameObject.Find(name) != null)
      {
        Destroy (gameObject);
      }
      else
      {
        // when no doubles were found we set the new instance to the old name
        gameObject.name = name;
        // and make this object persistent
        DontDestroyOnLoad(gameObject);
      }
    }
    else
    {
      DontDestroyOnLoad(gameObject);
    }
  }
}
