/*
 * Lists sales invoices, returns and cancellations in a date range as tax rows, sends them to an
 * external tax portal over HTTP, and asks the portal for their processing status.
 * ApplyFilterOnFactors is the hub: it queries the rows, fills NotSentSanadList and AllSanadList,
 * and rebuilds the paged SanadList grid source. The send commands re-read the token, validate each
 * row, and hand the survivors to PostFactorToSamanehMovdian, which builds a JSON invoice per row
 * with ProvideJsonData. UpdateStatusAction walks AllSanadList and calls GetFactorStatus for each
 * sent row, so a filter must have run first. Progress properties are shared by both long loops to
 * drive a progress bar.
 */
using Arvin.Model;
using Commons.Foundation;
using Forooshgah.Helper;
using Forooshgah.Log.Logger;
using Forooshgah.UIModel;
using GalaSoft.MvvmLight.Command;
using Mercury.Framework;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Forooshgah.Common;
using Telerik.Windows.Data;

namespace Forooshgah.ViewModel.Report
{
    /// <summary>
    /// View model for the tax-portal screen; the send and status actions write results back onto
    /// both the database documents and the displayed AsnadTax rows.
    /// </summary>
    public class SamanehMoadianViewModel : ViewModel
    {

        /// <summary>
        /// The screen is available only when the current user holds the SamanehMoadian permission.
        /// </summary>
        public override bool HasPermission
        {
            get { return PermissionHandler.HasPermission(Permissions.SamanehMoadian); }
        }

        #region Fields
        /// <summary>
        /// Rows in the current type and date filter that were never sent or came back FAILED; the
        /// sent/not-sent checkboxes and number filters do not narrow it, and SendAllFactorAction
        /// removes rejected rows from this same list.
        /// </summary>
        public List<AsnadTax> NotSentSanadList;
        /// <summary>
        /// The fully filtered row list behind the grid; UpdateStatusAction iterates it, so it only
        /// reflects the last ApplyFilterOnFactors call.
        /// </summary>
        public List<AsnadTax> AllSanadList ;
        public int NotValidFactorCount;
        /// <summary>
        /// Grid source that loads rows in pages of 20 from the filtered list.
        /// </summary>
        private VirtualQueryableCollectionView _sanadList;
        /// <summary>
        /// Rows the user ticked in the grid; SendSelectedFactorsAction replaces this collection
        /// with a narrowed copy.
        /// </summary>
        private ObservableCollection<AsnadTax> _selectedSanadList = new ObservableCollection<AsnadTax>();
        private string _shomarehSanad;
        private string _shomarehMaliati;
        private bool _sentFactors;
        /// <summary>
        /// Type and status checkboxes start ticked, so the first load shows every type and both
        /// sent and unsent rows.
        /// </summary>
        private bool _ebtalShodeh = true;
        private bool _bargashtAzForoosh = true;
        private bool _factorForoosh = true;
        private bool _notSentFactors = true;
        private int _azShomarehSanad;
        private int _taShomarehSanad;
        private DateTime _fromDate;
        private DateTime _toDate;
        private int _progressMaxValue;
        private string _progressText;
        private int _progressValue;
        private bool _progressBarVisibility;
        /// <summary>
        /// Bearer token for the tax portal, re-read from settings before every send or status run
        /// and used as the Authorization header.
        /// </summary>
        private string tissToken;
        #endregion


        #region Properties

        /// <summary>
        /// Raises a change notification so the grid picks up the rebuilt view.
        /// </summary>
        public VirtualQueryableCollectionView SanadList
        {
            get => _sanadList;
            set => base.Set(ref _sanadList, value, "SanadList");
        }
        

        public ObservableCollection<AsnadTax> SelectedSanadList
        {
            get => _selectedSanadList;
            set => base.Set(ref _selectedSanadList, value, "SelectedSanadList");
        }

        public string ShomarehSanad
        {
            get => _shomarehSanad;
            set => base.Set(ref _shomarehSanad, value, "ShomarehSanad");
        }

        public string ShomarehMaliati
        {
            get => _shomarehMaliati;
            set => base.Set(ref _shomarehMaliati, value, "ShomarehMaliati");
        }

        /// <summary>
        /// Ticking or unticking any of these status or type checkboxes re-runs the query at once;
        /// no Search click is needed.
        /// </summary>
        public bool SentFactors
        {
            get => _sentFactors;

            set
            {
                base.Set(ref _sentFactors, value, "SentFactors");
                ApplyFilterOnFactors();
            }
        }

        public bool EbtalShodeh
        {
            get => _ebtalShodeh;

            set
            {
                base.Set(ref _ebtalShodeh, value, "EbtalShodeh");
                ApplyFilterOnFactors();
            }
        }

        public bool BargashtAzForoosh
        {
            get => _bargashtAzForoosh;

            set
            {
                base.Set(ref _bargashtAzForoosh, value, "BargashtAzForoosh");
                ApplyFilterOnFactors();
            }
        }

        public bool FactorForoosh
        {
            get =>_factorForoosh;

            set
            {
                base.Set(ref _factorForoosh, value, "FactorForoosh");
                ApplyFilterOnFactors();
            }
        }

        public bool NotSentFactors
        {
            get =>_notSentFactors;

            set
            {
                base.Set(ref _notSentFactors, value, "NotSentFactors");
                ApplyFilterOnFactors();
            }
        }

        public int AzShomarehSanad
        {
            get => _azShomarehSanad;
            set => base.Set(ref _azShomarehSanad, value, "AzShomarehSanad");
        }

