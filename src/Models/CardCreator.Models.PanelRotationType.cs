/*
 * Panel rotations whose values equal their degrees, with None set to -1.
 */
namespace CardCreator.Models
{
    public enum PanelRotationType
    {
        None = -1,
        Rot0 = 0,
        Rot90 = 90,
        Rot180 = 180,
        Rot270 = 270,
    }
}
