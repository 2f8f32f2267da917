using CardCreator.PDF;
using UnityEngine;

/// <summary>
/// A class that holds extension methods for the IPdfPage.
/// </summary>
public static class PDFExtensions
{
    /// <summary>
    /// Draws a border around the page with a small margin.
    /// </summary>
    /// <param name="page">The page where the border needs to be drawn.</param>
    public static void DrawBorder(this IPdfPage page, float border)
    {
        Vector2 start = new Vector2(border, border);
        Vector2 end = new Vector2(page.Width - border, page.Height - border);

        page.DrawRectangle(start, end);
    }

    public static void DrawCross(this IPdfPage page, Vector2 center, int length, UnityEngine.Color lineColor, int lineWidth)
    {
        // Both arms span from -length to +length, so each line is 2 * length long.
        page.DrawLine(center + Vector2.up * length, center - Vector2.up * length, lineColor, lineWidth);
        page.DrawLine(center + Vector2.right * length, center - Vector2.right * length, lineColor, lineWidth);
    }

    public static void DrawOffsetCross(
        this IPdfPage page,
        Vector2 center,
        int offset,
        int length,
        UnityEngine.Color lineColor,
        int lineWidth,
        bool showUp = true,
        bool showDown = true,
        bool showRight = true,
        bool showLeft = true)
    {
        // Arms start offset units from the centre, leaving a gap; e.g. offset 5 and length 10
        // draws from 5 to 15. "Up" goes toward smaller y, so y grows downward here.
        if (showUp)
            page.DrawLine(center - Vector2.up * offset, center - Vector2.up * (offset + length), lineColor, lineWidth);
        if (showDown)
            page.DrawLine(center + Vector2.up * offset, center + Vector2.up * (offset + length), lineColor, lineWidth);
        if (showLeft)
            page.DrawLine(center - Vector2.right * offset, center - Vector2.right * (offset + length), lineColor, lineWidth);
        if (showRight)
            page.DrawLine(center + Vector2.right * offset, center + Vector2.right * (offset + length), lineColor, lineWidth);
    }

    /// <summary>
    /// Draws a card on the page, with the specified info.
    /// </summary>
    /// <param name="page">The page where the card needs to be drawn.</param>
    /// <param name="center">The center of the card to draw.</param>
    /// <param name="cardWidth">The width of the card.</param>
    /// <param name="cardHeight">The height of the card.</param>
    /// <param name="texture">The image of the card to draw.</param>
    public static void DrawCard(this IPdfPage page, Vector2 center, float cardWidth, float cardHeight, UnityEngine.Texture2D texture)
    {
        // The corner takes +height/2 on y, so the corner called top-left is the one with the
        // larger y.
        Vector2 topLeftCardCorner = new Vector2(center.x - cardWidth / 2, center.y + cardHeight / 2);

        Vector2 cardSize = new Vector2(cardWidth, cardHeight);

        page.DrawImage(texture, topLeftCardCorner, cardSize);
    }

    /// <summary>
    /// Draws a test "card" (in fact just a rectangle at the defined coordinates) on the page.
    /// </summary>
    /// <param name="page">The page on which to draw the test card.</param>
    /// <param name="center">The card position.</param>
    /// <param name="cardWidth">The width of the card.</param>
    /// <param name="cardHeight">The height of the card.</param>
    /// <param name="cardSpacing">The distance space between two cards.</param>
    public static void DrawTestCard(
        this IPdfPage page,
        Vector2 center,
        float cardWidth,
        float cardHeight,
        float cardSpacing)
    {
        // Unlike DrawCard, this corner takes -height/2, the smaller y; cardSpacing is not used.
        Vector2 topLeftCorner = new Vector2(center.x - cardWidth / 2, center.y - cardHeight / 2);
        Vector2 bottomRightCorner = new Vector2(center.x + cardWidth / 2, center.y + cardHeight / 2);

        page.DrawRectangle(topLeftCorner, bottomRightCorner);
    }
}