        public int TaShomarehSanad
        {
            get => _taShomarehSanad;
            set => base.Set(ref _taShomarehSanad, value, "TaShomarehSanad");
        }

        /// <summary>
        /// Unlike the checkboxes, changing a date does not refresh the list; the new range takes
        /// effect on the next Search or checkbox change.
        /// </summary>
        public DateTime FromDate
        {
            get =>_fromDate;

            set { base.Set(ref _fromDate, value, "FromDate"); }
        }

        public DateTime ToDate
        {
            get =>_toDate;

            set { base.Set(ref _toDate, value, "ToDate"); }
        }

        /// <summary>
        /// Progress properties shared by the send and status loops; each loop starts ProgressValue
        /// at 1 and uses it to tell whether the loop ran to the end.
        /// </summary>
        public int ProgressMaxValue
        {
            get =>_progressMaxValue;
            set => base.Set(ref _progressMaxValue, value, "ProgressMaxValue");
        }

        public string ProgressText
        {
            get =>_progressText;
            set => base.Set(ref _progressText, value, "ProgressText");
        }

        public int ProgressValue
        {
            get => _progressValue;
            set => base.Set(ref _progressValue, value, "ProgressValue");
        }

        public bool ProgressBarVisibility
        {
            get => _progressBarVisibility;
            set => base.Set(ref _progressBarVisibility, value, "ProgressBarVisibility");
        }
        #endregion

        #region Commands

        public RelayCommand SearchCommand { get; set; }
        public RelayCommand SendSelectedFactorsCommand { get; set; }
        public RelayCommand SendAllFactorsCommand { get; set; }
        public RelayCommand UpdateStatusCommand { get; set; }
        public FrooshgahRelayCommand<AsnadTax> ShowDetailsCommand { get; set; }

        #endregion

        #region Constructors
        /// <summary>
        /// Sets up a range covering all of today, binds the commands, and warns early if the tax
        /// token is missing.
        /// </summary>
        public SamanehMoadianViewModel()
        {
            _fromDate = DateTime.Today;
            // Tomorrow minus one second gives 23:59:59 today, so the whole current day is in
            // range.
            _toDate = DateTime.Today.AddDays(1).AddSeconds(-1);

            SearchCommand = new RelayCommand(Search);
            SendAllFactorsCommand = new RelayCommand(SendAllFactorAction);
            SendSelectedFactorsCommand = new RelayCommand(SendSelectedFactorsAction);
            UpdateStatusCommand = new RelayCommand(UpdateStatusAction);
            ShowDetailsCommand = new FrooshgahRelayCommand<AsnadTax>(ShowDetailsAction);

            // The token is looked up only when a current branch is set; with branch support on it
            // comes from that branch's unit, otherwise from the first unit.
            if (App.ShobehJari != -1)
            {
                tissToken = ConfigHelper.GetShobeh()
                ? ForooshgahContext.VahedSenfi.Where(x => x.ID == App.ShobehJari).FirstOrDefault().TaxTissToken
                : ForooshgahContext.VahedSenfi.FirstOrDefault().TaxTissToken;
                // Only warns here; each send or status action repeats this check and stops if the
                // token is still empty.
                if (string.IsNullOrEmpty(tissToken))
                {
                    PersianRadWindow.Error("توکن تیس در تنظیمات وارد نشده است!");
                }
            }
        }
        #endregion

        #region Actions
        /// <summary>
        /// Shows the portal error text stored on a row; rows without one do nothing.
        /// </summary>
        private void ShowDetailsAction(AsnadTax obj)
        {
            if (obj.TaxErrorMessage != null)
            {
                PersianRadWindow.Error(obj.TaxErrorMessage);
            }
        }

