/*
 * Contract for an action that can be executed and undone.
 */
namespace CardCreator.Logic
{
    public interface ICommand
    {
        void Execute();

        void Undo();
    }
}
