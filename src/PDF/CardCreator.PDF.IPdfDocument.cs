/*
 * PDF document contract with options, adding pages of a paper format, optionally rotated, and
 * saving to a path.
 */
namespace CardCreator.PDF
{
    public interface IPdfDocument
    {
        IPdfOptions Options { get; }

        IPdfPage AddPage(PaperFormat paperFormat, bool rotated);

        bool SavePDF(string path);
    }
}