        /// <summary>
        /// Re-queries the portal for every row in AllSanadList that was sent but is not yet
        /// SUCCESS, copying the returned status and error onto the row.
        /// </summary>
        private async void UpdateStatusAction()
        {
            // Same token lookup as the constructor, repeated so that a token entered in settings
            // after the screen opened is used.
            tissToken = ConfigHelper.GetShobeh()
                ? ForooshgahContext.VahedSenfi.Where(x => x.ID == App.ShobehJari).FirstOrDefault().TaxTissToken
                : ForooshgahContext.VahedSenfi.FirstOrDefault().TaxTissToken;
            if (string.IsNullOrEmpty(tissToken))
            {
                PersianRadWindow.Error("توکن تیس در تنظیمات وارد نشده است!");
                return;
            }

            // The economic code is sent as the X-OrgId header, so the run stops when it is
            // missing.
            if(string.IsNullOrEmpty(ForooshgahContext.VahedSenfiJari.CodeEghtesadiJadid))
            {
                Forooshgah.Helper.PersianRadWindow.Error("لطفا کد اقتصادی فروشگاه را در تنظیمات وارد کنید.");
                return;
            }

            // Stops early when nothing in the current filter has been sent, since only sent rows
            // can be inquired.
            var allSent = AllSanadList.Where(x => x.TaxSendStatus == true);
            if (allSent.Count() == 0)
            {
                PersianRadWindow.Error("در فیلترهای تنظیم شده هیچ سند ارسال شده ای موجود نیست!");
                return;
            }

            // The maximum is the whole list, not only sent rows, because ProgressValue is advanced
            // for every row including skipped ones.
            ProgressMaxValue = AllSanadList.Count;
            ProgressBarVisibility = true;
            ProgressValue = 1;
            ProgressText = "در حال بروزرسانی وضعیت فاکتورها...";
            foreach (var sanad in AllSanadList)
            {
                // Loads the stored document for the row; GetFactorStatus reads its reference
                // numbers and saves status changes to it.
                var mySanad = ForooshgahContext.Sanad.Where(x => x.ID == sanad.SanadID).SingleOrDefault();
                // Rows already marked SUCCESS are final and are not re-queried.
                if (sanad.TaxStatus != "SUCCESS")
                {
                    if (sanad.TaxSendStatus == true)
                    {
                        // Awaited one at a time, so rows are inquired in list order and the UI
                        // stays responsive between calls.
                        var result = await GetFactorStatus(mySanad, sanad);
                        if (result.TaxErrorMessage != null)
                        {
                            // A network failure or a 404/403/401 reply (GetFactorStatus prefixes
                            // HTTP errors with the numeric code, e.g. "401 , Unauthorized , ...")
                            // would fail for every remaining row, so the loop shows the message
                            // and stops.
                            if (result.TaxErrorMessage == "An error occurred while sending the request.")
                            {
                                PersianRadWindow.Error("بروزرسانی با مشکل مواجه شد، لطفا از برقراری ارتباط اینترنت خود اطمینان حاصل کنید.");
                                break;
                            }
                            else if (result.TaxErrorMessage.StartsWith("404"))
                            {
                                PersianRadWindow.Error(result.TaxErrorMessage);
                                break;
                            }
                            else if (result.TaxErrorMessage.StartsWith("403"))
                            {
                                PersianRadWindow.Error(result.TaxErrorMessage);
                                break;
                            }
                            else if (result.TaxErrorMessage.StartsWith("401"))
                            {
                                PersianRadWindow.Error(result.TaxErrorMessage);
                                break;
                            }
                        }
                        // Any other error, such as a FAILED status with collected messages, is
                        // kept on the row and the loop moves on.
                        sanad.TaxErrorMessage = result.TaxErrorMessage;
                        sanad.TaxStatus = result.TaxStatus;
                    }
                }
                ProgressValue++;
            }
            // ProgressValue starts at 1 and gains one per finished row, so for 5 rows it ends at 6
            // and 6 - 1 == 5; a break leaves it lower and suppresses the done message.
            if (ProgressValue - 1 == AllSanadList.Count)
            {
                PersianRadWindow.Message("بروزرسانی اطلاعات انجام شد.");
            }
            // Reset and hide the progress bar whether or not the loop completed.
            ProgressValue = 0;
            ProgressText = "";
            ProgressBarVisibility = false;
        }

