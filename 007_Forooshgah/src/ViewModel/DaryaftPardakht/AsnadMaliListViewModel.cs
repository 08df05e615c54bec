/*
 * Backs a screen that lists financial documents (SanadMali) filtered by number and date range,
 * opens a chosen one in a new window, and writes every document into a copy of an Excel template.
 * Loading runs Search, which re-queries ForooshgahContext using the bound ShomarehSanad, FromDate
 * and ToDate values. ShowDetailsCommand leads to ExportExcel, which asks for a target path in a
 * dialog and then runs ExportSanadMali on a worker thread while IsBusy drives a busy indicator.
 * ApplicationException messages from the export are shown to the user as they are, and any other
 * exception gets a generic message. Select uses the tab id captured in CurrentTabId.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.Log.Logger;
using Forooshgah.Log;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Dialog;
using GalaSoft.MvvmLight.Messaging;
using OfficeOpenXml;

namespace Forooshgah.ViewModel.DaryaftPardakht
{
    public class AsnadMaliListViewModel : ViewModel
    {
        #region Properties
        private string _busyContent;
        public string BusyContent
        {
            get { return _busyContent; }
            set
            {
                Set(ref _busyContent, value, "BusyContent");
            }
        }
        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                Set(ref _isBusy, value, "IsBusy");
            }
        }

        /// <summary>
        /// Tab id last passed to CurrentTabId; Select writes it back to App.CurrentTabId after
        /// sending its navigation message.
        /// </summary>
        int pageId;
        public override bool HasPermission
        {
            get
            {
                return PermissionHandler.HasPermission(Permissions.AsnadMali);
            }
        }
        #endregion

        public FrooshgahRelayCommand ShowDetailsCommand { get; set; }
        public FrooshgahRelayCommand SearchCommand { get; set; }
        public AsnadMaliListViewModel() 
        {
            ShowDetailsCommand = new FrooshgahRelayCommand(ShowDetailsAction);
            SearchCommand = new FrooshgahRelayCommand(Search);

            // Both bounds start at today, so the first Search on Loading lists only documents
            // dated today, with ShomarehSanad at 0 meaning no number filter.
            _fromDate = DateTime.Now;
            _toDate = DateTime.Now;

        }

        public override int CurrentTabId(int id)
        {
            pageId = id;
            return base.CurrentTabId(id);
        }

        private void ShowDetailsAction(object obj)
        {
            ExportExcel();
        }


        /// <summary>
        /// The export runs only when the dialog returns OK, and the path is read from
        /// exportExcelVM.ExportFileText after the dialog closes. There is no finally, so IsBusy is
        /// reset on success and again in each catch.
        /// </summary>
        public async void ExportExcel()
        {
            ExportExcelViewModel exportExcelVM = new ExportExcelViewModel();
            var service = new WindowDialogService();
            if (service.ShowDialog("خروجی اکسل", exportExcelVM, false, true, true, ResizeMode.CanResizeWithGrip, WindowState.Normal) == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    BusyContent = "در حال ساخت فایل اکسل";
                    IsBusy = true;
                    // Task.Run keeps the UI thread free so the busy indicator can show; an
                    // exception thrown inside is rethrown at the await and lands in the catch
                    // blocks below.
                    await Task.Run(() => 
                    {
                        ExportSanadMali(exportExcelVM.ExportFileText);
                    });
                    IsBusy = false;                    
                    PersianRadWindow.SuccessfulSaveMessage();
                }
                catch (ApplicationException ex)
                {
                    IsBusy = false;
                    PersianRadWindow.Error(ex.Message, null);
                    LogManager.Instance.LogError(new LogData(LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_KalaListViewModel), MethodInfo.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                }
                catch (Exception ex)
                {
                    IsBusy = false;
                    PersianRadWindow.Error("مشکلی در ایجاد فایل اکسل به وجود آمده است", null);
                    // Handle runs with ShowExceptionWindow off, and the flag is set back to true
                    // afterwards, so the change affects only this call.
                    Commons.Foundation.ExceptionHandler.ShowExceptionWindow = false;
                    Commons.Foundation.ExceptionHandler.Handle(ex);
                    Commons.Foundation.ExceptionHandler.ShowExceptionWindow = true;
                    LogManager.Instance.LogError(new LogData(LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_KalaListViewModel), MethodInfo.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// Copies the template onto destinationFile, overwriting it, then loads that copy, clears
        /// its template rows, writes one row per Radif of every SanadMali and finally overwrites
        /// destinationFile with the package bytes. It throws ApplicationException when the template
        /// is missing or the copy fails. The template name is relative, so it resolves against the
        /// current working directory.
        /// </summary>
        public void ExportSanadMali(string destinationFile)
        {
            string trackFolder = "SanadMaliObbeviaSampleFile.xlsx";
            if (!File.Exists(trackFolder))
            {
                throw new ApplicationException("نمونه فایل یافت نشد");
            }

            try
            {
                File.Copy(trackFolder, destinationFile, true);
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogError(new LogData(LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_KalaListViewModel), MethodInfo.GetCurrentMethod().Name, ex.Message, ex.StackTrace));

                // A copy failure is logged and rethrown as ApplicationException so that
                // ExportExcel shows this message instead of the generic one.
                throw new ApplicationException("امکان ساخت فایل در مسیر انتخاب شده وجود ندارد");
            }

            using (ExcelPackage excelPackage = new ExcelPackage())
            {
                // The read stream is closed right after loading, which releases the handle before
                // File.WriteAllBytes later rewrites the same path.
                using (FileStream stream = File.OpenRead(destinationFile))
                {
                    excelPackage.Load(stream);
                }

                var ws = excelPackage.Workbook.Worksheets.First();

                // Removes 21 rows starting at row 2, keeping header row 1, and the InsertRow below
                // then adds 12 blank rows at row 2. Data rows start at row 2 regardless of how
                // many documents there are.
                ws.DeleteRow(2, 21, true);

                // Reads every SanadMali from the context, independent of the search filters and of
                // SanadList.
                var sanadMaliList = ForooshgahContext.SanadMali.ToList();

                if (sanadMaliList.Count > 0)
                {
                    ws.InsertRow(2, 12);

                    // The fiscal period name comes from the first document only and is written on
                    // every row. SingleOrDefault throws if more than one DorehMali has that ID.
                    var dorehMali = ForooshgahContext.DorehMali.SingleOrDefault(d => d.ID == sanadMaliList[0].DorehMaliID);

                    string dorehMaliName = dorehMali.Onvan;
                    // Running count of written rows across all documents; the target row is
                    // insertRowsCount + 2 because row 1 is the header. Example: a first document
                    // with 3 Radifha fills rows 2 to 4, and the second document's first Radif goes
                    // to row 5.
                    int insertRowsCount = 0;
                    for (int i = 0; i < sanadMaliList.Count; i++)
                    {
                        for (int j = 0; j < sanadMaliList[i].Radifha.Count; j++)
                        {
                            ws.Cells[insertRowsCount + 2, 1].Value = sanadMaliList[i].ShomarehSanad;
                            ws.Cells[insertRowsCount + 2, 2].Value = sanadMaliList[i].TarikhShamsi;
                            ws.Cells[insertRowsCount + 2, 3].Value = sanadMaliList[i].ShomarehSanad;
                            ws.Cells[insertRowsCount + 2, 4].Value = sanadMaliList[i].TarikhShamsi;
                            ws.Cells[insertRowsCount + 2, 5].Value = sanadMaliList[i].Tozihat;
                            ws.Cells[insertRowsCount + 2, 6].Value = dorehMaliName;
                            ws.Cells[insertRowsCount + 2, 7].Value = sanadMaliList[i].Sandooghdar.Nam + " " + sanadMaliList[i].Sandooghdar.NamKhanevadegi;
                            ws.Cells[insertRowsCount + 2, 8].Value = "حسابداری";
                            ws.Cells[insertRowsCount + 2, 9].Value = sanadMaliList[i].Radifha[j].ShomarehRadif;
                            ws.Cells[insertRowsCount + 2, 10].Value = sanadMaliList[i].Radifha[j].Moein.Moein;
                            ws.Cells[insertRowsCount + 2, 11].Value = sanadMaliList[i].Radifha[j].Moein.Onvan;
                            ws.Cells[insertRowsCount + 2, 12].Value = "";
                            // Mablagh goes to column 13 when IsBedehkar is true and to column 14
                            // when it is false, and the other column gets 0.
                            ws.Cells[insertRowsCount + 2, 13].Value = sanadMaliList[i].Radifha[j].IsBedehkar == true ? sanadMaliList[i].Radifha[j].Mablagh : 0;
                            ws.Cells[insertRowsCount + 2, 14].Value = sanadMaliList[i].Radifha[j].IsBedehkar == false ? sanadMaliList[i].Radifha[j].Mablagh : 0;
                            // Columns 15–16 are filled for DetailNode and 17–18 for VirtualNode,
                            // and Markaz is dereferenced only for the matching kind. Any other
                            // NoeMarkaz leaves all four empty.
                            ws.Cells[insertRowsCount + 2, 15].Value = sanadMaliList[i].Radifha[j].NoeMarkaz == NoeMarkaz.DetailNode ? sanadMaliList[i].Radifha[j].Markaz.Markaz.ToString() : "";
                            ws.Cells[insertRowsCount + 2, 16].Value = sanadMaliList[i].Radifha[j].NoeMarkaz == NoeMarkaz.DetailNode ? sanadMaliList[i].Radifha[j].Markaz.Nam + " " + sanadMaliList[i].Radifha[j].Markaz.NamKhanevadegi : "";
                            ws.Cells[insertRowsCount + 2, 17].Value = sanadMaliList[i].Radifha[j].NoeMarkaz == NoeMarkaz.VirtualNode ? sanadMaliList[i].Radifha[j].Markaz.Markaz.ToString() : "";
                            ws.Cells[insertRowsCount + 2, 18].Value = sanadMaliList[i].Radifha[j].NoeMarkaz == NoeMarkaz.VirtualNode ? sanadMaliList[i].Radifha[j].Markaz.Nam : "";
                            ws.Cells[insertRowsCount + 2, 19].Value = "";
                            ws.Cells[insertRowsCount + 2, 20].Value = "";
                            ws.Cells[insertRowsCount + 2, 21].Value = "";
                            ws.Cells[insertRowsCount + 2, 22].Value = "";
                            ws.Cells[insertRowsCount + 2, 23].Value = "";
                            ws.Cells[insertRowsCount + 2, 24].Value = "";
                            ws.Cells[insertRowsCount + 2, 25].Value = "";
                            ws.Cells[insertRowsCount + 2, 26].Value = "";
                            ws.Cells[insertRowsCount + 2, 27].Value = "";
                            ws.Cells[insertRowsCount + 2, 28].Value = "";
                            ws.Cells[insertRowsCount + 2, 29].Value = "";
                            ws.Cells[insertRowsCount + 2, 30].Value = "";
                            // Columns 31–32 repeat the cashier's Markaz and full name on each row.
                            ws.Cells[insertRowsCount + 2, 31].Value = sanadMaliList[i].Sandooghdar.Markaz;
                            ws.Cells[insertRowsCount + 2, 32].Value = sanadMaliList[i].Sandooghdar.Nam + " " + sanadMaliList[i].Sandooghdar.NamKhanevadegi;

                            insertRowsCount++;
                        }
                    }


                    // The file is rewritten only when at least one document exists; otherwise
                    // destinationFile keeps the unmodified template copy.
                    File.WriteAllBytes(destinationFile, excelPackage.GetAsByteArray());
                }
                else
                {
                    // This path returns without throwing, so ExportExcel still goes on to its
                    // success message afterwards.
                    PersianRadWindow.Error("سند مالی وجود ندارد.", null);
                }
            }
        }





        /// <summary>
        /// Sends a NavigationMessage that opens SanadMaliViewModel for currentItem as a new window,
        /// then sets App.CurrentTabId back to this screen's tab id.
        /// </summary>
        public virtual void Select(SanadMali currentItem)
        {
            Messenger.Default.Send(new NavigationMessage
            {
                WindowTitle = "سند مالی",
                ViewModel = new SanadMaliViewModel(currentItem),
                WindowMessageType = WindowMessageType.New
            });
            App.CurrentTabId = pageId;
        }

        public override void Loading()
        {
            // The base loading runs first, then Search fills SanadList using the current filters.
            base.Loading();
            Search(null);
        }

        private List<SanadMali> _sanadList;
        public List<SanadMali> SanadList
        {
            get { return _sanadList; }
            set
            {
                Set(ref _sanadList, value, "SanadList");
            }
        }

        SanadMali selectedSanad;
        public SanadMali SelectedSanad
        {
            get { return selectedSanad; }
            set
            {
                Set(ref selectedSanad, value, "SelectedSanad");
            }
        }

        DateTime _fromDate;
        public DateTime FromDate
        {
            get { return _fromDate; }
            set
            {
                Set(ref _fromDate, value, "FromDate");
            }
        }

        DateTime _toDate;
        public DateTime ToDate
        {
            get { return _toDate; }
            set
            {
                Set(ref _toDate, value, "ToDate");
            }
        }

        int _shomarehSanad;
        public int ShomarehSanad
        {
            get { return _shomarehSanad; }
            set
            {
                Set(ref _shomarehSanad, value, "ShomarehSanad");
            }
        }

        private void Search(object obj)
        {
            // ShomarehSanad 0 turns off the number filter. Both bounds compare whole days and
            // include the end days, so a document at 08:00 on the same day as a FromDate of 10:00
            // is still listed.
            SanadList = ForooshgahContext.SanadMali.Where(sanad=> (ShomarehSanad == 0 || sanad.ShomarehSanad == ShomarehSanad) &&  ((DateTime)sanad.Tarikh).Date >= _fromDate.Date && ((DateTime)sanad.Tarikh).Date <= _toDate.Date).ToList();
        }

    }
}
