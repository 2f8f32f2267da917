using System;
using sharpPDF;
using UnityEngine;

namespace CardCreator.PDF
{
    /// <summary>
    /// sharpPDF back end; page sizes come from PDFUtils in points, and landscape is made by
    /// swapping them.
    /// </summary>
    public class SharpPdfDocumentWrapper : IPdfDocument
    {
        private readonly pdfDocument document;
        private readonly IPdfOptions options;

        public IPdfOptions Options { get { return options; } }

        public SharpPdfDocumentWrapper(pdfDocument document)
        {
            this.document = document;
            options = new SharpPdfOptionsWrapper(document);
        }

        /// <summary>
        /// Añadimos una página y le asignamos la última etiqueta añadida para después añadirle el contenido
        /// </summary>
        /// <param name="paperFormat"></param>
        /// <returns></returns>
        public IPdfPage AddPage(PaperFormat paperFormat, bool rotated)
        {
            Vector2 size = CardCreator.PDF.PDFUtils.GetPaperSize(paperFormat);
            if (rotated)
            {
                // For a rotated page, width and height are swapped here, since this back end sets
                // no orientation flag.
                size = new Vector2(size.y, size.x);
            }
            return new SharpPdfPageWrapper(SharpPdfDocumentUnityAdapter.addPage(document, size));
        }

        /// <summary>
        /// Guarda el documento en la ruta indicada.
        /// </summary>
        /// <param name="path">Ruta de guardado</param>
        public bool SavePDF(string path)
        {
            // On failure the exception is logged and false is returned, so callers see no throw.
            bool result = true;
            try
            {
                //Se guarda en la ruta indicada
                document.createPDF(path);
            }
            catch (Exception ex)
            {
                result = false;
                Debug.LogException(ex);
            }
            return result;
        }

        private static class SharpPdfDocumentUnityAdapter
        {
            public static pdfPage addPage(pdfDocument document, Vector2 size)
            {
                // sharpPDF's addPage takes height first and then width, hence y before x.
                return document.addPage((int)size.y, (int)size.x);
            }
        }
    }
}
