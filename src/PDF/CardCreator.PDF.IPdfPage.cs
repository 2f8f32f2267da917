/*
 * PDF page contract with integer width and height, drawing lines, rectangles (plain, or with
 * stroke color, fill color and border width) and images scaled to a given size, using Unity
 * vectors, colors and textures.
 */
using UnityEngine;

namespace CardCreator.PDF
{
    public interface IPdfPage
    {
        int Width { get; }

        int Height { get; }

        void DrawLine(Vector2 initPoint, Vector2 endPoint, Color lineColor, int lineWidth);

        void DrawRectangle(Vector2 initPoint, Vector2 endPoint);

        void DrawRectangle(Vector2 initPoint, Vector2 endPoint, Color strokeColor, Color fillColor, int borderWidth);

        void DrawImage(Texture2D image, Vector2 position, Vector2 newSize);
    }
}
