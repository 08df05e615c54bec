/*
 * Prepares the Stimulsoft sales-invoice report for printing and imports purchase or sales invoices
 * from an Excel sheet. On the report side, the logo band is collapsed when the branch has no logo.
 * Footer label/text pairs are hidden when their data is empty or their setting is off, by zeroing
 * their height and passing the freed space to FactorForooshFooterShift, anchored at the topmost
 * hidden text. The custom footer texts are then filled in, and the report is compiled and
 * rendered. On the import side, ImportExcel walks the sheet row by row and calls
 * ParseFactorKharidSheet (or its sales counterpart) once per cell, which fills ref accumulators
 * for that row. It groups consecutive rows that share an original invoice number into one
 * document, collects every error into one message, and confirms the documents only when the whole
 * sheet had no errors.
 */
using Commons.Reactive;
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.Log.Logger;
using Forooshgah.UIModel;
using Mercury.Framework;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;

namespace Forooshgah.Service
{
    public partial class FactorService
    {
        public void FactorForooshVisibleFooterItems(StiReport report)
        {
            // When the invoice, its Shobeh or the Shobeh ID is null, a new VahedSenfi with default
            // property values is used, so the logo and address checks below run on those defaults.
            // When the ID matches no row, FirstOrDefault yields null, and every block guarded by
            // the null checks below is skipped.
            var VahedSenfi =
            Factor?.Shobeh?.ID != null ?
                ForooshgahContext.VahedSenfi.Where(v => v.ID == Factor.Shobeh.ID).FirstOrDefault()
                : new VahedSenfi();

            #region Logo
            if (VahedSenfi != null)
            {
                // With no logo, the image is flattened and the rest of the title band moves up to
                // close the gap. Example: image Top 0.2 and Height 0.8 gives a bottom edge of 1.0,
                // so every text with Top of at least 1.0 moves up by 0.8 and the panel shrinks by
                // 0.8.
                if (!VahedSenfi.LogoAvailable)
                {

                    // The template must contain a page named Page1 with a ReportTitle container; a
                    // missing Image1 only yields null and is skipped below.
                    StiContainer panel =
                        ((report.Pages["Page1"] as StiPage).Components["ReportTitle"] as StiContainer);
                    StiImage logoImage =
                    panel.Components["Image1"] as StiImage;
                    if (logoImage != null)
                    {
                        // Both values are captured before the height is set to zero, because the
                        // shift below needs the original bottom edge.
                        var ImageHeight = logoImage.Height;
                        var OldTop = logoImage.Top;

                        logoImage.Height = 0;
                        foreach (object component in panel.Components)
                        {
                            if (component is StiText)
                            {
                                // Only texts lying entirely below the old image move; texts beside
                                // the image, whose Top is less than OldTop + ImageHeight, keep
                                // their place.
                                if (((component as StiText).Top) >= OldTop + ImageHeight)
                                {
                                    (component as StiText).Top = (component as StiText).Top - ImageHeight;
                                }

                            }
                        }

                        // The band shrinks by exactly the amount the texts moved, so the layout
                        // below the title stays contiguous.
                        panel.Height = panel.Height - ImageHeight;
                    }
                }
            }
            #endregion   

            #region Address Visible False
            if (VahedSenfi != null)
            {
                // An empty address hides only the address text; collapsing and shifting are done
                // by the array overload below.
                if (string.IsNullOrEmpty(VahedSenfi?.Address))
                {
                    FactorForooshVisibleFooterItems(
                        report,
                        new[] { FactorForooshFooterItem.AddressText }, false);
                }

            }
            #endregion

            #region Telephone Visible False
            if (VahedSenfi != null)
            {
                if (string.IsNullOrEmpty(VahedSenfi?.Telephone))
                {
                    FactorForooshVisibleFooterItems(
                        report,
                        new[] { FactorForooshFooterItem.TelephoneText }, false);
                }
            }
            #endregion

            // Settings are read from the session, and compiling and rendering both happen inside
            // this block, before the handler is disposed.
            using (var sessionHandler = new SessionHandler())
            {
                var factorForooshSettings = sessionHandler.Session.GetSettings<FactorForooshSettings>();
                #region Session Settings-->Visible False
                // When ConfigHelper.GetQuabeLio() returns true, none of the settings-driven hides
                // in this block are applied, and those items keep their template visibility. Tax,
                // discount, counterparty address and telephone, Tozihat and the footer texts below
                // are handled in both cases.
                if (!ConfigHelper.GetQuabeLio())
                {
                    #region TedadAghlam
                    // Each hidden item is passed as a label/text pair that sits on the same line,
                    // so the pair frees one line height, not two.
                    if (!factorForooshSettings.TedadAghlamVisibility)
                    {
                        FactorForooshVisibleFooterItems(
                       report,
                       new[] {
                    FactorForooshFooterItem.TedadAghlamLabel,
                    FactorForooshFooterItem.TedadAghlamText}, false);
                    }
                    #endregion



                    #region MandehHesabTarafHesab
                    if (!factorForooshSettings.MandehHesabTarafHesabVisibility)
                    {
                        FactorForooshVisibleFooterItems(
                       report,
                       new[] {
                    FactorForooshFooterItem.MandehHesabTarafHesabLabel,
                    FactorForooshFooterItem.MandehHesabTarafHesabText}, false);
                    }
                    #endregion

                    #region PreMandehHesabTarafHesab
                    if (!factorForooshSettings.PreMandehHesabTarafHesabVisibility)
                    {
                        FactorForooshVisibleFooterItems(
                       report,
                       new[] {
                    FactorForooshFooterItem.PreMandehHesabTarafHesabLabel,
                    FactorForooshFooterItem.PreMandehHesabTarafHesabText}, false);
                    }
                    #endregion

                    #region Mandeh
                    if (!factorForooshSettings.MandehVisibility)
                    {
                        FactorForooshVisibleFooterItems(
                       report,
                       new[] {
                    FactorForooshFooterItem.MandehLabel,
                    FactorForooshFooterItem.MandehText}, false);
                    }
                    #endregion

                    #region JamGhablAzKasrVaEzafeh
                    if (!factorForooshSettings.JamGhablAzKasrVaEzafehVisibility)
                    {
                        FactorForooshVisibleFooterItems(
                       report,
                       new[] {
                    FactorForooshFooterItem.JamGhablAzKasrVaEzafehLabel,
                    FactorForooshFooterItem.JamGhablAzKasrVaEzafehText}, false);
                    }
                    #endregion

                    #region KhordehPool
                    if (!factorForooshSettings.KhordehPoolVisibility)
                    {
                        FactorForooshVisibleFooterItems(
                       report,
                       new[] {
                    FactorForooshFooterItem.KhordehPoolLabel,
                    FactorForooshFooterItem.KhordehPoolText}, false);
                    }
                    #endregion

                    #region MablaghTasvieh
                    if (!factorForooshSettings.MablaghTasviehVisibility)
                    {
                        FactorForooshVisibleFooterItems(
                       report,
                       new[] {
                    FactorForooshFooterItem.MablaghTasviehLabel,
                    FactorForooshFooterItem.MablaghTasviehText}, false);
                    }
                    #endregion

                    #region JamBeHarf
                    // The amount-in-words text is hidden only when its setting is off and the
                    // service's ReportName does not contain "Etebari"; reports with that name
                    // always keep it.
                    if (!factorForooshSettings.JamBeHarfVisibility && !ReportName.Contains("Etebari"))
                    {
                        FactorForooshVisibleFooterItems(
                       report,
                       new[] {
                    FactorForooshFooterItem.JamBeHarfText}, false);
                    }
                    #endregion

                }

                #region MaliatVaAvarez
                if (!factorForooshSettings.MaliatVaAvarezVisibility)
                {
                    FactorForooshVisibleFooterItems(
                   report,
                   new[] {
                    FactorForooshFooterItem.MaliatVaAvarezLabel,
                    FactorForooshFooterItem.MaliatVaAvarezText}, false);
                }
                #endregion

                #region JamTakhfif
                if (!factorForooshSettings.JamTakhfifVisibility)
                {
                    FactorForooshVisibleFooterItems(
                   report,
                   new[] {
                    FactorForooshFooterItem.JamTakhfifLabel,
                    FactorForooshFooterItem.JamTakhfifText}, false);
                }
                #endregion

                #region AddressTarafHesab
                if (!factorForooshSettings.AddressTarafHesabVisibility)
                {
                    FactorForooshVisibleFooterItems(
                   report,
                   new[] {
                    FactorForooshFooterItem.AddressTarafHesabLabel,
                    FactorForooshFooterItem.AddressTarafHesabText}, false);
                }
                #endregion

                #region TelephoneTarafHesab
                if (!factorForooshSettings.TelephoneTarafHesabVisibility)
                {
                    FactorForooshVisibleFooterItems(
                   report,
                   new[] {
                    FactorForooshFooterItem.TelephoneTarafHesabLabel,
                    FactorForooshFooterItem.TelephoneTarafHesabText}, false);


                }
                #endregion

                #region Tozihat
                var general = sessionHandler.Session.GetSettings<GeneralSettings>();
                // Tozihat is hidden when the general setting is off, except for the page type
                // "Receipt 5cm", which keeps it regardless.
                if (!general.TozihatInFactorAvailable
                    && printSettings.FactorForooshPageType != "Receipt 5cm")
                {
                    FactorForooshVisibleFooterItems(
                   report,
                   new[] {
                    FactorForooshFooterItem.TozihatLabel,
                    FactorForooshFooterItem.TozihatText}, false);


                }
                #endregion
                #endregion

                #region FooterText1 & 2 (Non Session Settings)
                // Both footer texts live in the FooterDataSource1 container of Page1; a missing
                // text component yields null and is left untouched.
                StiText FooterText1 =
                    ((report.Pages["Page1"] as StiPage).Components["FooterDataSource1"] as StiContainer).Components["FooterText1"] as StiText;
                StiText FooterText2 =
                    ((report.Pages["Page1"] as StiPage).Components["FooterDataSource1"] as StiContainer).Components["FooterText2"] as StiText;
                if (FooterText1!=null)
                {
                    // A non-empty setting replaces the template text; an empty one collapses that
                    // footer line.
                    if (!string.IsNullOrEmpty(factorForooshSettings.FooterText1))
                    {
                        FooterText1.Text = factorForooshSettings.FooterText1;
                    }
                    else
                    {
                        FactorForooshVisibleFooterItems(
                       report,
                       new[] {
                    FactorForooshFooterItem.FooterText1
                       }
                       , false);
                    }
                }
                if (FooterText2 !=null)
                {
                    if (!string.IsNullOrEmpty(factorForooshSettings.FooterText2))
                    {
                        FooterText2.Text = factorForooshSettings.FooterText2;
                    }
                    else
                    {
                        FactorForooshVisibleFooterItems(
                       report,
                       new[] {
                    FactorForooshFooterItem.FooterText2
                       }
                       , false);
                    }
                }
                #endregion


                // A compile failure is logged with its message and stack trace and is not
                // rethrown, so Render still runs afterwards.
                try
                {
                    report.Compile();
                }
                catch (Exception ex)
                {
                    var error1 = ex.Message;
                    var error2 = ex.StackTrace;
                    LogManager.Instance.LogError(new LogData(
                                                 LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_FactorService)
                                                 , MethodBase.GetCurrentMethod().Name, error1, error2));
                }
                report.Render(false);

            }
        }

