/*
 * Wraps a pair of actions as an ICommand, so that Execute and Undo just invoke the delegates
 * supplied at construction.
 */
using System;

namespace CardCreator.Logic
{
    public class ClosureCommand : ICommand
    {
        private Action execute, undo;

        public ClosureCommand(Action execute, Action undo)
        {
            this.execute = execute;
            this.undo = undo;
        }

        public void Execute() { execute(); }
        public void Undo() { undo(); }
        public override string ToString() { return undo.Method.Name; }
    }
}
