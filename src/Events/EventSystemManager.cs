using System.Collections.Generic;
using UnityEngine;

namespace CardCreator.Events {
	public class EventSystemManager : MonoBehaviour {

		#region Instance
		static EventSystemManager instance;
		public static EventSystemManager Instance {
			get {
				// Reuses a scene instance if one exists, otherwise creates one on a new
				// GameObject, so Instance never returns null.
				if(instance == null) {
					instance = FindObjectOfType<EventSystemManager>();
				}
				if(instance == null) {
					GameObject go = new GameObject("Event System Manager");
					instance = go.AddComponent<EventSystemManager>();
				}
				return instance;
			}
		}
		#endregion

		List<EventSystem> systemsToUpdate;

		private void Awake() {
			systemsToUpdate = new List<EventSystem>();
		}

		private void Update() {
			// The index loop lets a system added during a tick be ticked in this same frame.
			for(int i = 0; i < systemsToUpdate.Count; i++)
				systemsToUpdate[i].TickUpdate(int.MaxValue);
		}

		#region Update Register
		public static void RegisterToUpdate(EventSystem system) {
			Instance.RegisterToUpdateInternal(system);
		}
		public static void UnregisterToUpdate(EventSystem system) {
			Instance.UnregisterToUpdateInternal(system);
		}
		private void RegisterToUpdateInternal(EventSystem system) {
			// There is no duplicate check, so registering twice ticks a system twice per frame.
			systemsToUpdate.Add(system);
		}
		private void UnregisterToUpdateInternal(EventSystem system) {
			systemsToUpdate.Remove(system);
		}
		#endregion
	}
}