        /// <summary>
        /// Asks the portal for the status of one document by its reference number and records the
        /// result on both the document and the display row. A canceled sale or return is inquired
        /// by its cancel reference and updates the cancel fields; everything else uses the main
        /// reference. A document with no reference is marked NOT SENT and saved without any HTTP
        /// call. HTTP errors and exceptions return the row with only TaxErrorMessage set, leaving
        /// the document unchanged.
        /// </summary>
        public async Task<AsnadTax> GetFactorStatus(Sanad sanad, AsnadTax sanadTax)
        {
            string referenceNumber = "";
            bool isEbtal = false;
            // Only sales and returns can carry a separate cancellation submission, so only they
            // check the canceled state.
            if (sanad.NoeSanad == NoeSanad.FactorForoosh ||
                sanad.NoeSanad == NoeSanad.BargashtAzForoosh)
            {
                if (sanad.State == EntityState.Canceled)
                {
                    // A canceled document whose cancellation was never submitted has nothing to
                    // inquire.
                    if (sanad.TaxCancelReferenceNumber == null)
                    {
                        sanad.TaxCancelStatus = "NOT SENT";
                        sanadTax.TaxStatus = "NOT SENT";
                        sanad.Save();
                        return sanadTax;
                    }
                    referenceNumber = sanad.TaxCancelReferenceNumber;
                    isEbtal = true;
                }
                else
                {
                    if (sanad.TaxReferenceNumber == null)
                    {
                        sanad.TaxStatus = "NOT SENT";
                        sanadTax.TaxStatus = "NOT SENT";
                        sanad.Save();
                        return sanadTax;
                    }
                    referenceNumber = sanad.TaxReferenceNumber;
                }
            }
            else
            {
                if (sanad.TaxReferenceNumber == null)
                {
                    sanad.TaxStatus = "NOT SENT";
                    sanadTax.TaxStatus = "NOT SENT";
                    sanad.Save();
                    return sanadTax;
                }
                referenceNumber = sanad.TaxReferenceNumber;
            }

            string apiUrl = $"https://portal.tisstsp.ir/api/inquiry/byReferenceId";
            using (var client = new HttpClient())
            {
                // The token and the shop's economic code are sent as headers on every inquiry.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tissToken);
                client.DefaultRequestHeaders.Add("X-OrgId", ForooshgahContext.VahedSenfiJari.CodeEghtesadiJadid);
                // The request body is a JSON array holding the single reference number.
                string body = "[\"" + referenceNumber + " \"]";
                var content = new StringContent(body, Encoding.UTF8, "application/json");

                try
                {
                    // HttpRequestException messages raised here are caught below and returned as
                    // the row's error text, which UpdateStatusAction compares against the network
                    // failure message.
                    var response = await client.PostAsync(apiUrl, content);
                    var responseContent = await response.Content.ReadAsStringAsync();

                    if (response.IsSuccessStatusCode)
                    {
                        var length = responseContent.Length;
                        // The reply is a JSON array with one object; dropping the first and last
                        // characters turns "[{...}]" into "{...}" so it can be parsed as a single
                        // object.
                        string resultContent = responseContent.Substring(1, length - 2);
                        // A reply without a status field is recorded as UNKNOWN rather than
                        // failing.
                        var status = resultContent.Contains("status") ? JObject.Parse(resultContent)["status"].ToString() : "UNKNOWN";
                        string errorMessage = null;
                        // For FAILED, each portal error becomes a new-line block of code and
                        // message, concatenated in order starting from null.
                        if (status == "FAILED")
                        {
                            var statusResult = JsonConvert.DeserializeObject<JsonData>(resultContent);
                            for (int i = 0; i < statusResult.Data.Error.Length; i++)
                            {
                                errorMessage = errorMessage + Environment.NewLine + "کد خطا " + statusResult.Data.Error[i].Code + " :"
                                    + Environment.NewLine + statusResult.Data.Error[i].Message;
                            }
                        }
                        // Cancel inquiries write to the cancel fields so the original submission's
                        // status is kept.
                        if (isEbtal)
                        {
                            sanad.TaxCancelStatus = status;
                            sanad.TaxCancelErrorMessage = errorMessage; 
                        }
                        else
                        {
                            sanad.TaxStatus = status;
                            sanad.TaxErrorMessage = errorMessage;
                        }
                        // The display row always gets the status, so the grid updates without
                        // reloading.
                        sanadTax.TaxStatus = status;
                        sanadTax.TaxErrorMessage = errorMessage;

                        sanad.Save();
                        return sanadTax;
                    }
                    else
                    {
                        // The portal's message field is taken when present; otherwise the error
                        // text ends with an empty part.
                        var errorContent = responseContent.Contains("message") ? JObject.Parse(responseContent)["message"].ToString() : "";
                        // Format "code , name , message"; UpdateStatusAction relies on the leading
                        // numeric code to decide whether to stop.
                        sanadTax.TaxErrorMessage = ((int)response.StatusCode).ToString() + " , " + response.StatusCode.ToString() + " , " + errorContent;
                        return sanadTax;
                    }
                }
                catch (Exception ex)
                {
                    // Turns the exception window off around Handle so the error is processed
                    // silently, then turns it back on for the rest of the application.
                    ExceptionHandler.ShowExceptionWindow = false;
                    ExceptionHandler.Handle(ex);
                    ExceptionHandler.ShowExceptionWindow = true;

                    // Logs under this view model's exception id with the method name, message and
                    // stack trace.
                    LogManager.Instance.LogError(new LogData(LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_SamanehMoadianViewModel),
                        System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                    sanadTax.TaxErrorMessage = ex.Message;
                    return sanadTax;
                }
            }
        }

        /// <summary>
        /// Loads the initial list with the default filters when the screen is shown.
        /// </summary>
        public override void Loading()
        {
            ApplyFilterOnFactors();
        }

        /// <summary>
        /// Sends the ticked rows that are unsent or FAILED, after dropping any that fail local
        /// checks; those get a saved error message and are counted.
        /// </summary>
        private void SendSelectedFactorsAction()
        {
            tissToken = ConfigHelper.GetShobeh()
                ? ForooshgahContext.VahedSenfi.Where(x => x.ID == App.ShobehJari).FirstOrDefault().TaxTissToken
                : ForooshgahContext.VahedSenfi.FirstOrDefault().TaxTissToken;
            if (string.IsNullOrEmpty(tissToken))
            {
                PersianRadWindow.Error("توکن تیس در تنظیمات وارد نشده است!");
                return;
            }

            if (SelectedSanadList.Count == 0)
            {
                PersianRadWindow.Error("هیچ فاکتوری انتخاب نشده است!");
                return;
            }

            // Rows already sent and not FAILED are discarded, so re-ticking a sent row does not
            // submit it again.
            SelectedSanadList = new ObservableCollection<AsnadTax>(SelectedSanadList.Where(sanad => sanad.TaxSendStatus == false || sanad.TaxStatus == "FAILED").ToList());

            // Iterates a copy so rejected rows can be removed from SelectedSanadList inside the
            // loop.
            var selectedList = SelectedSanadList.ToList();
            if (selectedList.Count > 0)
            {
                var errorCnt = 0;
                foreach (var item in selectedList)
                {
                    // Looks up the document by the row's SanadID; Single throws if no sale
                    // document has that ID.
                    var factor = ForooshgahContext.FactorForoosh.Where(x => x.ID == item.SanadID).Single();

                    // A saved sale is rejected if any line's goods item lacks a tax identifier,
                    // since the portal needs one per line.
                    if (item.NoeSanad == NoeSanad.FactorForoosh && item.State == EntityState.Saved)
                    {
                        if (factor.Radifha.Any(x => string.IsNullOrEmpty(x.Kala.ShenasehMaliati)))
                        {
                            factor.TaxErrorMessage = "کالاها فاقد شناسه مالیاتی هستند!";
                            factor.Save();
                            errorCnt++;
                            SelectedSanadList.Remove(item);
                        }
                    }
                    else if (item.NoeSanad == NoeSanad.BargashtAzForoosh && factor.ShomarehSanadMarja > 0)
                    {
                        // A return that points to an earlier document checks that referenced
                        // document's status; it must be SUCCESS before the return can be sent.
                        var factorMarja = ForooshgahContext.BargashtAzForoosh.Where(x => x.ShomarehSanad == factor.ShomarehSanadMarja).Single();
                        if (factorMarja.TaxStatus != "SUCCESS")
                        {
                            factor.TaxErrorMessage = "فاکتور مرجع تایید نشده است!";
                            factor.Save();
                            errorCnt++;
                            SelectedSanadList.Remove(item);
                        }
                    }
                    else if ((item.NoeSanad == NoeSanad.FactorForoosh || item.NoeSanad == NoeSanad.BargashtAzForoosh) && item.State == EntityState.Canceled)
                    {
                        // A cancellation needs the document itself to be SUCCESS, because it
                        // cancels an accepted submission.
                        if (factor.TaxStatus != "SUCCESS")
                        {
                            factor.TaxErrorMessage = "فاکتور مرجع تایید نشده است!";
                            factor.Save();
                            errorCnt++;
                            SelectedSanadList.Remove(item);
                        }
                    }
                }
                if (SelectedSanadList.Count > 0)
                {
                    // Posting runs asynchronously and is not awaited, so the error count below can
                    // appear while the send loop is still running.
                    PostFactorToSamanehMovdian(SelectedSanadList.ToList());
                }
                // Rejected rows already have their reason saved, which ShowDetailsAction displays.
                if (errorCnt > 0)
                {
                    Forooshgah.Helper.PersianRadWindow.Error("تعداد " + errorCnt + " فاکتور به دلیل خطا ارسال نشدند، برای مشاهده خطا به توضیحات مراجعه کنید!");
                    return;
                }
            }
            else
            {
                PersianRadWindow.Error("امکان ارسال مجدد فاکتورها وجود ندارد!");
                SelectedSanadList.Clear();
                return;
            }
        }

        /// <summary>
        /// Same validation and posting as SendSelectedFactorsAction, but over every unsent or
        /// FAILED row in the current type and date range.
        /// </summary>
        private void SendAllFactorAction()
        {
            tissToken = ConfigHelper.GetShobeh()
                ? ForooshgahContext.VahedSenfi.Where(x => x.ID == App.ShobehJari).FirstOrDefault().TaxTissToken
                : ForooshgahContext.VahedSenfi.FirstOrDefault().TaxTissToken;

            if (string.IsNullOrEmpty(tissToken))
            {
                PersianRadWindow.Error("توکن تیس در تنظیمات وارد نشده است!");
                return;
            }

            // NotSentSanadList is filled by ApplyFilterOnFactors, so this reflects the last filter
            // run.
            if (NotSentSanadList.Count == 0)
            {
                PersianRadWindow.Message("هیچ فاکتور ارسال نشده ای وجود ندارد!");
                return;
            }

            // Same list object as NotSentSanadList, so removing rejected rows here also removes
            // them from that field.
            var factorList = NotSentSanadList;
            int errorCnt = 0;
            // A copy is iterated so factorList can be changed inside the loop.
            foreach (var item in factorList.ToList())
            {
                var factor = ForooshgahContext.FactorForoosh.Where(x => x.ID == item.SanadID).Single();

                if (item.NoeSanad == NoeSanad.FactorForoosh && item.State == EntityState.Saved)
                {
                    if (factor.Radifha.Any(x => string.IsNullOrEmpty(x.Kala.ShenasehMaliati)))
                    {
                        factor.TaxErrorMessage = "کالاها فاقد شناسه مالیاتی هستند!";
                        factor.Save();
                        errorCnt++;
                        factorList.Remove(item);
                    }
                }
                else if (item.NoeSanad == NoeSanad.BargashtAzForoosh && factor.ShomarehSanadMarja > 0)
                {
                    var factorMarja = ForooshgahContext.BargashtAzForoosh.Where(x => x.ShomarehSanad == factor.ShomarehSanadMarja).Single();
                    if (factorMarja.TaxStatus != "SUCCESS")
                    {
                        factor.TaxErrorMessage = "فاکتور مرجع تایید نشده است!";
                        factor.Save();
                        errorCnt++;
                        factorList.Remove(item);
                    }
                }
                else if ((item.NoeSanad == NoeSanad.FactorForoosh || item.NoeSanad == NoeSanad.BargashtAzForoosh) && item.State == EntityState.Canceled)
                {
                    if (factor.TaxStatus != "SUCCESS")
                    {
                        factor.TaxErrorMessage = "فاکتور مرجع تایید نشده است!";
                        factor.Save();
                        errorCnt++;
                        factorList.Remove(item);
                    }
                }
            }
            // Only rows that passed the checks are posted; rejected rows already carry a saved
            // error.
            if (factorList.Count > 0)
            {
                PostFactorToSamanehMovdian(factorList);
            }
            if (errorCnt > 0)
            {
                Forooshgah.Helper.PersianRadWindow.Error("تعداد " + errorCnt + " فاکتور به دلیل خطا ارسال نشدند، برای مشاهده خطا به توضیحات مراجعه کنید!");
            }
        }

        /// <summary>
        /// Builds the JSON invoice text for one document as string pieces: header, one body item
        /// per line, and an empty payment entry. ins selects the submission kind the caller uses: 1
        /// for a new sale, 3 for a cancellation and 4 for a return, with irTaxId naming the tax id
        /// being cancelled or returned against. Amounts are cast to int, so fractions are
        /// truncated.
        /// </summary>
        public string ProvideJsonData(IFactor Factor, int ins, string irTaxId)
        {
            // A fresh id for every request, so a resend is a new request.
            var myGuid = Guid.NewGuid();
            // JsonConvert.ToString quotes and escapes the value; a missing id is written as the
            // JSON literal null.
            string irTaxIdstring = irTaxId == null ? "null" : JsonConvert.ToString(irTaxId);
            string bodyString = "\"body\": [";
            var radifha = ((SanadKala)Factor).Radifha.ToList();
            int jamKol = 0;
            // Each line becomes one body object; the last omits the trailing comma so the array
            // stays valid JSON.
            for (int i = 0; i < radifha.Count; i++)
            {
                var t = radifha[i];
                // Running total of line totals, used as the bill total for cancellations.
                jamKol += (int)t.BahayeKolBaEzafatVaKosoor;
                // Rates are stored as fractions and sent as percentages, e.g. 0.25 becomes 25;
                // quantity, price, discount, tax and levy amounts are truncated to int.
                bodyString += "{\"sstid\":" + JsonConvert.ToString(t.Kala.ShenasehMaliati) + ",\"sstt\":" + JsonConvert.ToString(t.Kala.Onvan) + ",\"am\": " + (int)t.Meghdar + ",\"mu\":null,\"nw\": null,\"fee\":" + (int)t.BahayeVahed + ",\"cfee\": null,\"cut\": null,\"exr\": null,\"ssrv\": null,\"sscv\": null,\"prdis\": null,\"dis\": " + (int)t.Takhfif + ",\"adis\": null,\"vra\":" + (int)(t.DarsadMaliat * 100) + ",\"vam\":" + (int)t.Maliat + ",\"odt\":\"عوارض\",\"odr\": " + (int)(t.DarsadAvarez * 100) + ",\"odam\":" + (int)t.Avarez + ",\"olt\": null,\"olr\": null,\"olam\": null,\"consfee\": null,\"spro\": null,\"bros\": null,\"tcpbs\": null,\"cop\": null,\"vop\": null,\"bsrn\": null,\"tsstam\":" + (int)t.BahayeKolBaEzafatVaKosoor + ",\"pspd\": null" + (i == radifha.Count - 1 ? "}" : "},");
            }
            bodyString += "],";
            // The confirm date's slashes become dashes; a cancellation gets invoice number 100000
            // + ID (ID 42 gives 100042) so it differs from the original's number 42, and its bill
            // total is the summed line totals instead of grand total minus rounding change.
            var headerString1 = "\"header\": {\"taxid\":null,\"indatim\":\"" + ((EntityObject)Factor).ConfirmDateString.Replace("/", "-") + "\",\"indati2m\": null,\"inty\":2,\"inno\":" + (ins == 3 ? (100000 + ((SanadKala)Factor).ID) : (((SanadKala)Factor).ID)) + ",\"irtaxid\":" + irTaxIdstring + ",\"inp\": 1,\"ins\":" + ins + ",\"tins\":" + JsonConvert.ToString(ForooshgahContext.VahedSenfiJari.CodeEghtesadiJadid) + ",\"tinb\":null,\"tob\": null,\"sbc\": null,\"bid\": null,\"bpc\": null,\"bbc\": null,\"bpn\": null,\"ft\": null,\"scln\": null,\"scc\": null,\"crn\": null,\"cdcn\": null,\"cdcd\": null,\"billid\": null,\"tprdis\":null,\"tdis\":" + ((int)((SanadKala)Factor).MablaghTakhfif) + ",\"tadis\": null,\"tvam\": " + (int)Factor.JamMaliat + ",\"todam\": " + (int)Factor.JamAvarez + ",\"tbill\": " + (ins == 3 ? jamKol : (int)(Factor.SarJam - Factor.KhordehPool)) + ",\"tonw\": null,\"torv\": null,\"tocv\": null,\"setm\": null,\"cap\": null,\"insp\": null,\"tvop\": null,\"tax17\": null},";
            // A single payment entry with every field null.
            var headerString2 = "\"payments\": [{\"invoice\": null,\"iinn\": null,\"acn\": null,\"trmn\": null,\"pmt\": null,\"trn\": null,\"pcn\": null,\"pid\": null,\"pdt\": null,\"pv\": null}]";

            // Assembled as id, flags, header, body, payments; the flags ask the portal to retry,
            // autofill and encrypt.
            return "{\"id\": \"" + myGuid + "\",\"retry\": true,\"autofill\": true,\"encrypted\": true," 
                + headerString1 + bodyString + headerString2 + "}";
        }

        /// <summary>
        /// Posts each row to the portal's invoice endpoint one after another and saves the outcome
        /// on the document. Rows whose kind matches no branch, or whose prerequisite is not
        /// SUCCESS, are skipped without a progress step. A 500, 400, 401 or 403 reply, or a network
        /// failure, stops the loop; other failures are saved per row and counted.
        /// </summary>
        public async void PostFactorToSamanehMovdian(List<AsnadTax> factorList)
        {
            var codeEghtesadiFroshgah = ForooshgahContext.VahedSenfiJari.CodeEghtesadiJadid;
            // An empty or "0" economic code cannot be sent as X-OrgId, so nothing is posted.
            if (string.IsNullOrEmpty(codeEghtesadiFroshgah) || codeEghtesadiFroshgah == "0")
            {
                PersianRadWindow.Error("لطفا کد اقتصادی فروشگاه را در تنظیمات وارد کنید.");
                return;
            }
            // Progress starts at 1 and is advanced only at the end of a fully handled row;
            // continue skips the step.
            ProgressMaxValue = factorList.Count;
            ProgressValue = 1;
            int errorCnt = 0;
            string apiUrl = $"https://portal.tisstsp.ir/api/invoices/sync";
            // One client for the whole batch, with the auth headers set once.
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tissToken);
                client.DefaultRequestHeaders.Add("X-OrgId", codeEghtesadiFroshgah);
                // Declared outside the loop, so it keeps the previously loaded document between
                // iterations.
                IFactor Factor = null;
                foreach (var item in factorList)
                {
                    int ins = 0;
                    ProgressText = "در حال ارسال اطلاعات ...";
                    // Converts the row's type value to the enum through its string form.
                    Enum.TryParse(item.NoeSanad.ToString(), out NoeSanad noeSanad);
                    var body = "";
                    // ins 1: a saved sale is submitted as a new invoice with no referenced tax id.
                    if (noeSanad == NoeSanad.FactorForoosh && item.State == EntityState.Saved)
                    {
                        ins = 1;
                        Factor = ForooshgahContext.FactorForoosh.Where(x => x.ID == item.SanadID).Single();
                        body = ProvideJsonData(Factor, 1, null);
                    }
                    else if ((noeSanad == NoeSanad.FactorForoosh || noeSanad == NoeSanad.BargashtAzForoosh) && item.State == EntityState.Canceled)
                    {
                        // ins 3: a canceled sale or return is submitted only if its original was
                        // accepted, citing the original's tax id.
                        ins = 3;
                        Factor = ForooshgahContext.FactorForoosh.Where(x => x.ID == item.SanadID).Single();
                        if (Factor.TaxStatus != "SUCCESS")
                        {
                            continue;
                        }
                        body = ProvideJsonData(Factor, 3, Factor.TaxId);
                    }
                    else if (noeSanad == NoeSanad.BargashtAzForoosh && Factor.ShomarehSanadMarja > 0)
                    {
                        // ins 4: a return is submitted against the sale whose document number it
                        // references, and only after that sale reached SUCCESS.
                        ins = 4;
                        Factor = ForooshgahContext.BargashtAzForoosh.Where(x => x.ID == item.ID).Single();
                        var factorForoosh = ForooshgahContext.FactorForoosh.Where(x => x.ShomarehSanad == Factor.ShomarehSanadMarja).Single();
                        if (factorForoosh.TaxStatus != "SUCCESS")
                        {
                            continue;
                        }
                        body = ProvideJsonData(Factor, 4, factorForoosh.TaxId);
                    }
                    // Rechecked here because this method can receive rows that were not checked;
                    // the failure goes into the cancel fields for ins 3 and the main fields
                    // otherwise.
                    if (Factor.Radifha.Any(x => string.IsNullOrEmpty(x.Kala.ShenasehMaliati)))
                    {
                        if (ins == 3)
                        {
                            Factor.TaxCancelSendStatus = false;
                            Factor.TaxCancelStatus = "NOT SENT";
                            Factor.TaxCancelErrorMessage = "برخی کالاها فاقد شناسه مالیاتی هستند!";
                        }
                        else
                        {
                            Factor.TaxSendStatus = false;
                            Factor.TaxStatus = "NOT SENT";
                            Factor.TaxErrorMessage = "برخی کالاها فاقد شناسه مالیاتی هستند!";
                        }
                        Factor.Save();
                        errorCnt++;
                        continue;
                    }
                    // Body is UTF-8 JSON; the portal's field names are those written by
                    // ProvideJsonData.
                    var content = new StringContent(body, Encoding.UTF8, "application/json");
                    try
                    {
                        var response = await client.PostAsync(apiUrl, content);
                        var responseContent = await response.Content.ReadAsStringAsync();

                        if (response.IsSuccessStatusCode)
                        {
                            // A successful cancellation fills the cancel fields, leaving the
                            // original submission's tax id and reference intact.
                            if (ins == 3)
                            {
                                // Sanad has been Ebtal form (cancled) updated
                                Factor.TaxCancelErrorMessage = null;
                                Factor.TaxCancelSendStatus = true;
                                Factor.TaxCancelStatus = "SENT";
                                // If the reply lacks taxId or referenceNumber, the field name
                                // itself is stored as a placeholder value.
                                Factor.TaxCancelId = responseContent.Contains("taxId") ? JObject.Parse(responseContent)["taxId"].ToString() : "taxId";
                                Factor.TaxCancelReferenceNumber = responseContent.Contains("referenceNumber") ? JObject.Parse(responseContent)["referenceNumber"].ToString() : "referenceNumber";
                            }
                            else
                            {
                                Factor.TaxErrorMessage = null;
                                Factor.TaxSendStatus = true;
                                Factor.TaxStatus = "SENT";
                                Factor.TaxId = responseContent.Contains("taxId") ? JObject.Parse(responseContent)["taxId"].ToString() : "taxId";
                                Factor.TaxReferenceNumber = responseContent.Contains("referenceNumber") ? JObject.Parse(responseContent)["referenceNumber"].ToString() : "referenceNumber";
                            }
                            Factor.Save();
                        }
                        else
                        {
                            // These codes are treated as affecting the whole batch, so the code is
                            // shown once and no further rows are sent.
                            if (response.StatusCode == HttpStatusCode.InternalServerError || response.StatusCode == HttpStatusCode.BadRequest ||
                            response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
                            {
                                PersianRadWindow.Error(((int)response.StatusCode).ToString() + " , " + response.StatusCode.ToString());
                                break;
                            }
                            errorCnt++;
                            // The details part of the error reply is unwrapped from its
                            // surrounding brackets and its message is saved as the row's error.
                            var rizErrors = responseContent.Contains("details") ? JObject.Parse(responseContent)["details"].ToString() : "";

                            var length = rizErrors.Length;
                            string errors = rizErrors.Substring(1, length - 2);
                            var errorContent = errors.Contains("message") ? JObject.Parse(errors)["message"].ToString() : "";

                            if (ins == 3)
                            {
                                Factor.TaxCancelErrorMessage = errorContent;
                                Factor.TaxCancelStatus = "NOT SENT";
                            }
                            else
                            {
                                Factor.TaxErrorMessage = errorContent;
                                Factor.TaxStatus = "NOT SENT";
                            }
                            Factor.Save();
                        }
                        // Refreshes the grid after every row so status changes show while the
                        // batch runs.
                        ApplyFilterOnFactors();
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.ShowExceptionWindow = false;
                        ExceptionHandler.Handle(ex);
                        ExceptionHandler.ShowExceptionWindow = true;

                        LogManager.Instance.LogError(new LogData(LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_SamanehMoadianViewModel),
                            System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));

                        // A connection failure would repeat for every row, so the loop stops with
                        // a network message instead of marking each row.
                        if (ex.Message == "An error occurred while sending the request.")
                        {
                            PersianRadWindow.Error("ارسال با مشکل مواجه شد، لطفا از برقراری ارتباط اینترنت خود اطمینان حاصل کنید.");
                            break;
                        }
                        if (ins == 3)
                        {
                            Factor.TaxCancelSendStatus = false;
                            Factor.TaxCancelStatus = "NOT SENT";
                            Factor.TaxCancelErrorMessage = ex.Message;
                        }
                        else
                        {
                            Factor.TaxSendStatus = false;
                            Factor.TaxStatus = "NOT SENT";
                            Factor.TaxErrorMessage = ex.Message;
                        }
                        Factor.Save();
                        errorCnt++;
                    }

                    // Reached only when the row was handled without continue or break.
                    ProgressValue++;

                }
                // Equal only when every row reached the progress step; skipped rows or a break
                // leave it short, and then no summary is shown.
                if (ProgressValue - 1 == factorList.Count)
                {
                    if (errorCnt > 0)
                    {
                        PersianRadWindow.Error("ارسال اطلاعات با " + errorCnt + " خطای ارسال به پایان رسید!");
                    }
                    else
                    {
                        PersianRadWindow.Message("ارسال اطلاعات انجام شد.");
                    }
                }

                // Progress is reset in all cases; the bar visibility is left as it was.
                ProgressValue = 0;
                ProgressText = "";
            }
        }

