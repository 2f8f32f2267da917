/*
 * Scan code formats: QR, Data Matrix and PDF417.
 */
namespace CardCreator.Models
{
    public enum ScanCodeFormat
    {
        QR = 0,
        Datamatrix = 1,
        PDF417 = 2,
    }
}
