using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace CardCreator.Logic
{
    /// <summary>
    /// This class takes care of managing an undo/redo history
    /// as it can take user commands and decide to store or not
    /// in the current stack for later usage (undo/redo).
    /// </summary>
    public class HistoryManager
    {
        // When undoing (and redoing...), we don't want the "Execute()" method
        // to be called, and enqueued as this would completly screw our stack :(
        bool isUndoing;

        // The history storage for the commands
        List<ICommand> history;

        // Index of the last executed command in the history
        int currentCommand;

        public int CurrentCommand
        {
            get { return currentCommand; }
        }

        /// <summary>
        /// Creates the manager and registers the global listeners
        /// </summary>
        public HistoryManager()
        {
            history = new List<ICommand> ();
            // -1 means nothing has been executed yet; valid history indexes run from 0 to
            // history.Count - 1, so Count 0 and index -1 go together.
            currentCommand = -1;

            RegisterListeners ();
        }

        /// <summary>
        /// Receives a command that as come from the UI and decide
        /// if it should be stored or not for later undo/redo
        /// </summary>
        public bool EnqueueAction(ICommand command, bool forceEnqueue = false)
        {
            // First check and see if we're not current undoing when
            // we enqueued this action, as this is a common timeframe
            // for scripts to request a registration
            bool didEnqueue = false;
            // While an Undo is in progress, a command asked to enqueue itself is executed but not
            // recorded, unless forceEnqueue is set, so an undo cannot push new entries onto the
            // stack it is walking.
            if (!isUndoing || forceEnqueue)
            {
                // Check that we are not at the top of the stack, 
                // as pushing a new command when doing an undo
                // should discard all the remaining upper ones
                if (currentCommand + 1 < history.Count)
                {
                    // Everything above the pointer is redo history; a new command makes it
                    // unreachable, so it is dropped. With 5 entries and the pointer at 2, entries
                    // 3 and 4 are removed before the add.
                    history.RemoveRange (currentCommand + 1, history.Count - (currentCommand + 1));
                }

                // Finally, register the action and update the stack pointer
                history.Add (command);
                currentCommand++;
                didEnqueue = true;
            }

            // Execute the new command as this is the default behaviour for all actions
            command.Execute ();

            // Execute runs even when the command was not recorded, so the return value only
            // reports whether it can be undone later.
            return didEnqueue;
        }

        /// <summary>
        /// Undoes the current Action if one exists and moves the stack pointer one step back.
        /// </summary>
        public bool Undo()
        {
            bool didUndo = false;
            if (currentCommand >= 0)
            {
                // The flag stays set only for the duration of this one Undo call, which is the
                // window in which EnqueueAction refuses to record.
                isUndoing = true;
                history [currentCommand].Undo ();
                currentCommand--;
                didUndo = true;
                isUndoing = false;
            }

            return didUndo;
        }

        /// <summary>
        /// Undoes the specified amount of steps (a step being an action done by the user)
        /// </summary>
        public int Undo(int times)
        {
            int numUndos = 0;
            bool hasUndo = true;
            // The count includes the final attempt that found nothing to undo, so asking for 3
            // with only 1 entry returns 2, not 1.
            while (hasUndo && numUndos < times)
            {
                hasUndo = Undo ();
                numUndos++;
            }

            return numUndos;
        }

        /// <summary>
        /// Executes again the next Action if one exists and moves the stack pointer one step forward.
        /// </summary>
        public bool Redo()
        {
            bool didRedo = false;
            if (currentCommand + 1 < history.Count)
            {
                // The pointer moves before Execute, unlike Undo, so the pointer always names the
                // last executed command.
                currentCommand++;
                history [currentCommand].Execute ();
                didRedo = true;
            }

            return didRedo;
        }

        /// <summary>
        /// Removes all of the recorded stack from the commands
        /// </summary>
        public void Clear()
        {
            history.Clear ();
            currentCommand = -1;
        }

        /// <summary>
        /// Registers the undo/redo listeners
        /// </summary>
        void RegisterListeners()
        {
            InputManager inputManager = Atto.Core.Get<InputManager> ();
            // In the editor the shortcuts also require Shift, so plain Ctrl+Z and Ctrl+Y stay with
            // the editor itself.
            if (Application.isEditor)
            {
                inputManager.AddInputListener (UndoInternal, KeyCode.Z, ModifierKey.Ctrl, ModifierKey.Shift);
                inputManager.AddInputListener (RedoInternal, KeyCode.Y, ModifierKey.Ctrl, ModifierKey.Shift);
            }
            else
            {
                inputManager.AddInputListener (UndoInternal, KeyCode.Z, ModifierKey.Ctrl);
                inputManager.AddInputListener (RedoInternal, KeyCode.Y, ModifierKey.Ctrl);
            }
        }

        void UndoInternal()
        {
            Undo ();
        }

        void RedoInternal()
        {
            Redo ();
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder ();
            for (int i = 0; i < history.Count; i++)
            {
                builder.Append (history[i].ToString ());
                // The entry marked with " *" is the one that the next Undo would revert.
                if (i == currentCommand)
                {
                    builder.Append (" *");
                }

                builder.Append ("\n");
            }

            return builder.ToString ();
        }
    }
}
