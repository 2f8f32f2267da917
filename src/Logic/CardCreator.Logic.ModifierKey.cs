/*
 * Keyboard modifier keys, Shift through Command, numbered 0 to 5.
 */
namespace CardCreator.Logic
{
    public enum ModifierKey
    {
        Shift = 0,
        Ctrl = 1,
        Alt = 2,
        AltGr = 3,
        Win = 4,
        Command = 5,
    }
}
