/*
 * Material ordering choices, back or front.
 */
namespace CardCreator.Models
{
    public enum MaterialOrder
    {
        Back = 0,
        Front = 1,
    }
}
