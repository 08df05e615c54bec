/*
 * Prints product barcode labels through the BarTender print engine. The constructor starts the
 * engine, LoadFormats lists the .btw templates in the template folder, SelectFormat opens one of
 * them on a background worker, and Print writes the products to a CSV file and prints the open
 * format to a named printer. Print relies on the format that SelectFormat opened, so the calls
 * must run in that order. The engine object is the lock shared by the loading and printing steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Interop;
using GalaSoft.MvvmLight.Ioc;
using NHibernate.Linq;
using Seagull.BarTender.Print;
using Forooshgah.Helper;

namespace Forooshgah.Service
{
    public class PrintBarcodeService
    {

        private enum ImageIndex { LoadingFormatImage, FailureToLoadFormatImage }
        private const string appName = "Label Print";
        private const string dataSourced = "Data Sourced";
        private const string dataFilePath = @"C:\BarcodeTemplate\POSItemInformationForLabelPrint.txt";
        string templatePath = @"LabelPrinterTemplates";
        private Engine engine;
        private LabelFormatDocument format;
        private bool isClosing;
        private List<string> browsingFormats;
        private Hashtable listItems;
        private Queue<int> generationQueue;
        private int topIndex;
        private int selectedIndex;

        /// <summary>
        /// If the engine cannot start, an error window is shown and the constructor returns early,
        /// leaving engine, listItems and generationQueue unset.
        /// </summary>
        public PrintBarcodeService()
        {
            try
            {
                engine = new Engine(true);
            }
            catch (PrintEngineException ex)
            {
                PersianRadWindow.Error(ex.Message, null);
                return;
            }

            listItems = new Hashtable();
            generationQueue = new Queue<int>();

        }

        /// <summary>
        /// Returns the printer names in the order the BarTender Printers collection enumerates
        /// them.
        /// </summary>
        public List<string> GetPrinters()
        {
            List<string> printers = new List<string>();
            foreach (Printer printer in new Printers())
            {
                printers.Add(printer.PrinterName);
            }
            return printers;
        }

        /// <summary>
        /// Stops the engine without saving open documents, but only if it was started.
        /// </summary>
        ~PrintBarcodeService()
        {
            if (engine != null)
                engine.Stop(SaveOptions.DoNotSaveChanges);
        }

        public List<string> LoadFormats()
        {

            lock (generationQueue)
            {
                generationQueue.Clear();
            }

            listItems.Clear();

            // The paths keep the form Directory.GetFiles returns, starting with the template
            // folder. SelectFormat looks up indexes in this list, so it holds nothing until this
            // method has run.
            browsingFormats = Directory.GetFiles(templatePath, "*.btw").ToList();

            string[] formatNames = new string[browsingFormats.Count];
            browsingFormats.CopyTo(formatNames);
            for (int i = 0; i < formatNames.Length; i++)
            {
                // For example, "LabelPrinterTemplates\Shelf.btw" becomes "Shelf". Replace removes
                // every occurrence of each piece, not just the prefix and suffix.
                formatNames[i] = formatNames[i].Replace(templatePath, "").Replace(".btw", "").Replace(Path.DirectorySeparatorChar.ToString(), "");
            }
            return formatNames.ToList();
        }

        public void SelectFormat(string formatName)
        {

            // The name is rebuilt into the same path form as the list entries. An unknown name
            // gives -1, which the worker then uses as its index.
            int selectedIndex =
                browsingFormats.IndexOf(Path.Combine(templatePath, formatName + ".btw"));
            BackgroundWorker loader = new BackgroundWorker();
            loader.DoWork += new DoWorkEventHandler(formatLoader_DoWork);
            loader.RunWorkerCompleted +=
                new RunWorkerCompletedEventHandler(formatLoader_RunWorkerCompleted);
            loader.RunWorkerAsync(selectedIndex);
        }

        public void Print(List<Kala> kalaList, string printer, int copies)
        {
            // Every row uses the name of the first VahedSenfi record, fetched with its Shahr.
            VahedSenfi vahedSenfi = ForooshgahContext.VahedSenfi.Fetch(t => t.Shahr).FirstOrDefault();
            string dataToBeSource = "CompanyName,BarCode,Title,ItemDefaultPrice" + Environment.NewLine;
            foreach (var kala in kalaList)
            {
                // Each product adds one row. The price is cast to int, which drops any fraction,
                // so 12500.75 becomes 12500.
                dataToBeSource +=
                    CsvField(vahedSenfi.Nam) + "," + CsvField(kala.Barcode) + "," + CsvField(kala.Onvan) + "," + (int)kala.GheymatForoosh + Environment.NewLine;
            }


            // Overwrites the file at the fixed path on each call; its folder must already exist.
            File.WriteAllText(dataFilePath, dataToBeSource);

            // Holding the engine lock keeps printing from overlapping a format being opened on the
            // worker thread.
            lock (engine)
            {

                // When both are supported, copies is applied as identical copies only.
                if (format.PrintSetup.SupportsIdenticalCopies)
                    format.PrintSetup.IdenticalCopiesOfLabel = copies;
                else if (format.PrintSetup.SupportsSerializedLabels)
                    format.PrintSetup.NumberOfSerializedLabels = copies;

                format.PrintSetup.PrinterName = printer;
                Messages messages;
                int waitForCompletionTimeout = 10000;
                // Waits up to 10000 ms for the job. The messages are collected but shown only when
                // the result is Failure.
                Result result = format.Print(appName, waitForCompletionTimeout, out messages);
                //Show messages display
                string messagesBuilder = "\n\nMessages:";
                foreach (Message message in messages)
                {
                    messagesBuilder += "\n\n" + message.Text;
                }

                if (result == Result.Failure)
                    PersianRadWindow.Error("خطا در پرینت :" + messagesBuilder, null);
            }
        }

        /// <summary>
        /// A field holding a comma, a quote or a line break is quoted, with its quotes doubled, so
        /// it stays one column.
        /// </summary>
        private static string CsvField(string value) =>
            value != null && value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;

        /// <summary>
        /// Runs on the worker thread. It closes any previous format without saving, then opens the
        /// selected one by its full path. On a COM error the format is cleared and the message is
        /// stored in e.Result.
        /// </summary>
        private void formatLoader_DoWork(object sender, DoWorkEventArgs e)
        {
            int selectedItem = (int)e.Argument;

            lock (engine)
            {
                try
                {
                    if (format != null)
                        format.Close(SaveOptions.DoNotSaveChanges);
                    format = engine.Documents.Open(Path.GetFullPath(browsingFormats[selectedItem]));
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    string errormessage = string.Format("Unable to open format: {0}\nReason: {1}",
                        browsingFormats[selectedItem], ex.Message);
                    format = null;
                    e.Result = errormessage;
                }

            }
        }

        /// <summary>
        /// Shows the stored message only when the open failed, since e.Result is set only in that
        /// case.
        /// </summary>
        private void formatLoader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null && e.Result != null)
                PersianRadWindow.Error((string)e.Result, null);
        }

        private delegate void DelegateShowMessageBox(string message);
    }
}
