/*
 * View model that lists per-invoice profit rows for a date range. Both dates start at today and
 * are then overwritten by the shared report period. The search command queries the
 * SoodBeTafkikFactorFunction SQL function with both dates as Persian calendar strings and replaces
 * the bound list with the result.
 */
using Commons.Reactive;
using Forooshgah.Helper;
using Forooshgah.UIModel;
using Mercury.Framework;
using System;

namespace Forooshgah.ViewModel.Report
{
    public class SoodFactorReportViewModel : ViewModel
    {
        public override bool HasPermission => PermissionHandler.HasPermission(Permissions.SoodFactor);

        #region Ctor

        public SoodFactorReportViewModel()
        {
            SearchCommand = new FrooshgahRelayCommand(SearchSoodFactorReportAction);
            FromDate = DateTime.Today;
            ToDate = DateTime.Today;
            // Writes the backing fields directly through out parameters, so no change notification
            // is raised for the period values. A view bound earlier keeps showing today until the
            // dates are set again.
            PublicFunctions.GetReportDatePeriod(out _fromDate, out _toDate);
        }

        #endregion

        #region Properties

        private DateTime _fromDate;
        public DateTime FromDate
        {
            get { return _fromDate; }
            set
            {
                Set(ref _fromDate, value);
            }
        }

        private DateTime _toDate;
        public DateTime ToDate
        {
            get { return _toDate; }
            set { Set(ref _toDate, value); }
        }

        private EList<SoodBeTafkikFactor> _soodBeTafkikFactorList;
        public EList<SoodBeTafkikFactor> SoodBeTafkikFactorList
        {
            get { return _soodBeTafkikFactorList; }
            set { Set(ref _soodBeTafkikFactorList, value); }
        }

        #endregion

        #region Commands

        public FrooshgahRelayCommand SearchCommand { get; set; }

        #endregion

        #region Methods

        private void SearchSoodFactorReportAction(object obj = null)
        {
            // Both dates enter the query text as quoted Persian calendar date strings, and each
            // result row is mapped onto SoodBeTafkikFactor.
            string query = string.Format("SELECT * FROM [SoodBeTafkikFactorFunction]('{0}', '{1}')",
                            new Arash.PersianDate(FromDate).ToDateString(), new Arash.PersianDate(ToDate).ToDateString());

            // The session exists only for this query and is disposed once the rows are in the
            // list.
            using (var handler = new SessionHandler())
            {
                SoodBeTafkikFactorList = ForooshgahContext.FindBySql<SoodBeTafkikFactor>(handler.Session, query).ToEList();
            }
        }

        #endregion
    }
}
