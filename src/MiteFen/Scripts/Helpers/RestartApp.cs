/*
 * Draws a RELOAD button that reloads the scene at build index 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestartApp : MonoBehaviour
{
  void OnGUI()
  {
    var rect = new Rect(100, 10, 100, 100);
    if (GUI.Button(rect, "RELOAD"))
    {
      SceneManager.LoadScene(0);
    }
  }
}
