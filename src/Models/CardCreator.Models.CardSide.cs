/*
 * The two sides of a card, front and back.
 */
namespace CardCreator.Models
{
    public enum CardSide
    {
        Front = 0,
        Back = 1,
    }
}
