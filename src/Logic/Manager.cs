using System;
using Atto;
using CardCreator.UI.Helpers;
using UnityEngine;

namespace CardCreator.Logic
{
    /// <summary>
    /// Base of the plain-class managers. A manager that asks for a MonoBehaviour helper gets a
    /// GameObject under the managers' parent whose Update calls OnUpdate every frame.
    /// </summary>
    public class Manager
    {
        protected MonoBehaviour monoBehaviourHelper;

        public Manager() : this(false, false) { }

        /// <summary>
        /// doNotDestroyOnLoad keeps the helper's object (through the managers' parent) across
        /// scene loads.
        /// </summary>
        public Manager(bool doNotDestroyOnLoad, bool addMonoBehaviourHelper)
        {
            if (addMonoBehaviourHelper)
            {
                GameObject helperObject = new GameObject(GetType().Name);
                if (doNotDestroyOnLoad)
                {
                    Transform managersParent = ManagerUtils.GetOrCreateManagersParent();
                    managersParent.gameObject.GetOrAddComponent<DummyMonoBehaviour>();
                    UnityEngine.Object.DontDestroyOnLoad(managersParent.gameObject);
                    helperObject.transform.SetParent(managersParent, false);
                }
                ManagerMonoBehaviour helper = helperObject.AddComponent<ManagerMonoBehaviour>();
                helper.OnUpdate = OnUpdate;
                monoBehaviourHelper = helper;
            }
        }

        protected virtual void OnUpdate() { }

        /// <summary>
        /// Unity's search of the loaded objects, for managers that are not objects themselves.
        /// </summary>
        protected static T FindObjectOfType<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        /// <summary>
        /// Hands the frame's Update on to its manager.
        /// </summary>
        private class ManagerMonoBehaviour : MonoBehaviour
        {
            public Action OnUpdate;

            private void Update()
            {
                OnUpdate();
            }
        }
    }
}
