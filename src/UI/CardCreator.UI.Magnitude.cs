/*
 * Length units: millimetres or inches.
 */
namespace CardCreator.UI
{
    public enum Magnitude
    {
        mm = 0,
        inch = 1,
    }
}
