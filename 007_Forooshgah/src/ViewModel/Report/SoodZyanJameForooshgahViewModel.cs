/*
 * View model for a store-wide profit and loss summary over a date range. The dates default to the
 * current fiscal period's start and end. Each fiscal period chosen in the main window reloads the
 * shared report period and searches again. Search calls SoodZyanFunction with the dates and a
 * branch ID and keeps only the first row returned. It toggles the busy and expander flags around
 * that call. Print sends that row's figures as named variables to the print service.
 */
using Commons.Foundation;
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Setting;
using GalaSoft.MvvmLight;
using Mercury.Framework;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Forooshgah.ViewModel.Report
{
    public class SoodZyanJameForooshgahViewModel : ViewModel
    {
        #region variable
        private bool isBusy;
        private bool expanderState;
        /// <summary>
        /// Backing field for SoodZyanDataReport.
        /// </summary>
        private SoodZyan dataReport;
        #endregion

        #region  properties 

        #region commands

        public FrooshgahRelayCommand SearchCommand { get; set; }

        public FrooshgahRelayCommand PrintCommand { get; set; }

        #endregion

        public SoodZyan SoodZyanDataReport
        {
            get { return dataReport; }
            set { Set(ref dataReport, value); }
        }

        public bool ExpanderState
        {
            get { return expanderState; }
            set { Set(ref expanderState, value); }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set { Set(ref isBusy, value); }
        }

        private string _busyContent;
        public string BusyContent
        {
            get
            {
                return _busyContent;
            }

            set
            {
                Set(ref _busyContent, value);
            }
        }

        /// <summary>
        /// The getter drops the time of day, and the setter raises no change notification. This is
        /// why SelectDoreMaliAction raises FromDate and ToDate by hand.
        /// </summary>
        private DateTime fromDate;
        public DateTime FromDate
        {
            get
            {
                return fromDate.Date;
            }
            set
            {
                fromDate = value;
            }
        }

        private DateTime toDate;
        public DateTime ToDate
        {
            get
            {
                return toDate.Date;
            }
            set
            {
                toDate = value;
            }
        }

        private VahedSenfi selectedShobeh;
        public VahedSenfi SelectedShobeh
        {
            get { return selectedShobeh; }
            set { Set(ref selectedShobeh, value); }
        }


        #endregion

        #region constructor

        public SoodZyanJameForooshgahViewModel()
        {
            SearchCommand = new FrooshgahRelayCommand(SearchAction);
            PrintCommand = new FrooshgahRelayCommand(PrintSoodZyanAction);
            // Subscribes to a static event, so this instance re-runs its search whenever a fiscal
            // period is selected.
            MainWindowViewModel.DoreMaliSelected += SelectDoreMaliAction;

            // Looks up the fiscal period whose ID matches the user's current period setting. If
            // none is found or a date is null, that date keeps DateTime's default value.
            var doreMaliJari = ForooshgahContext.DorehMali.FirstOrDefault(dorehMali => dorehMali.ID == ForooshgahContext.DorehMaliUserSettings.DorehMaliJari);
            if (doreMaliJari != null)
                if (doreMaliJari.TarikhShoro != null)
                    FromDate = (DateTime)doreMaliJari.TarikhShoro;
            if (doreMaliJari != null)
                if (doreMaliJari.TarikhPayan != null)
                    ToDate = (DateTime)doreMaliJari.TarikhPayan;
            // Runs synchronously, so the constructor returns only after the first query finishes.
            SearchAction();
        }

        #endregion

        #region method

        private void SelectDoreMaliAction(DorehMali obj)
        {
            // Fills the fields through out parameters, bypassing the setters, so change
            // notifications are raised manually next.
            PublicFunctions.GetReportDatePeriod(out fromDate, out toDate);
            RaisePropertyChanged("FromDate");
            RaisePropertyChanged("ToDate");
            SearchAction();
        }

        /// <summary>
        /// Sets the busy and expander flags, then computes on the same thread.
        /// CalculateSanadSoodVaZyan clears IsBusy and reopens the expander when it finishes.
        /// </summary>
        public void SearchAction(object obj = null)
        {
            BusyContent = "در حال بارگذاری جزییات";
            IsBusy = true;
            ExpanderState = false;
            CalculateSanadSoodVaZyan();
        }

        private void CalculateSanadSoodVaZyan()
        {
            SoodZyanDataReport = null;
            // A branch fixed by App.ShobehJari wins over the selection. For example, ShobehJari 3
            // sends 3 whatever is selected. ShobehJari -1 with no selected branch sends -1.
            List<SoodZyan> soodZyanList = ForooshgahContext.SoodZyanFunction(FromDate, ToDate,
                    App.ShobehJari != -1 ? App.ShobehJari : SelectedShobeh != null ? SelectedShobeh.ID : -1);

            // An empty result leaves null, which makes PrintSoodZyanAction return without
            // printing.
            SoodZyanDataReport = soodZyanList.FirstOrDefault();
            IsBusy = false;
            ExpanderState = true;
        }

        /// <summary>
        /// Same steps as SefareshPointReportViewModel.GetFactorReportTemp: ensure the folder,
        /// delete the old temp file, compile and render the embedded template with a Connection
        /// database, then save the bytes to the temp file and return them.
        /// </summary>
        public byte[] GetFactorReportTemp(string reportName)
        {
            if (!System.IO.Directory.Exists(FactorService.ReportFolder))
                System.IO.Directory.CreateDirectory(FactorService.ReportFolder);

            var tempFilePath = Path.Combine(FactorService.ReportFolder, reportName.Replace(".mrt", ".tmp"));

            byte[] bytes = null;

            File.Delete(tempFilePath);

            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(reportName))
            {
                bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
            }

            StiReport report = new StiReport();
            report.Load(bytes);
            report.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
            report.Compile();
            report.Render();
            bytes = report.SaveToByteArray();
            File.WriteAllBytes(tempFilePath, bytes);
            return bytes;
        }

        /// <summary>
        /// Sends the current summary's figures under keys made from ReportVariables names.
        /// </summary>
        private void PrintSoodZyanAction(object obj)
        {           
            if (SoodZyanDataReport == null)
                return;
            PrintService printService = new PrintService();
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(ReportVariables.SoodZyan_BahayeTamamShodehKalayeForooshRafteh.ToString(), SoodZyanDataReport.BahayeTamamShodehKalayeForooshRafte);
            parameters.Add(ReportVariables.SoodZyan_KhalesForoosh.ToString(), SoodZyanDataReport.KhalesForoosh);
            parameters.Add(ReportVariables.SoodZyan_NakhalesForoosh.ToString(), SoodZyanDataReport.NakhalesForoosh);
            parameters.Add(ReportVariables.SoodZyan_HazinehAmaliate.ToString(), SoodZyanDataReport.HazinehAmiliati);
            // Tax and duty are summed into one figure, e.g. 900 + 600 gives 1500.
            parameters.Add(ReportVariables.SoodZyan_JamMaliatAvarez.ToString(), SoodZyanDataReport.MaliatForoosh + SoodZyanDataReport.AvarezForoosh);
            parameters.Add(ReportVariables.SoodZyan_SoodAmaliate.ToString(), SoodZyanDataReport.SoodAmaliate);
            parameters.Add(ReportVariables.SoodZyan_SoodKhales.ToString(), SoodZyanDataReport.SoodKhales);
            parameters.Add(ReportVariables.SoodZyan_SoodNakhales.ToString(), SoodZyanDataReport.SoodNakhales);
            ((IPrintService)printService).Print(ReportType.SoodZyan, parameters);
        }

        #endregion

        #region View Model
        /// <summary>
        /// Always true, so opening this report checks no permission.
        /// </summary>
        public override bool HasPermission { get; } = true;
        #endregion
    }
}
