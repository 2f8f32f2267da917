/*
 * Which card sides get printed: both, front or back.
 */
namespace CardCreator.Models
{
    public enum PrintType
    {
        Both = 0,
        Front = 1,
        Back = 2,
    }
}
