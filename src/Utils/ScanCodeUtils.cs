/*
 * Renders text as a QR, Data Matrix or PDF417 code into a Texture2D. The ZXing writer's pixel
 * output is recoloured so that opaque black pixels take the caller's colour and opaque white
 * pixels become transparent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using CardCreator.Models;

using ZXing;
using ZXing.Common;

namespace CardCreator.Utils
{
    public static class ScanCodeUtils
    {
        /// <summary>
        /// Recolor compares pixels against these values by exact equality, so any pixel that is not
        /// exactly opaque black or white keeps its value.
        /// </summary>
        static readonly Color32 DefaultMainColor = new Color32(0, 0, 0, 255);
        static readonly Color32 DefaultBackground = new Color32(255, 255, 255, 255);
        public static Texture2D Encode(string content, ScanCodeFormat format, Color32 color, int margin)
        {
            var writer = new BarcodeWriter();
            writer.Format = GetBarcodeFormat(format);
            writer.Options = new EncodingOptions
            {
                Margin = margin
            };
            var enc = writer.Encode(content);
            // The background becomes Color.clear, so the texture is transparent outside the code
            // itself.
            var colors = Recolor(writer.Write(enc), color, Color.clear);

            var tex = new Texture2D(enc.Width, enc.Height);
            tex.SetPixels32(colors);
            // Point filtering keeps module edges sharp when the texture is scaled.
            tex.filterMode = FilterMode.Point;
            tex.Apply();
            return tex;
        }

        /// <summary>
        /// Changes the given array in place and returns the same array.
        /// </summary>
        static Color32[] Recolor(Color32[] pixels, Color32 mainColor, Color32 background)
        {
            for (var i = 0; i < pixels.Length; i++)
            {
                if (pixels[i].Equals(DefaultMainColor))
                {
                    pixels[i] = mainColor;
                }
                else if (pixels[i].Equals(DefaultBackground))
                {
                    pixels[i] = background;
                }
            }
            return pixels;
        }

        static BarcodeFormat GetBarcodeFormat(ScanCodeFormat scanCodeFormat)
        {
            // QR is the default, so any format not listed here encodes as a QR code.
            BarcodeFormat format = BarcodeFormat.QR_CODE;
            switch (scanCodeFormat)
            {
                case ScanCodeFormat.QR:
                    format = BarcodeFormat.QR_CODE;
                    break;
                case ScanCodeFormat.Datamatrix:
                    format = BarcodeFormat.DATA_MATRIX;
                    break;
                case ScanCodeFormat.PDF417:
                    format = BarcodeFormat.PDF_417;
                    break;
            }
            return format;
        }
    }
}
