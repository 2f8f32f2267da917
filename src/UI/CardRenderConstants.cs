/*
 * Holds one static reference height, 500, readable without an instance.
 */
namespace CardCreator.UI
{
    public class CardRenderConstants
    {
        public static readonly float HeightReferenceForFontSize = 500f;
    }
}
