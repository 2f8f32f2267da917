/*
 * Stores the options for an export or print run and derives a few sizes from them. The constructor
 * fills in every default. The helpers apply the scale override to card sizes, swap paper axes when
 * the sheet is rotated, return zero for gaps that are switched off, and test export option flags.
 */
using UnityEngine;

using CardCreator.PDF;

namespace CardCreator.Models {
    /// <summary>
    /// Defines a group of settings related to printing
    /// </summary>
    public class PrintSettings {

        public FormatType OutputFormatType              { get; set; }
        public int OutputImageHeight                    { get; set; }
        public int ImageQuality                         { get; set; }
        public bool Steganography                       { get; set; }
        public string ImageFileNameFormat               { get; set; }
        public CardCreator.PDF.PaperFormat PaperFormat  { get; set; }
        public bool RotatedPaper                        { get; set; }
        public bool BorderGap                           { get; set; }
        public int BorderGapSize                        { get; set; }
        public bool CardSpacingEnabled                  { get; set; }
        public int CardSpacing                          { get; set; }
        public float ScaleOverride                      { get; set; }
        public bool IntercalatePages                    { get; set; }
        public PrintType PrintType                      { get; set; }
        public GuidesType GuideType                     { get; set; }
        public PrintType PrintFaceType                  { get; set; }
        public Vector2Int TabletopSimulatorSize         { get; set; }
        public ExportOptions ExportOptions              { get; set; }


        public PrintSettings() {
            OutputFormatType        = FormatType.Jpg;
            OutputImageHeight       = 1024;
            ImageQuality            = 4;
            Steganography           = false;
            ImageFileNameFormat     = "%n - %i (%s)";
            PaperFormat             = PaperFormat.IsoA4;
            RotatedPaper            = false;
            BorderGap               = false;
            BorderGapSize           = 0;
            CardSpacingEnabled      = true;
            CardSpacing             = 5;
            // A scale of 1.0 leaves card sizes unchanged in CardWidth and CardHeight.
            ScaleOverride           = 1.0f;
            IntercalatePages        = false;
            TabletopSimulatorSize   = new Vector2Int(10, 7);
            PrintType               = PrintType.Front;
            GuideType               = GuidesType.Complete;
            PrintFaceType           = PrintType.Both;
            ExportOptions           = ExportOptions.All;
        }

        /// <summary>
        /// Multiplies by ScaleOverride: a card 63 wide stays 63 at 1.0 and becomes 31.5 at 0.5.
        /// </summary>
        public float CardWidth(float cardWidth) {
            return cardWidth * ScaleOverride;
        }

        public float CardHeight(float cardHeight) {
            return cardHeight * ScaleOverride;
        }

        /// <summary>
        /// Paper size comes from PDFUtils in millimetres. Rotation swaps the axes, so a rotated
        /// sheet reports the paper's height as its width.
        /// </summary>
        public float CalculatedSheetWidth() {
            Vector2 paperSize = PDFUtils.GetPaperSizeMm(PaperFormat);
            return RotatedPaper? paperSize.y : paperSize.x;
        }

        public float CalculatedSheetHeight() {
            Vector2 paperSize = PDFUtils.GetPaperSizeMm(PaperFormat);
            return RotatedPaper? paperSize.x : paperSize.y;
        }

        /// <summary>
        /// Returns BorderGapSize only when BorderGap is on, so a stored size has no effect while
        /// the gap is off.
        /// </summary>
        public int BorderTotalGap() {
            return BorderGap? BorderGapSize : 0;
        }

        public int GetCardSpacing() {
            return CardSpacingEnabled? CardSpacing : 0;
        }

        /// <summary>
        /// True only when every bit of option is set in ExportOptions. If ExportOptions holds A and
        /// option is A|B, the mask gives A, which differs from A|B, so the result is false. An
        /// option of zero always yields true.
        /// </summary>
        public bool IsExportOptionSet(ExportOptions option) {
            return (option & ExportOptions) == option;
        }
    }
}