        public void FoctorForooshVisibleHeaderItems(StiReport report, FactorForooshFooterItem[] items, bool visible)
        {
            double pp = 0.24;


        }
       
        
        /// <summary>
        /// Sets the height and Enabled flag of each listed footer text and measures the vertical
        /// space gained or lost, then hands that amount and the topmost affected text to
        /// FactorForooshFooterShift. Each item is looked up by its enum name inside
        /// FooterDataSource1, so enum member names must match component names in the template.
        /// </summary>
        public void FactorForooshVisibleFooterItems(StiReport report, FactorForooshFooterItem[] items, bool visible)
        {
            // Shown items get height pp and hidden items get height 0.
            double pp = 0.24;
            double heightValue = visible ? pp : 0;

            var firstItem = items[0];
            StiText selectedTextBox = null;
            List<double> visitedTopValues = new List<double>();
            // Space is counted once per distinct Top value, because a label and its text share a
            // line. Example: hiding a pair at Top 3.0 with heights 0.24 and 0.24 adds 0.24, not
            // 0.48. When showing, pp is added per line instead of the current height.
            double toBeSubstracted = 0d;

            foreach (var item in items)
            {
                StiText textBox = (((report.Pages["Page1"] as StiPage).Components["FooterDataSource1"] as StiContainer).Components[item.ToString()] as StiText);



                if (textBox != null)
                {
                    if (!visitedTopValues.Contains(textBox.Top))
                    {
                        toBeSubstracted +=
                            visible ? pp : textBox.Height;

                        visitedTopValues.Add(textBox.Top);
                    }

                    // The text with the smallest Top, which is the highest on the page, becomes
                    // the anchor from which the footer below is shifted.
                    if (selectedTextBox == null || selectedTextBox.Top > textBox.Top)
                    {
                        selectedTextBox = textBox;
                    }

                    textBox.Height = heightValue;
                    // Hidden texts are also disabled, so they take no space and are not printed
                    // even at zero height.
                    textBox.Enabled = heightValue == 0 ? false : true;
                }
            }

            // For these layouts, items absent from the template are ignored silently; any other
            // report name falls through to the exception below when none of the items exist.
            if (report.ReportName.Contains("FactorForoosh7cSecondPrinter")
                || report.ReportName.Contains("FactorForoosh7cEtebari")
                || report.ReportName.Contains("FactorA4")
                || report.ReportName.Contains("FactorA5")
                || report.ReportName.Contains("FactorPardis")
                || report.ReportName.Contains("FactorForooshOmde")
                )
            {
                if (selectedTextBox == null)
                {
                    return;
                }
            }

            // The message lists the enum names of the items that were not found in the report.
            if (selectedTextBox == null)
            {
                throw new Exception(
                    "these items not found in factor report :"
                    + string.Join(",", items));
            }
            // For names containing A4, A5 or FactorPardis, a set whose topmost item is
            // TozihatLabel is collapsed without shifting the rest of the footer.
            if (report.ReportName.Contains("A4") || report.ReportName.Contains("A5")
                || report.ReportName.Contains("FactorPardis")
                 )
            {
                if (selectedTextBox.Name == "TozihatLabel")
                {
                    return;
                }
            }
            FactorForooshFooterShift(report, selectedTextBox, toBeSubstracted, items, visible);
        }

