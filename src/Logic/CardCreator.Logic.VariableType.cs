/*
 * Kinds of variable value: text or image.
 */
namespace CardCreator.Logic
{
    public enum VariableType
    {
        Text = 0,
        Image = 1,
    }
}
