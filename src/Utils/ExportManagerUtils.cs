/*
 * Works out how many cards fit on a printed sheet, how many pages a deck needs, and which card
 * goes in each grid cell of a page. The public overloads read sheet size, card size, border gap
 * and spacing from PrintSettings, add the bleed to the spacing, and pass plain numbers to the
 * private overloads. GetMaxCards sets the capacity of one axis. The per-sheet capacity is the
 * product of the two axes, and both the page count and the layout are built on it. Back-side
 * layouts have each row mirrored.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using CardCreator.Models;

namespace CardCreator.Utils
{
    public static class ExportManagerUtils
    {
        /// <summary>
        /// Only Png and Jpg have an extension; any other value logs an error and returns an empty
        /// extension.
        /// </summary>
        public static string GetExtension(FormatType type)
        {
            string ext = "";
            switch (type)
            {
                case FormatType.Png:
                    ext = "png";
                    break;
                case FormatType.Jpg:
                    ext = "jpg";
                    break;
                default:
                    Debug.LogError("This can't be happening...");
                    break;
            }
            return ext;
        }
        /// <summary>
        /// The bleed is added to the spacing, and GetMaxCards counts spacing on both sides of a
        /// card, so the bleed is reserved twice per card along each axis.
        /// </summary>
        public static int[,] GetCardLayout(PrintSettings ps, float cardWidth, float cardHeight, int maxBleeding, int cardCount, int pageNumber)
        {
            return GetCardLayout(cardCount, pageNumber, ps.CalculatedSheetWidth(), ps.CalculatedSheetHeight(), ps.CardWidth(cardWidth), ps.CardHeight(cardHeight), ps.BorderTotalGap(), ps.GetCardSpacing() + maxBleeding, ps.PrintType);
        }
        public static int GetMaxHorizontalCards(PrintSettings ps, float cardWidth, int maxBleeding)
        {
            return GetMaxHorizontalCards(ps.CalculatedSheetWidth(), ps.CardWidth(cardWidth), ps.BorderTotalGap(), ps.GetCardSpacing() + maxBleeding);
        }
        public static int GetMaxVerticalCards(PrintSettings ps, float cardHeight, int maxBleeding)
        {
            return GetMaxVerticalCards(ps.CalculatedSheetHeight(), ps.CardHeight(cardHeight), ps.BorderTotalGap(), ps.GetCardSpacing() + maxBleeding);
        }
        public static int GetMaxCardPerSheet(PrintSettings ps, float cardWidth, float cardHeight, int maxBleeding)
        {
            return GetMaxCardPerSheet(ps.CalculatedSheetWidth(), ps.CalculatedSheetHeight(), ps.CardWidth(cardWidth), ps.CardHeight(cardHeight), ps.BorderTotalGap(), ps.GetCardSpacing() + maxBleeding);
        }
        public static int TotalPageNumber(PrintSettings ps, float cardWidth, float cardHeight, int maxBleeding, int cardCount)
        {
            return TotalPageNumber(cardCount, ps.CalculatedSheetWidth(), ps.CalculatedSheetHeight(), ps.CardWidth(cardWidth), ps.CardHeight(cardHeight), ps.BorderTotalGap(), ps.GetCardSpacing() + maxBleeding);
        }
        /// <summary>
        /// Returns a rows-by-columns grid in which each cell holds the zero-based deck index
        /// printed there, or -1 past the last card. pageNumber is 1-based. Example: 3 columns, 2
        /// rows (6 per sheet), page 2, 10 cards gives cell (0,0) = 0 + 0 + 1*6 = 6, cell (1,0) = 0
        /// + 3 + 6 = 9, and cell (1,1) = 10, which becomes -1.
        /// </summary>
        static int[,] GetCardLayout(int CardsCount, int pageNumber, float sheetWidth, float sheetHeight, float cardWidth, float cardHeight, float gapSize, float cardSpacing, PrintType printType)
        {
            int horizontalMax = GetMaxHorizontalCards(sheetWidth, cardWidth, gapSize, cardSpacing);
            int verticalMax = GetMaxVerticalCards(sheetHeight, cardHeight, gapSize, cardSpacing);
            int max = GetMaxCardPerSheet(sheetWidth, sheetHeight, cardWidth, cardHeight, gapSize, cardSpacing);
            int[,] result = new int[verticalMax, horizontalMax];
            int index = 0;
            int previousPageCards = pageNumber - 1;
            for (var i = 0; i < verticalMax; i++)
            {
                for (var j = 0; j < horizontalMax; j++)
                {
                    index = j + i * horizontalMax + previousPageCards * max;
                    result[i, j] = index < CardsCount ? index : -1;
                }
            }
            // Back pages reverse each row left to right, so a row [6, 7, 8] becomes [8, 7, 6]; -1
            // cells move along with the rest.
            if (printType == PrintType.Back)
            {
                int[,] newResult = new int[verticalMax, horizontalMax];
                for (var i = 0; i < verticalMax; i++)
                {
                    for (var j = 0; j < horizontalMax; j++)
                    {
                        newResult[i, j] = result[i, horizontalMax - 1 - j];
                    }
                }
                result = newResult;
            }
            return result;
        }
        /// <summary>
        /// Each card takes its own size plus spacing on both sides, and the count is floored.
        /// Example: size 210, card 63, spacing 2 gives 67 per card, and 210 / 67 = 3.13 gives 3. If
        /// a single card with its spacing does not fit, the result is still 1 rather than 0.
        /// </summary>
        static int GetMaxCards(float size, float cardSize, float borderGapSize, float cardSpacing)
        {
            float sheetSize = size;
            float extraSpacing = cardSize + (2 * cardSpacing);
            if (extraSpacing >= sheetSize)
            {
                return 1;
            }
            float total = sheetSize / extraSpacing;
            return Mathf.FloorToInt(total);
        }
        static int GetMaxHorizontalCards(float sheetWidth, float cardWidth, float borderGapSize, float cardSpacing)
        {
            return GetMaxCards(sheetWidth, cardWidth, borderGapSize, cardSpacing);
        }
        static int GetMaxVerticalCards(float sheetHeight, float cardHeight, float borderGapSize, float cardSpacing)
        {
            return GetMaxCards(sheetHeight, cardHeight, borderGapSize, cardSpacing);
        }
        static int GetMaxCardPerSheet(float sheetWidth, float sheetHeight, float cardWidth, float cardHeight, float gapSize, float cardSpacing)
        {
            int horizontalMax = GetMaxHorizontalCards(sheetWidth, cardWidth, gapSize, cardSpacing);
            int verticalMax = GetMaxVerticalCards(sheetHeight, cardHeight, gapSize, cardSpacing);
            return horizontalMax * verticalMax;
        }
        static int TotalPageNumber(int CardsCount, float sheetWidth, float sheetHeight, float cardWidth, float cardHeight, float gapSize, float cardSpacing)
        {
            int amountPerPage = GetMaxCardPerSheet(sheetWidth, sheetHeight, cardWidth, cardHeight, gapSize, cardSpacing);
            // Rounds up, so 10 cards at 6 per sheet gives 2 pages. With positive sizes each axis
            // yields at least 1, so the divisor is not zero.
            int pageNumber = Mathf.CeilToInt((float)(CardsCount) / (float)(amountPerPage));
            // Zero cards would give 0 pages; at least one page is always reported.
            return Mathf.Max(1, pageNumber);
        }
    }
}
