/*
 * Finds the first component of a type in the active scene, searching each root's hierarchy in
 * turn, or returns null if there is none.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Beldero.Utils
{
    public static class SceneObjects {
        public static T FirstComponent<T>(bool includeInactive) where T : Component {
            foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects()) {
                var found = root.GetComponentsInChildren<T>(includeInactive);
                if (found.Length > 0) return found[0];
            }
            return null;
        }
    }
}
