/*
 * Dispatches keyboard shortcuts: listeners are registered for a key plus an exact set of
 * modifiers, and on each update those whose key went down this frame run when the held modifiers
 * match that set exactly. Add and remove requests are queued and applied at the start of the next
 * update, before dispatch, so listeners may register or unregister while the dictionary is being
 * enumerated. KeyCombination serves as the dictionary key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CardCreator.Logic
{
	public class InputManager : Manager
	{
		/// <summary>
		/// Holds every ModifierKey value, so each one is checked on a match, required or not.
		/// </summary>
		private static readonly List<ModifierKey> ModifierList;
		static InputManager ()
		{
			var list = new List<ModifierKey> ();
			var enumerator = Enum.GetValues (typeof (ModifierKey)).GetEnumerator ();
			while(enumerator.MoveNext())
			{
				list.Add ((ModifierKey)enumerator.Current);
			}

			ModifierList = list;
		}

		private Dictionary<KeyCombination, List<Action>> listeners;
		private List<ListenerEntry> pendingListeners;

		public InputManager() : base(true, true) 
		{
			listeners = new Dictionary<KeyCombination, List<Action>> ();
			pendingListeners = new List<ListenerEntry> ();
		}

		protected override void OnUpdate ()
		{
			base.OnUpdate ();
			AddPendingListeners ();

			var enumerator = listeners.GetEnumerator ();
			while(enumerator.MoveNext())
			{
				var comb = enumerator.Current.Key;
				if (Input.GetKeyDown (comb.Key))
				{
					bool isValid = true;
					// Each modifier's held state must equal whether the combination requires it: a
					// Ctrl+Z listener does not fire on Ctrl+Shift+Z, as Shift is held but not
					// required. The loop stops at the first mismatch.
					for (int i = 0; (i < ModifierList.Count) && isValid; i++)
					{
						isValid &= this.CheckModifier (ModifierList[i]) == comb.Modifiers.Contains(ModifierList[i]);
					}

					if (isValid)
					{
                        for (int i = 0; i < enumerator.Current.Value.Count; i++)
                        {
							// Null listeners are skipped.
							if (enumerator.Current.Value[i] != null)
                            {
								enumerator.Current.Value[i].Invoke();
                            }
                        }
					}
				}
			}
		}

		#region public

		public void AddInputListener(Action listener, KeyCode key, params ModifierKey[] modifiers)
		{
			ListenerEntry entry = new ListenerEntry ();
			entry.IsAdd = true;
			entry.Listener = listener;
			entry.Combination = new KeyCombination (key, modifiers); 
			pendingListeners.Add (entry);
		}

		/// <summary>
		/// Takes effect on the next update and removes the listener from every combination it was
		/// added to.
		/// </summary>
		public void RemoveInputListener(Action listener)
		{
			ListenerEntry entry = new ListenerEntry ();
			entry.IsAdd = false;
			entry.Listener = listener;
			pendingListeners.Add (entry);
		}

		#endregion

		#region private

		void AddInputListenerInternal(Action listener, KeyCombination combination)
		{
			if (!listeners.ContainsKey (combination))
			{
				listeners.Add (combination, new List<Action> ());
			}

			listeners [combination].Add (listener);
		}

		void RemoveInputListenerInternal(Action listener)
		{
			var enumerator = listeners.GetEnumerator ();
			// Empty lists are collected and removed after the loop, since removing dictionary
			// entries during enumeration would invalidate the enumerator.
			List<KeyCombination> comInverseToPurge = new List<KeyCombination> ();
			while (enumerator.MoveNext ())
			{
				// List.Remove drops only the first occurrence, so a listener added twice to one
				// combination keeps one entry.
				enumerator.Current.Value.Remove (listener);
				if (enumerator.Current.Value.Count == 0)
				{
					comInverseToPurge.Add (enumerator.Current.Key);
				}
			}

			for (int i = 0; i < comInverseToPurge.Count; i++)
			{
				listeners.Remove (comInverseToPurge[i]);
			}
		}

		void AddPendingListeners()
		{
			// Entries run in request order, so an add followed by a remove in the same frame
			// leaves the listener removed.
			for(int i=0; i < pendingListeners.Count; i++)
			{
				ListenerEntry entry = pendingListeners [i];

				if (entry.IsAdd)
				{
					AddInputListenerInternal (entry.Listener, entry.Combination);
				}
				else 
				{
					RemoveInputListenerInternal (entry.Listener);
				}
			}

			pendingListeners.Clear ();
		}

		/// <summary>
		/// Left and right keys count alike; a value not handled in the switch counts as not
		/// pressed.
		/// </summary>
		bool CheckModifier(ModifierKey key)
		{
			bool isPressed = false;

			switch(key)
			{
			case ModifierKey.Shift:
				isPressed = Input.GetKey (KeyCode.LeftShift) || Input.GetKey (KeyCode.RightShift);
				break;

			case ModifierKey.Ctrl:
				isPressed = Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl);
				break;

			case ModifierKey.Alt:
				isPressed = Input.GetKey (KeyCode.LeftAlt) || Input.GetKey (KeyCode.RightAlt);
				break;

			case ModifierKey.AltGr:
				isPressed = Input.GetKey (KeyCode.AltGr);
				break;

			case ModifierKey.Win:
				isPressed = Input.GetKey (KeyCode.LeftWindows) || Input.GetKey (KeyCode.RightWindows);
				break;

			case ModifierKey.Command:
				isPressed = Input.GetKey (KeyCode.LeftCommand) || Input.GetKey (KeyCode.RightCommand);
				break;
			}

			return isPressed;
		}

		#endregion

		class ListenerEntry
		{
			public bool IsAdd;
			public KeyCombination Combination;
			public Action Listener;
		}
	}

	public class KeyCombination : IEquatable<KeyCombination>
	{
		public HashSet<ModifierKey> Modifiers { get; private set; }
		public KeyCode Key { get; private set; }

		public KeyCombination(KeyCode key, params ModifierKey[] modifiers)
		{
			this.Key = key;
			this.Modifiers = new HashSet<ModifierKey> (modifiers);
		}

		public bool Equals(KeyCombination other)
		{
			return this.Modifiers.SetEquals (other.Modifiers) && this.Key == other.Key;
		}
	}
}