        /// <summary>
        /// Returns true only when every row parsed, every document validated and all of them were
        /// confirmed. On any error it shows a message and returns false, and nothing is confirmed.
        /// </summary>
        public static bool ImportExcel(NoeSanad noeSanad, string importFileText)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            List<Sanad> sanads = new List<Sanad>();
            string pishNameh = "";
            int oldShomarehFactorAsli = 0;

            using (var p = new ExcelPackage())
            {
                try
                {
                    // An IOException, for example when the workbook is still open and locked, asks
                    // the user to close the file and retry.
                    using (var stream = File.OpenRead(importFileText))
                    {
                        p.Load(stream);
                    }
                }
                catch (IOException)
                {
                    PersianRadWindow.Message("فایل اکسل را ببندید و دوباره تلاش کنید");
                    return false;
                }

                // A sheet named "Factor" is preferred. Without one, a workbook with exactly one
                // sheet uses that sheet, and any other workbook is rejected.
                var myWorksheet = p.Workbook.Worksheets.FirstOrDefault(sheet => sheet.Name == "Factor");
                if (myWorksheet == null && p.Workbook.Worksheets.Count == 1)
                    myWorksheet = p.Workbook.Worksheets.First();
                if (myWorksheet == null)
                {
                    PersianRadWindow.Error("صفحه Factor در فایل اکسل یافت نشد");
                    return false;
                }


                DataTable tbl = new DataTable();
                // The table only serves to count the columns: one per non-empty header cell in row
                // 1. That count, not the last header index, bounds the cells read per row; headers
                // in columns 1, 2 and 4 give a count of 3, so columns 1 to 3 are read.
                foreach (var firstRowCell in myWorksheet.Cells[1, 1, 1, myWorksheet.Dimension.End.Column])
                {
                    if (!string.IsNullOrEmpty(firstRowCell.Value?.ToString()))
                        tbl.Columns.Add(firstRowCell.Start.Column.ToString());
                }

                int pishShomarehFactorAsli = 0;
                SanadKala monitorSanad = null;
                RadifSanadKala monitorRadif = null;
                // Holds the sheet's last row number, which is used only to label the errors of the
                // final document.
                oldShomarehFactorAsli = myWorksheet.Dimension.End.Row;
                for (int rowNum = 2; rowNum <= myWorksheet.Dimension.End.Row; rowNum++)
                {
                    bool isEmpty = true;
                    // A row counts as empty and is skipped when its first five cells all lack
                    // text.
                    for (int i = 1; i <= 5; i++)//The first 5 columns should not be empty for a row to be added
                        if (!string.IsNullOrEmpty(myWorksheet.Cells[rowNum, i].Value?.ToString()))//Empty cells value is null
                        {
                            isEmpty = false;
                            break;
                        }

                    if (isEmpty)
                    {
                        continue;
                    }

                    var wsRow = myWorksheet.Cells[rowNum, 1, rowNum, tbl.Columns.Count];
                    int shomarehFactorAsli = 0;

                    // Column 1 must parse as an integer, because it is the key that groups rows
                    // into documents; rows without it are reported and skipped.
                    if (wsRow[rowNum, 1].Value == null 
                        || string.IsNullOrEmpty(wsRow[rowNum, 1].Value.ToString()) 
                        || !int.TryParse(wsRow[rowNum, 1].Value.ToString(), out shomarehFactorAsli))
                    {
                        pishNameh += "ردیف " + rowNum.ToString() + " :شماره اصلی فاکتور اجباری است" + Environment.NewLine;
                        continue;
                    }





                    RadifSanad radifSanad = null;


                    // A change of invoice number closes the pending document: it is validated,
                    // then either kept or its errors are recorded under the current row, which is
                    // the first row of the next invoice. Grouping relies on an invoice's rows
                    // being adjacent; a number that reappears later starts a new document.
                    if (monitorSanad != null && shomarehFactorAsli != pishShomarehFactorAsli)
                    {
                        monitorSanad.Validate();
                        if (monitorSanad.IsValid)
                            sanads.Add(monitorSanad);
                        else
                            pishNameh += "ردیف " + rowNum.ToString() + " :" + Environment.NewLine +
                                         monitorSanad.AllErrors + Environment.NewLine;

                        monitorSanad = null;
                        pishShomarehFactorAsli = 0;
                    }

                    // These accumulators are reset for every row and filled by reference, one cell
                    // at a time, by the parser.
                    int monitorShomarehFactorAsli2 = 0;
                    DateTime? monitorTarikhFactorAsli = null;
                    TarafHesab monitorTaminKonandeh = null;
                    string monitorTozihatFactor = "";
                    Kala monitorKala = null;
                    int monitorMeghdar = 0;
                    int monitorGheymatKharid = 0;
                    NoeTakhfif? monitorNoeTakhfif = null;
                    int monitorTakhfifDarsadi = 0;
                    int monitorTakhfifMablaghi = 0;
                    int monitorGheymatForoosh = 0;
                    string monitorTozihatRadifFactor = "";
                    int monitorAnbarId = 0;
                    string radifError = "";


                    for (int i = 1; i <= tbl.Columns.Count; i++)
                    {
                        // Null cells are replaced by an empty string so that ToString cannot
                        // throw; the change stays in the in-memory package, which is not saved
                        // here.
                        if (wsRow[rowNum, i].Value == null)
                        {
                            wsRow[rowNum, i].Value = "";
                        }
                        string cellValue = wsRow[rowNum, i].Value.ToString();
                        // Only FactorForoosh and FactorKharid are parsed; for any other NoeSanad
                        // no cell is read, no document is built below, and the method returns
                        // true.
                        if (noeSanad == NoeSanad.FactorForoosh)
                        {
                            radifError += ParseFactorForooshSheet(
                                 radifSanad as RadifFactorForoosh,
                                 rowNum,
                                 i,
                                 cellValue,
                                 ref monitorShomarehFactorAsli2,
                                 ref monitorTarikhFactorAsli,
                                 ref monitorTaminKonandeh,
                                 ref monitorTozihatFactor,
                                 ref monitorKala,
                                 ref monitorMeghdar,
                                 ref monitorGheymatKharid,
                                 ref monitorNoeTakhfif,
                                 ref monitorTakhfifDarsadi,
                                 ref monitorTakhfifMablaghi,
                                 ref monitorGheymatForoosh,
                                 ref monitorTozihatRadifFactor,
                                 ref monitorAnbarId);
                        }
                        else if (noeSanad == NoeSanad.FactorKharid)
                        {
                            radifError += ParseFactorKharidSheet(
                            radifSanad as RadifFactorKharid,
                            rowNum,
                            i,
                            cellValue,
                            ref monitorShomarehFactorAsli2,
                            ref monitorTarikhFactorAsli,
                            ref monitorTaminKonandeh,
                            ref monitorTozihatFactor,
                            ref monitorKala,
                            ref monitorMeghdar,
                            ref monitorGheymatKharid,
                            ref monitorNoeTakhfif,
                            ref monitorTakhfifDarsadi,
                            ref monitorTakhfifMablaghi,
                            ref monitorGheymatForoosh,
                            ref monitorTozihatRadifFactor,
                            ref monitorAnbarId);
                        }

                    }

                    // Rows that continue the pending document must carry the same original date as
                    // its first row; a mismatch makes this row an error.
                    if (monitorSanad != null)
                    {
                        var oldShomarehFactorAsli2 = noeSanad == NoeSanad.FactorKharid ? (monitorSanad as FactorKharid).ShomarehFactorAsli : (monitorSanad as FactorForoosh).ShomarehFactorAsli;
                        var oldTarikhFactorAsli = noeSanad == NoeSanad.FactorKharid ? (monitorSanad as FactorKharid).TarikhFactorAsli : (monitorSanad as FactorForoosh).TarikhFactorAsli;
                        if (oldShomarehFactorAsli2 == monitorShomarehFactorAsli2
                            && oldTarikhFactorAsli != monitorTarikhFactorAsli)
                        {
                            radifError += "تاریخ اصلی باید برای همه فاکتورها با شماره اصلی یکسان برابر باشد!" + Environment.NewLine;
                        }
                    }


                    // A row with errors is recorded and skipped, while the pending document keeps
                    // collecting later rows.
                    if (radifError.Length > 0)
                    {
                        pishNameh += "ردیف " + rowNum.ToString() + " :" + Environment.NewLine + radifError + Environment.NewLine;
                        continue;
                    }







                    #region ValidationProcess
                    if (noeSanad == NoeSanad.FactorKharid)
                    {
                        // Only the first row of a group creates the document, taking its header
                        // fields (number, date, counterparty, notes, warehouse) from that row;
                        // later rows of the same number add line items only, and their header
                        // cells are ignored.
                        if (shomarehFactorAsli != pishShomarehFactorAsli)
                        {
                            Anbar anbar = null;
                            var anbars = ForooshgahContext.Anbar.ToList();

                            // Column 13 is matched against Anbar.Code; a value of 0 or one that
                            // matches nothing leaves the document's warehouse unset.
                            if (monitorAnbarId != 0)
                                anbar = ForooshgahContext.Anbar.ToList().Find(item => item.Code == monitorAnbarId);

                            monitorSanad = new FactorKharid();
                            // AfterCreation runs before any property is assigned, so the values
                            // set below are not overwritten by it.
                            monitorSanad.AfterCreation();

                            monitorSanad.Radifha = new EList<RadifSanadKala>();
                            (monitorSanad as FactorKharid).ShomarehFactorAsli = monitorShomarehFactorAsli2;
                            (monitorSanad as FactorKharid).TarikhFactorAsli = monitorTarikhFactorAsli;
                            (monitorSanad as FactorKharid).TaminKonandeh = monitorTaminKonandeh;
                            (monitorSanad as FactorKharid).Tozihat = monitorTozihatFactor;
                            if (anbar != null)
                            {
                                (monitorSanad as FactorKharid).Anbar = anbar;
                                (monitorSanad as FactorKharid).AnbarID = anbar.ID;
                            }

                            pishShomarehFactorAsli = shomarehFactorAsli;

                        }

                        RadifFactorKharid monitorRadif2 = new RadifFactorKharid()
                        {
                            Kala = monitorKala,
                            Meghdar = monitorMeghdar,

                            NoeTakhfif = monitorNoeTakhfif,
                            TakhfifDarsadi = monitorTakhfifDarsadi,
                            Takhfif = monitorTakhfifMablaghi,
                            Tozihat = monitorTozihatRadifFactor
                        };

                        monitorRadif = monitorRadif2;
                        // A positive price from the sheet is written onto the Kala entity itself,
                        // so it changes that product's stored price; zero or a missing price
                        // leaves the product unchanged.
                        if (monitorGheymatKharid > 0)
                            monitorRadif.Kala.Gheymat = monitorGheymatKharid;

                        if (monitorGheymatForoosh > 0)
                            monitorRadif.Kala.GheymatForoosh = monitorGheymatForoosh;

                        (monitorSanad as FactorKharid).Radifha.Add(monitorRadif);

                        // The change flag is cleared after the document is filled in.
                        monitorSanad.AnyPropertyChanged = false;

                    }
                    if (noeSanad == NoeSanad.FactorForoosh)
                    {

                        if (shomarehFactorAsli != pishShomarehFactorAsli)
                        {
                            Anbar anbar = null;
                            var anbars = ForooshgahContext.Anbar.ToList();

                            if (monitorAnbarId != 0)
                                anbar = ForooshgahContext.Anbar.ToList().Find(item => item.Code == monitorAnbarId);


                            monitorSanad = new FactorForoosh();
                            monitorSanad.AfterCreation();
                            monitorSanad.Radifha = new EList<RadifSanadKala>();
                            (monitorSanad as FactorForoosh).ShomarehFactorAsli = monitorShomarehFactorAsli2;
                            (monitorSanad as FactorForoosh).TarikhFactorAsli = monitorTarikhFactorAsli;
                            (monitorSanad as FactorForoosh).Moshtari = monitorTaminKonandeh;
                            (monitorSanad as FactorForoosh).Tozihat = monitorTozihatFactor;
                            if (anbar != null)
                            {
                                (monitorSanad as FactorForoosh).Anbar = anbar;
                                (monitorSanad as FactorForoosh).AnbarID = anbar.ID;
                            }
                            pishShomarehFactorAsli = shomarehFactorAsli;

                        }

                        RadifFactorForoosh monitorRadif2 = new RadifFactorForoosh()
                        {
                            Kala = monitorKala,
                            Meghdar = monitorMeghdar,

                            NoeTakhfif = monitorNoeTakhfif,
                            TakhfifDarsadi = monitorTakhfifDarsadi,
                            Takhfif = monitorTakhfifMablaghi,
                            Tozihat = monitorTozihatRadifFactor
                        };

                        monitorRadif = monitorRadif2;
                        if (monitorGheymatKharid > 0)
                            monitorRadif.Kala.Gheymat = monitorGheymatKharid;

                        if (monitorGheymatForoosh > 0)
                            monitorRadif.Kala.GheymatForoosh = monitorGheymatForoosh;

                        (monitorSanad as FactorForoosh).Radifha.Add(monitorRadif);

                        monitorSanad.AnyPropertyChanged = false;

                    }

                    #endregion
                }

                // The last group has no following row to close it, so it is validated here; its
                // errors are labeled with the sheet's last row number.
                if (monitorSanad != null)
                {
                    monitorSanad.Validate();
                    if (monitorSanad.IsValid)
                        sanads.Add(monitorSanad);
                    else
                        pishNameh += "ردیف " + oldShomarehFactorAsli.ToString() + " :" + Environment.NewLine +
                                     monitorSanad.AllErrors + Environment.NewLine;
                }

                // All collected errors appear in one window, and nothing is confirmed if there is
                // even one.
                if (pishNameh.Length > 0)
                {
                    PersianRadWindow.Error("لیست خطاها:" + Environment.NewLine + pishNameh);
                    return false;
                }

                // Documents are confirmed in the order their groups appear in the sheet.
                foreach (var sanad in sanads)
                {
                    sanad.Confirm();
                }

                return true;
            }
        }



        /// <summary>
        /// Interprets one cell by its column number, 1 to 13, and writes the parsed value into the
        /// matching ref variable; columns above 13 are ignored. Returns the error text for that
        /// cell, or an empty string. Cells arrive in increasing column order, so later columns may
        /// depend on earlier ones within the same row.
        /// </summary>
        private static string ParseFactorKharidSheet(
                                RadifFactorKharid radifFactor,
                                 int rowNum,
                                 int colNum,
                                 string colValue,
                                 ref int shomarehFactorAsli,
                                 ref DateTime? tarikhFactorAsli,
                                 ref TarafHesab taminKonandeh,
                                 ref string tozihatFactor,
                                 ref Kala kala,
                                 ref int meghdar,
                                 ref int gheymatKharid,
                                 ref NoeTakhfif? noeTakhfif,
                                 ref int takhfifDarsadi,
                                 ref int takhfifMablaghi,
                                 ref int gheymatForoosh,
                                 ref string tozihatRadifFactor,
                                 ref int anbarId)
        {
            var radifError = "";

            switch (colNum)
            {
                case 1: //شمارهاصلینوع
                    if (!string.IsNullOrEmpty(colValue))
                    {
                        // By the time this runs, ImportExcel has already checked that column 1 is
                        // an integer, so only the zero value needs rejecting here.
                        if (colValue == "0")
                        {
                            radifError += "شماره اصلی فاکتور اشتباه است" + Environment.NewLine;
                            break;
                        }

                        int.TryParse(colValue, out shomarehFactorAsli);
                        
                    }
                    else
                    {
                        radifError += "شماره اصلی فاکتور اجباری است" + Environment.NewLine;
                    }
                    break;

                case 2: //تاریخاصلینوع
                    if (!string.IsNullOrEmpty(colValue))
                    {
                        try
                        {
                            // The date is read by position: characters 0 to 3 give the year, 5 to
                            // 6 the month and 8 to 9 the day, with any single separator between
                            // them. These are taken as Persian calendar values and stored as the
                            // equivalent DateTime; a string that is too short, has non-digits or
                            // gives an impossible date lands in the catch.
                            var year = int.Parse(colValue.Substring(0, 4));
                            var month = int.Parse(colValue.Substring(5, 2));
                            var day = int.Parse(colValue.Substring(8, 2));

                            

                            tarikhFactorAsli = new DateTime(year, month, day, new PersianCalendar());
                            break;
                        }
                        catch (Exception)
                        {
                            radifError += "فرمت تاریخ اصلی فاکتور اشتباه است" + Environment.NewLine;
                            break;
                        }
                    }
                    else
                    {
                        radifError += "تاریخ اصلی فاکتور اجباری است" + Environment.NewLine;
                    }
                    break;

                case 3: //عنوانطرفحسابنوع
                    // An empty counterparty cell falls back to ID 2. An ID with no match in
                    // TarafHesabBirooni, or ID 1, is rejected.
                    if (string.IsNullOrEmpty(colValue))
                        colValue = "2";

                    int taminKonandehId = 0;
                    int.TryParse(colValue, out taminKonandehId);
                    taminKonandeh =
                        ForooshgahContext.TarafHesabBirooni
                            .SingleOrDefault(t => t.ID == taminKonandehId);
                    if (taminKonandeh == null || taminKonandeh.ID == 1)
                    {
                        radifError += "کد تامین کننده اشتباه است" + Environment.NewLine;
                    }
                    break;

                case 4: //توضیحاتفاکتورنوع

                    if (!string.IsNullOrEmpty(colValue))
                    {
                        tozihatFactor = colValue;
                    }
                    break;
                case 5: //کدکالانوع
                    long kalaId = -1;

                    if (!string.IsNullOrEmpty(colValue))
                    {
                        if (!long.TryParse(colValue, out kalaId))
                        {
                            radifError += "کد کالا اشتباه است" + Environment.NewLine;
                        }
                        else
                        {
                            try
                            {
                                // SingleOrDefault throws InvalidOperationException when more than
                                // one Kala has this code, which is reported as a duplicate product
                                // code.
                                kala = ForooshgahContext.Kala.SingleOrDefault(k => k.Code == kalaId);
                                if (kala == null)
                                {
                                    radifError += "کد کالا اشتباه است" + Environment.NewLine;
                                }
                            }
                            catch (InvalidOperationException)
                            {
                                radifError += "بیشتر از یک کالا با این کد وجود دارد" + Environment.NewLine;
                            }
                        }
                    }
                    else
                    {
                        radifError += "کد کالا اجباری است" + Environment.NewLine;
                    }
                    break;

                case 6: //مقدارکالانوع
                    if (!string.IsNullOrEmpty(colValue))
                    {
                        // A failed parse leaves meghdar at 0 and adds an error.
                        if (!int.TryParse(colValue, out meghdar))
                        {
                            radifError += "مقدار کالا اشتباه است" + Environment.NewLine;
                            break;
                        }
                    }
                    else
                    {
                        radifError += "مقدار کالا اجباری است" + Environment.NewLine;
                    }

                    break;

                case 7: //قیمتخریدنوع
                    if (!string.IsNullOrEmpty(colValue))
                    {
                        if (!int.TryParse(colValue, out gheymatKharid))
                        {
                            radifError += "قیمت خرید اشتباه است" + Environment.NewLine;
                            break;
                        }
                    }
                    break;

                case 8: //کدتخفیفنوع
                    int tmp = -1;
                    NoeTakhfif monitorTypeTakhfif;
                    // The discount type must be a non-empty integer that Enum.TryParse accepts;
                    // for numeric strings that method also accepts integers without a named
                    // member.
                    if (string.IsNullOrEmpty(colValue) || !int.TryParse(colValue, out tmp) 
                        || !Enum.TryParse<NoeTakhfif>(tmp.ToString(), out monitorTypeTakhfif))
                    {
                        radifError += "کد تخفیف اشتباه است" + Environment.NewLine;
                    }
                    else
                    {
                        // BiTakhfif leaves noeTakhfif at its previous value, which for a fresh row
                        // is null.
                        if (monitorTypeTakhfif != NoeTakhfif.BiTakhfif)
                        {
                            noeTakhfif = monitorTypeTakhfif;
                        }
                    }
                    break;

                case 9: //تخفیفدرصدینوع
                    // Column 9 is used only when column 8, already parsed for this row, chose a
                    // percentage discount; otherwise it is forced to 0. Example: type
                    // MablaghTakhfif with column 9 "10" and column 10 "5000" gives a percentage of
                    // 0 and an amount of 5000.
                    if (noeTakhfif == NoeTakhfif.DarsadTakhfif)
                    {
                        if (!string.IsNullOrEmpty(colValue))
                        {
                            if (!int.TryParse(colValue, out takhfifDarsadi))
                            {
                                radifError += "تخفیف درصدی اشتباه است" + Environment.NewLine;
                                break;
                            }
                        }
                        else
                        {
                            takhfifDarsadi = 0;
                        }

                    }
                    else
                    {
                        takhfifDarsadi = 0;
                    }
                    break;

                case 10: //تخفیفمقداری(ریال)نوع
                    // The amount discount mirrors the percentage rule: it is kept only for
                    // MablaghTakhfif, and an empty cell gives 0.
                    if (noeTakhfif == NoeTakhfif.MablaghTakhfif)
                    {
                        if (!string.IsNullOrEmpty(colValue))
                        {
                            if (!int.TryParse(colValue, out takhfifMablaghi))
                            {
                                radifError += "تخفیف مبلغی اشتباه است" + Environment.NewLine;
                                break;
                            }
                        }
                        else
                        {
                            takhfifMablaghi = 0;
                        }
                    }
                    else
                    {
                        takhfifMablaghi = 0;
                    }

                    break;

                // The sale price is optional; an empty cell leaves it at 0, which ImportExcel
                // treats as keeping the product's current price.
                case 11: //قیمتفروشنوع
                    if (!string.IsNullOrEmpty(colValue))
                    {
                        if (!int.TryParse(colValue, out gheymatForoosh))
                        {
                            radifError += "قیمت فروش اشتباه است" + Environment.NewLine;
                            break;
                        }
                    }

                    break;
                case 12: //توضیحاتکالانوع
                    if (!string.IsNullOrEmpty(colValue))
                    {
                        tozihatRadifFactor = colValue;
                    }

                    break;

                case 13: //کدانبارنوع
                    // The warehouse code is optional; it is matched against Anbar.Code in
                    // ImportExcel when the document is created.
                    if (!string.IsNullOrEmpty(colValue))
                    {
                        if (!int.TryParse(colValue, out anbarId))
                        {
                            radifError += "کد انبار اشتباه است" + Environment.NewLine;
                            break;
                        }
                    }
                    break;
            }


            return radifError;
        }

    }
}