        /// <summary>
        /// The search command re-runs the full filter, picking up the current dates and number
        /// text.
        /// </summary>
        private void Search()
        {
            ApplyFilterOnFactors();
        }

        private void Search(string text)
        {
            ApplyFilterOnFactors(text);
        }

        /// <summary>
        /// Rebuilds every list from the database using the current checkboxes, dates and search
        /// text. Type filtering keeps a row if any ticked type matches, and the date range is
        /// compared by date only, inclusive at both ends. The searchText argument is not used by
        /// the filtering below.
        /// </summary>
        private void ApplyFilterOnFactors(string searchText = "")
        {

                // Canceled rows appear only with the EbtalShodeh box ticked and only when their
                // type title contains a fixed label text.
                var temp = ForooshgahContext.DisposableAsnadTax.Where(sanad =>
                   ((this.FactorForoosh && ((NoeSanad)sanad.NoeSanad == NoeSanad.FactorForoosh))
                  || (this.BargashtAzForoosh && ((NoeSanad)sanad.NoeSanad == NoeSanad.BargashtAzForoosh))
                 || (this.EbtalShodeh && ((EntityState)sanad.State == EntityState.Canceled) && sanad.OnvanNoeSanad.Contains("ابطال")))

                && sanad.Tarikh.Value.Date >= _fromDate.Date
                && sanad.Tarikh.Value.Date <= _toDate.Date).ToList();

                // Taken before the sent/not-sent and number filters, so send-all works on the
                // whole type and date range.
                NotSentSanadList = temp.Where(sanad => sanad.TaxStatus == "FAILED" || sanad.TaxSendStatus == false).ToList();

                // When both or neither of the sent/not-sent boxes are ticked, no status filter is
                // applied.
                if (SentFactors && !NotSentFactors)
                {
                    temp = temp.Where(sanad => sanad.TaxId != null && sanad.TaxId != "" && sanad.TaxSendStatus == true).ToList();
                }
                else if (!SentFactors && NotSentFactors)
                {
                    // The unsent filter matches rows with no tax id, or an empty tax id with a
                    // false send flag.
                    temp = temp.Where(sanad => sanad.TaxId is null || (sanad.TaxId == "" && sanad.TaxSendStatus == false)).ToList();
                }

                // Number filters are substring matches and apply only when text is entered.
                if (!string.IsNullOrEmpty(ShomarehSanad))
                {
                    temp = temp.Where(MatchesShomarehSanad).ToList();
                }

                if (!string.IsNullOrEmpty(ShomarehMaliati))
                {
                    temp = temp.Where(MatchesShomarehMaliati).ToList();
                }

                // AllSanadList takes the final filtered list, so UpdateStatusAction works on
                // exactly what the grid shows.
                AllSanadList = new List<AsnadTax>();
                AllSanadList = temp;
                // Newest first, paged in loads of 20 rows.
                SanadList = new VirtualQueryableCollectionView(temp.OrderByDescending(x => x.Tarikh)) { LoadSize = 20 };

        }

        /// <summary>
        /// Substring match on the document number text, e.g. "12" matches 12, 112 and 120.
        /// </summary>
        private bool MatchesShomarehSanad(AsnadTax sanad) =>
            sanad.ShomarehSanad.ToString().Contains(ShomarehSanad);

        /// <summary>
        /// Substring match on the stored tax id.
        /// </summary>
        private bool MatchesShomarehMaliati(AsnadTax sanad) => sanad.TaxId.Contains(ShomarehMaliati);

        #endregion

    }
}
