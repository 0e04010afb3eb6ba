/*
 * Prints through one lazily created PrintDocument whose page handler forwards to whichever
 * callback the latest StartPrint stored, so that callback draws every page and decides through
 * HasMorePages when printing ends.
 */
namespace Com.Common
{
    using System;
    using System.Drawing.Printing;

    public class PrintHelper
    {
        private static PrintDocument labelPrint;
        private static Action<object, PrintPageEventArgs> printPage;

        private static PrintDocument LabelPrint
        {
            get
            {
                if (labelPrint == null)
                {
                    labelPrint = new PrintDocument();
                    labelPrint.PrintPage += labelPrint_PrintPage;
                }

                return labelPrint;
            }
        }

        private static void labelPrint_PrintPage(object sender, PrintPageEventArgs e)
        {
            if (printPage != null)
            {
                printPage.Invoke(sender, e);
            }
        }

        public static void StartPrint(Action<object, PrintPageEventArgs> printStype, string printerName = "", string documentName = "标签打印")
        {
            printPage = printStype;

            // An empty name keeps the printer set by an earlier call on the shared document, or
            // the default printer if none was set.
            if (!string.IsNullOrEmpty(printerName))
            {
                LabelPrint.PrinterSettings.PrinterName = printerName;
            }

            LabelPrint.DocumentName = documentName;
            LabelPrint.PrinterSettings.Copies = 1;
            // StandardPrintController prints without a progress dialog; Print then blocks until
            // the last page is drawn.
            LabelPrint.PrintController = new StandardPrintController();
            LabelPrint.Print();
        }
    }
}
