// Stand-in for the Atto library (Atto.Singleton<T>): a behaviour with one instance in the scene.
using UnityEngine;

namespace Atto
{
    /// <summary>Base for a behaviour of which the scene holds one; <see cref="Instance"/> finds it.</summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        /// <summary>The instance found in the scene (FindObjectOfType), or null when there is none.</summary>
        public static T Instance
        {
            get
            {
                // A destroyed instance compares equal to null and is looked up again.
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }
    }
}
