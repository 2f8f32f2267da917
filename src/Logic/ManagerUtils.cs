using UnityEngine;

namespace CardCreator.Logic
{
    public static class ManagerUtils
    {
        /// <summary>
        /// Looks up by tag, then by name, and creates a tagged object only when both fail, so
        /// repeated calls share one parent.
        /// </summary>
        public static Transform GetOrCreateManagersParent()
        {
            GameObject managersParent = GameObject.FindGameObjectWithTag("Managers");
            if (managersParent == null)
            {
                managersParent = GameObject.Find("Managers");
            }
            if (managersParent == null)
            {
                managersParent = new GameObject("Managers");
                managersParent.tag = "Managers";
            }
            return managersParent.transform;
        }
    }
}
