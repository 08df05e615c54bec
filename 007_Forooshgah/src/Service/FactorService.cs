/*
 * FactorService loads, or builds, one trade document and exposes it through Factor: a sale,
 * purchase, sale return, purchase return or order. The constructors store an id, a type, a
 * reference id and flags, then call PrepareFactor. PrepareFactor either loads the stored row or
 * creates a fresh document, possibly converted from the referenced one. The IFactor constructor
 * records only the id and type and leaves Factor null. Printing runs from PrintFactor through
 * SetPrintParameters, which fills the private report properties from the user's PrintSettings, and
 * then builds two reports that are previewed or sent to a print dialog.
 */
using System;
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Commons.Foundation;
using Forooshgah.Common;
using Forooshgah.Helper;
using Mercury.Framework;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Dialog;
using Forooshgah.ViewModel.KharidForoosh;
using Stimulsoft.Report;
using Forooshgah.Converter;
using Forooshgah.Log.Logger;

namespace Forooshgah.Service
{
    public partial class FactorService
    {
        /// <summary>
        /// Zero means PrepareFactor creates a new document; any other value is the ID that is
        /// looked up. It is set only in constructors.
        /// </summary>
        private readonly int _factorId;
        /// <summary>
        /// Source document for conversions: an order becomes a sale, a sale becomes a sale return,
        /// a purchase becomes a purchase return. When an existing sale or return is loaded with no
        /// reference given, PrepareFactor fills it from the loaded document.
        /// </summary>
        private int _referenceId;
        /// <summary>
        /// When true, PrepareFactor reads from the ...ForList query sets instead of the full ones.
        /// </summary>
        private bool _forList;
        /// <summary>
        /// Consulted only when loading an existing order. The first constructor never sets it, so
        /// it stays false there and such orders come from SefareshWithoutTakhfifha.
        /// </summary>
        private bool _editable;
        private decimal _mandeEtebar;
        /// <summary>
        /// Cache behind RefernecedFactor.
        /// </summary>
        private Sanad referencedFactor;
        /// <summary>
        /// Null means not loaded yet; the getter fills it once per instance.
        /// </summary>
        private List<SanadDaryaftPardakht> _sanadDaryaftPardakhtList;
        /// <summary>
        /// Null means not built yet; the getter fills it once per instance.
        /// </summary>
        private List<SanadTasvieh> _sanadTasviehList;
        /// <summary>
        /// Overwritten on every SetPrintParameters call.
        /// </summary>
        private PrintSettings printSettings;
        /// <summary>
        /// Starts as Foroosh. The first constructor replaces it with the stored NoeSanad when there
        /// is one; the other constructors set it directly.
        /// </summary>
        readonly NoeSanad _factorType = NoeSanad.Foroosh;
        public string tissToken;
        /// <summary>
        /// Stays null after the IFactor or parameterless constructor, or when a lookup or
        /// conversion finds no row.
        /// </summary>
        public IFactor Factor { get; set; }
        /// <summary>
        /// Calls ConfigHelper.GetDarayi on every access; nothing is cached.
        /// </summary>
        bool SamanehMoadianIsActive => ConfigHelper.GetDarayi();

        public decimal MandeEtebar
        {
            get
            {
                if (Factor.TarafMoghabel != null)
                {
                    var moshtarian = ForooshgahContext.MoshtarianEtebari(DateTime.Now, DateTime.Now, Factor.TarafMoghabel.ID, -1).ToList();
                }

                // Returns the counterparty's BedehiEtebari, or 0 when the document has no
                // TarafMoghabel.
                return Factor.TarafMoghabel?.BedehiEtebari ?? 0;
            }
            // Requires both Factor and TarafMoghabel to be non-null. It stores the counterparty's
            // Mandeh in _mandeEtebar.
            set { _mandeEtebar = Factor.TarafMoghabel.Mandeh; }
        }


        /// <summary>
        /// Reads the stored Sanad row only to learn its type. If the row is missing or its NoeSanad
        /// is null, the Foroosh default stands. _referenceId stays 0 and _editable stays false.
        /// </summary>
        public FactorService(int factorId, bool forList = false)
        {
            this._forList = forList;
            _factorId = factorId;
            // SingleOrDefault returns null when no row matches and throws when more than one does.
            var entity = ForooshgahContext.Sanad.SingleOrDefault(f => f.ID == _factorId);
            if (entity != null)
            {
                if (entity.NoeSanad != null)
                {
                    _factorType = entity.NoeSanad.Value;
                }
            }
            // Must come last, because PrepareFactor reads every field set above.
            PrepareFactor();
        }

        /// <summary>
        /// The caller states the type outright. Use it with factorId 0 and a referenceId to convert
        /// a source document, or with _editable false to load an order without its Takhfifha.
        /// </summary>
        public FactorService(int factorId, NoeSanad factorType, int referenceId, bool forList = false, bool editable = true)
        {
            this._forList = forList;
            _factorId = factorId;
            _factorType = factorType;
            _referenceId = referenceId;
            _editable = editable;
            PrepareFactor();
        }
        /// <summary>
        /// Leaves Factor null and the type Foroosh, so a caller must assign Factor before using
        /// payments, settlements or printing.
        /// </summary>
        public FactorService() { }

        public Sanad RefernecedFactor
        {
            get
            {
                // If no row matches, or _referenceId is 0, the cache stays null and every access
                // queries the context again.
                return referencedFactor ??
                       (referencedFactor = ForooshgahContext.Sanad.SingleOrDefault(factor => factor.ID == _referenceId));
            }
        }

        /// <summary>
        /// Records the ID and type of a FactorForoosh, FactorKharid or Sefaresh. It does not call
        /// PrepareFactor or assign Factor. Any other IFactor leaves the ID at 0 and the type at
        /// Foroosh.
        /// </summary>
        public FactorService(IFactor factor)
        {
            if (factor is FactorForoosh)
            {
                _factorId = ((FactorForoosh)factor).ID;
                _factorType = NoeSanad.Foroosh;
            }
            else if (factor is FactorKharid)
            {
                _factorId = ((FactorKharid)factor).ID;
                _factorType = NoeSanad.Kharid;
            }
            else if (factor is Sefaresh)
            {
                _factorId = ((Sefaresh)factor).ID;
                _factorType = NoeSanad.Sefaresh;
            }
        }


        public bool IsPaymentEnabled
        {
            // Casts Factor to SanadKala. The cast throws InvalidCastException for other types, and
            // member access fails when Factor is null.
            get { return ((SanadKala)Factor).DaryaftPardakhtGhabelVirayesh; }
        }

        public bool IsPaymentDisabled
        {
            get { return !IsPaymentEnabled; }
        }

        /// <summary>
        /// The outer branch splits on _factorId: 0 means create or convert, anything else means
        /// load. The inner switch picks the entity set for _factorType. For example, id 0 with type
        /// BargashtAzForoosh and reference 40 loads sale 40 and turns it into a return with
        /// BargashtAzForoosh().
        /// </summary>
        private void PrepareFactor()
        {
            if (_factorId == 0)
            {
                switch (_factorType)
                {
                    case NoeSanad.Foroosh:
                        // With no reference, a blank sale is created and initialised with
                        // AfterCreation. With a reference, the order is converted with Factor().
                        // If the order is not found, Factor stays null.
                        if (_referenceId == 0)
                        {
                            Factor = new FactorForoosh();
                            Factor.AfterCreation();
                        }
                        else
                        {
                            var sefaresh =
                                _forList
                                    ? ForooshgahContext.SefareshForList.SingleOrDefault(
                                        factor => factor.ID == _referenceId)
                                    : ForooshgahContext.Sefaresh.SingleOrDefault(
                                        factor => factor.ID == _referenceId);
                            if (sefaresh != null)
                            {
                                Factor = sefaresh.Factor();
                            }

                        }
                        break;
                    case NoeSanad.Kharid:
                        // Purchases and orders are always created blank; _referenceId is ignored
                        // for them.
                        Factor = new FactorKharid();
                        Factor.AfterCreation();
                        break;
                    case NoeSanad.BargashtAzForoosh:
                        // Same pattern as sales: a blank return, or a return built from the
                        // referenced sale invoice.
                        if (_referenceId == 0)
                        {
                            Factor = new BargashtAzForoosh();
                            Factor.AfterCreation();
                        }
                        else
                        {
                            var invoice =
                                _forList
                                    ? ForooshgahContext.FactorForooshForList.SingleOrDefault(
                                        factor => factor.ID == _referenceId)
                                    : ForooshgahContext.FactorForoosh.SingleOrDefault(
                                        factor => factor.ID == _referenceId);
                            if (invoice != null)
                            {
                                Factor = invoice.BargashtAzForoosh();
                            }
                        }
                        break;
                    case NoeSanad.OdatKharid:
                        // Same pattern: a blank purchase return, or one built with Odat() from the
                        // referenced purchase invoice.
                        if (_referenceId == 0)
                        {
                            Factor = new OdatKharid();
                            Factor.AfterCreation();
                        }
                        else
                        {
                            var invoice =
                                _forList
                                    ? ForooshgahContext.FactorKharidForList.SingleOrDefault(
                                        factor => factor.ID == _referenceId)
                                    : ForooshgahContext.FactorKharid.SingleOrDefault(
                                        factor => factor.ID == _referenceId);
                            if (invoice != null)
                            {
                                Factor = invoice.Odat();
                            }
                        }
                        break;
                    case NoeSanad.Sefaresh:
                        Factor = new Sefaresh();
                        Factor.AfterCreation();
                        break;
                    default:
                        // Types outside these five cannot be created.
                        throw ExceptionHelper.UnexpectedValue(_factorType);
                }
            }
            else
            {
                switch (_factorType)
                {
                    case NoeSanad.Foroosh:
                        Factor = _forList
                                     ? ForooshgahContext.FactorForooshForList.SingleOrDefault(
                                         factor => factor.ID == _factorId)
                                     : ForooshgahContext.FactorForoosh.SingleOrDefault(
                                         factor => factor.ID == _factorId);

                        ForooshgahContext.EvictEntity(Factor);

                        // The reference is derived only when the caller gave none. Both checks can
                        // succeed, and then the order reference wins because it is assigned
                        // second: ShomarehSanadMarja 12 and ShomarehSefareshMarja 30 leave
                        // _referenceId at 30.
                        if (Factor != null && _referenceId == 0)
                        {
                            if (Factor.ShomarehSanadMarja > 0)
                            {
                                _referenceId = Factor.ShomarehSanadMarja;
                            }
                            if (Factor.ShomarehSefareshMarja > 0)
                            {
                                _referenceId = Factor.ShomarehSefareshMarja;
                            }
                        }
                        break;
                    case NoeSanad.Kharid:
                        Factor = _forList
                                     ? ForooshgahContext.FactorKharidForList.SingleOrDefault(
                                         factor => factor.ID == _factorId)
                                     : ForooshgahContext.FactorKharid.SingleOrDefault(
                                         factor => factor.ID == _factorId);
                        break;
                    case NoeSanad.BargashtAzForoosh:
                        Factor = _forList
                                     ? ForooshgahContext.BargashtAzForoosh.SingleOrDefault(
                                         factor => factor.ID == _factorId)
                                     : ForooshgahContext.BargashtAzForoosh.SingleOrDefault(
                                         factor => factor.ID == _factorId);

                        // Sale returns take their reference only from ShomarehSanadMarja, and only
                        // when the caller passed none.
                        if (Factor != null && _referenceId == 0 && Factor.ShomarehSanadMarja > 0)
                        {
                            _referenceId = Factor.ShomarehSanadMarja;
                        }
                        break;
                    case NoeSanad.OdatKharid:
                        Factor = _forList
                                     ? ForooshgahContext.OdatKharidForList.SingleOrDefault(
                                         factor => factor.ID == _factorId)
                                     : ForooshgahContext.OdatKharid.SingleOrDefault(factor => factor.ID == _factorId);

                        // Purchase returns follow the same rule as sale returns.
                        if (Factor != null && _referenceId == 0 && Factor.ShomarehSanadMarja > 0)
                        {
                            _referenceId = Factor.ShomarehSanadMarja;
                        }
                        break;
                    case NoeSanad.Sefaresh:
                        // Order loads choose from three sets: the list set first, then the full
                        // set when editable, else the set without Takhfifha.
                        Factor = _forList
                                     ? ForooshgahContext.SefareshForList.SingleOrDefault(
                                         factor => factor.ID == _factorId)
                                     : _editable
                                           ? ForooshgahContext.Sefaresh.SingleOrDefault(
                                               factor => factor.ID == _factorId)
                                           : ForooshgahContext.SefareshWithoutTakhfifha.SingleOrDefault(
                                               factor => factor.ID == _factorId);
                        break;
                    default:
                        // The unexpected type is logged before the exception leaves the
                        // constructor.
                        LogManager.Instance.LogError(new LogData(
                            LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_FactorService),
                            MethodBase.GetCurrentMethod().Name,
                            "Go To Swich in Default Case",
                            null));
                        throw ExceptionHelper.UnexpectedValue(_factorType);
                }
            }

            // New and converted documents get the default Anbar; loaded ones keep their stored
            // Anbar. When a conversion found nothing, Factor is null and this step is skipped.
            if (_factorId == 0 && Factor != null)
            {
                Factor.Anbar = PublicFunctions.GetDefaultAnbar();
            }
        }

        /// <summary>
        /// First collects the IDs of payment documents linked to _factorId whose NoeSanad is
        /// DaryaftAtSanadForosh or PardakhtAtSanadKharid. It then loads those documents in full,
        /// ordered by Tarikh. Payments added later are not seen by this instance because the list
        /// is cached.
        /// </summary>
        public List<SanadDaryaftPardakht> SanadDaryaftPardakhtList
        {
            get
            {
                if (_sanadDaryaftPardakhtList == null)
                {
                    var asnadIds = ForooshgahContext.AsnadDaryaftPardakhtForFactor.Where(asnad => asnad.FactorID == _factorId)
                                                     .Where(asnad => asnad.NoeSanad == (int)NoeSanad.DaryaftAtSanadForosh || asnad.NoeSanad == (int)NoeSanad.PardakhtAtSanadKharid)
                                                     .Select(asnad => asnad.ID).ToList();
                    // With no matching IDs, an empty list is cached and the
                    // SanadDaryaftPardakhtBase call is skipped.
                    if (asnadIds.Count > 0)
                    {
                        _sanadDaryaftPardakhtList = ForooshgahContext.SanadDaryaftPardakhtBase(asnadIds).OrderBy(daryaft => daryaft.Tarikh).ToList();
                    }
                    else
                    {
                        _sanadDaryaftPardakhtList = new List<SanadDaryaftPardakht>();
                    }
                }
                return _sanadDaryaftPardakhtList;
            }


        }

        public List<SanadTasvieh> SanadTasviehList
        {
            get
            {
                // Requires Factor. The document's own settlements come first, then those of its
                // reference document. A null collection contributes nothing.
                if (_sanadTasviehList == null)
                {
                    _sanadTasviehList = new List<SanadTasvieh>();

                    if (Factor.AsnadTasviehSanad != null)
                    {
                        _sanadTasviehList.AddRange(Factor.AsnadTasviehSanad);
                    }

                    if (Factor.AsnadTasviehSanadMarja != null)
                    {
                        _sanadTasviehList.AddRange(Factor.AsnadTasviehSanadMarja);
                    }
                }

                return _sanadTasviehList;
            }
        }

        /// <summary>
        /// These report properties are filled by SetPrintParameters and read by PrintFactor.
        /// </summary>
        private string ReportTypeCaption { get; set; }

        private string ReportName { get; set; }

        private short ReportCount { get; set; }

        private string ReportPrinter { get; set; }

        /// <summary>
        /// Set only in the sale branch of SetPrintParameters; other document types leave whatever
        /// value was already there.
        /// </summary>
        private string SecondPrinter { get; set; }

        private string ThirdPrinter { get; set; }

        private bool ReportRreview { get; set; }

        /// <summary>
        /// Works in four stages: decide whether the document is credit, load the print settings,
        /// choose the .mrt template, then set count, printer, caption and preview for the type. A
        /// positive printSpecFactor takes the credit flag from the Asnad row with that SanadID
        /// instead of from Factor. second selects the second-printer 7 cm layout.
        /// </summary>
        private void SetPrintParameters(bool designFactorMode = false, int printSpecFactor = 0, bool second = false)
        {
            bool isEtebari = false;

            if (printSpecFactor > 0)
            {
                var asnad = ForooshgahContext.Asnad.SingleOrDefault(x => x.SanadID == printSpecFactor);
                var moghabelHesab = ForooshgahContext.TarafHesabBirooni.SingleOrDefault(x => x.ID == asnad.TarafMoghabelID);

                // A null IsEtebari counts as false.
                if (asnad.IsEtebari.GetValueOrDefault())
                    isEtebari = true;
            }
            else
            {
                var moghabelHesab = ForooshgahContext.TarafHesabBirooni.SingleOrDefault(x => x.ID == Factor.TarafMoghabel.ID);

                isEtebari = Factor.IsEtebari ? Factor.IsEtebari : isEtebari;
            }

            // Credit layouts are used only when the document is credit and
            // CurrentLockVisibility("2|3") returns true.
            isEtebari = isEtebari && (bool) LockVisibleConverter.CurrentLockVisibility("2|3");

            // Settings are read fresh for each call through a session that is disposed straight
            // after.
            using (var session = new SessionHandler())
                printSettings = session.Session.GetUserSettings<PrintSettings>();

            // When Factor or the settings are null, nothing below runs and the report properties
            // keep their earlier values.
            if (Factor != null && printSettings != null)
            {
                ReportTypeCaption = string.Empty;
                // Baseline for every type: the A4 layout, with A4A when GetQuabeLio is on.
                // Purchase and return types switch only to A5; any other page type keeps this.
                ReportName = ConfigHelper.GetQuabeLio() ? "Forooshgah.Reports.FactorA4A.mrt" : "Forooshgah.Reports.FactorA4.mrt";
                // Count, printer and preview are reset before the per-type branches set them
                // again.
                ReportCount = 0;
                ReportPrinter = null;
                ReportRreview = false;

                if (Factor is FactorKharid)
                {
                    if (printSettings.FactorKharidPageType == "A5")
                        ReportName = "Forooshgah.Reports.FactorA5.mrt";
                }

                if (Factor is BargashtAzForoosh)
                {
                    if (printSettings.BargashtAzForooshPageType == "A5")
                        ReportName = "Forooshgah.Reports.FactorA5.mrt";
                }

                if (Factor is OdatKharid)
                {
                    if (printSettings.OdatKharidPageType == "A5")
                        ReportName = "Forooshgah.Reports.FactorA5.mrt";
                }

                // Only the three receipt page types change the order template, to the sale receipt
                // layout chosen by GetVelraBex. Any other order page type keeps the baseline.
                if (Factor is Sefaresh)
                {
                    if (printSettings.SefareshPageType == "Receipt" ||
                        printSettings.SefareshPageType == "Receipt 2"||
                        printSettings.SefareshPageType == "Receipt 3")
                    {
                        ReportName = ConfigHelper.GetVelraBex() ? "Forooshgah.Reports.FactorForooshVelraBex.mrt" : "Forooshgah.Reports.FactorForoosh.mrt";
                    }
                }

                if (Factor is FactorForoosh)
                {
                    // Design mode ignores FactorForooshPageType and always uses the default sale
                    // layout.
                    if (designFactorMode)
                    {
                        ReportName = ConfigHelper.GetVelraBex() ? "Forooshgah.Reports.FactorForooshVelraBex.mrt" : "Forooshgah.Reports.FactorForoosh.mrt";
                    }
                    else
                    {
                        switch (printSettings.FactorForooshPageType)
                        {
                            case "Receipt 5cm":
                                ReportName = "Forooshgah.Reports.Factor5c.mrt";
                                break;
                            case "Receipt 7cm":
                                // The credit template takes priority. Otherwise the second-printer
                                // layout needs all three: SecondPrinterEnabled, App.AppType equal
                                // to "5", and second. Credit with second true still gives
                                // FactorForoosh7cEtebari.
                                ReportName = (isEtebari
                                                  ? "Forooshgah.Reports.FactorForoosh7cEtebari.mrt"
                                                  : ((printSettings.SecondPrinterEnabled && App.AppType == "5") && second)? "Forooshgah.Reports.FactorForoosh7cSecondPrinter.mrt" : "Forooshgah.Reports.FactorForoosh7c.mrt");
                                break;
                            case "Old Receipt":
                                ReportName = "Forooshgah.Reports.FactorForoosh7cOld.mrt";
                                break;
                            case "A5":
                                ReportName = "Forooshgah.Reports.FactorA5.mrt";
                                break;
                            case "A4":
                                ReportName = ConfigHelper.GetQuabeLio() ? "Forooshgah.Reports.FactorA4A.mrt" : "Forooshgah.Reports.FactorA4.mrt";
                                break;

                            // These cases compare the page-type text stored in print settings
                            // exactly, so the labels must stay character-for-character identical
                            // to the stored values.
                            case "فاکتور رسمی":
                                ReportName = "Forooshgah.Reports.FactorRasmi.mrt";
                                break;
                            case "فاکتور فروش (بهای واحد بعد از تخفیف)":
                                ReportName = "Forooshgah.Reports.FactorPardis.mrt";
                                break;
                            case "فاکتور مورد تایید دارایی":
                                ReportName = "Forooshgah.Reports.FactorDarayiA4.mrt";
                                break;
                            case "فاکتور عمده فروشی":
                                ReportName = "Forooshgah.Reports.FactorForooshOmde.mrt";
                                break;
                            default:
                                // GetVelraBex wins over the credit layout.
                                ReportName = ConfigHelper.GetVelraBex() ? "Forooshgah.Reports.FactorForooshVelraBex.mrt" : (isEtebari ? "Forooshgah.Reports.FactorForooshEtebari.mrt" : "Forooshgah.Reports.FactorForoosh.mrt");
                                break;
                        }
                    }
                    // The copy count is narrowed to short. Only sales also take the second and
                    // third printers.
                    ReportCount = (short)printSettings.TedadPrintFactorForoosh;
                    ReportPrinter = printSettings.FactorForooshPrinter;
                    SecondPrinter = printSettings.SecondFactorForooshPrinter;
                    ThirdPrinter = printSettings.ThirdFactorForooshPrinter;
                    ReportTypeCaption = "فاکتور فروش";
                    ReportRreview = printSettings.FactorForooshPreview;
                }
                else if (Factor is FactorKharid)
                {
                    // Purchases take the count, printer, caption and preview from their own
                    // FactorKharid settings.
                    ReportCount = (short)printSettings.TedadPrintFactorKharid;
                    ReportPrinter = printSettings.FactorKharidPrinter;
                    ReportTypeCaption = "فاکتور خرید";
                    ReportRreview = printSettings.FactorKharidPreview;

                }
                else if (Factor is BargashtAzForoosh)
                {
                    ReportCount = (short)printSettings.TedadPrintBargashtAzForoosh;
                    ReportPrinter = printSettings.BargashtAzForooshPrinter;
                    ReportTypeCaption = "برگشت از فروش";
                    ReportRreview = printSettings.BargashtAzForooshPreview;

                }
                else if (Factor is OdatKharid)
                {
                    ReportCount = (short)printSettings.TedadPrintOdatKhrid;
                    ReportPrinter = printSettings.OdatKharidPrinter;
                    ReportTypeCaption = "مرجوعی خرید";
                    ReportRreview = printSettings.OdatKharidPreview;
                }
                else if (Factor is Sefaresh)
                {
                    ReportCount = (short)printSettings.TedadPrintSefaresh;
                    ReportPrinter = printSettings.SefareshPrinter;
                    ReportTypeCaption = "سفارش";
                    ReportRreview = printSettings.SefareshPreview;
                }
                else
                {
                    LogManager.Instance.LogError(new LogData(
                        LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_FactorService),
                        MethodBase.GetCurrentMethod().Name,
                        "Go To else That throw Exception",
                        null));
                    throw ExceptionHelper.UnexpectedValue(Factor.NoeSanad);
                }
            }
        }
        /// <summary>
        /// Builds one column for each public instance property of the first item's runtime type,
        /// then one row per item by reading those properties in the same order. Every item must
        /// expose the first item's properties.
        /// </summary>
        public static DataTable ToDataTable(string tableName, IList items)
        {
            var tb = new DataTable(tableName);
            // An empty list returns a table with no columns, because there is no item to inspect.
            if (items.Count == 0)
            {
                return tb;
            }

            var pi = items[0].GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            int count;
            foreach (var prop in pi)
            {
                // Nullable types are unwrapped because DataTable columns cannot be Nullable<T>: an
                // int? property becomes an int column.
                var propType = prop.PropertyType.IsGenericType && prop.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>) ? System.Nullable.GetUnderlyingType(prop.PropertyType) : prop.PropertyType;
                tb.Columns.Add(prop.Name, propType);
            }
            count = pi.Length;
            foreach (var item in items)
            {
                var values = new object[count];
                for (int i = 0; i < count; i++)
                {
                    values[i] = pi[i].GetValue(item, null);
                }
                tb.Rows.Add(values);
            }
            return tb;
        }

        public void PrintFactor(bool reportNoPrinter = false, int printSpecFactor = 0)
        {
            try
            {
                // The print parameters are refreshed on every call; design mode and second are
                // always false here.
                SetPrintParameters(false, printSpecFactor);

                if (Factor != null)
                {
                    // Printing goes ahead for an explicitly requested sanad, or when at least one
                    // copy and a printer are configured. Otherwise only reportNoPrinter triggers
                    // the message.
                    if ((printSpecFactor > 0) || (ReportCount > 0 && string.IsNullOrEmpty(ReportPrinter) == false))
                    {
                        // Both reports are always built, the second with second set to true, even
                        // when the second printer is off.
                        var report = CreateFactorReport(printSpecFactor);
                        var report2 = CreateFactorReport(printSpecFactor, true);

                        // This local shadows the printSettings field and reloads the settings.
                        PrintSettings printSettings;

                        using (var session = new SessionHandler())
                            printSettings = session.Session.GetUserSettings<PrintSettings>();

                        // In preview mode the reports are only shown in WPF viewers, the second
                        // only when SecondPrinterEnabled, and the method returns without opening
                        // the print dialog.
                        if (printSettings.PrintPriviewFactorActive)
                        {
                            report.ShowWithWpf(App.Current.MainWindow);
                            if (printSettings.SecondPrinterEnabled)
                            {
                                report2.ShowWithWpf(App.Current.MainWindow);
                            }

                            return;
                        }
                        // Render runs before the Printing handler is attached to CompiledReport,
                        // and the same handler serves both reports.
                        report.Render();
                        // A static Stimulsoft option, so it also affects every viewer opened
                        // later.
                        StiOptions.Viewer.Windows.ShowOpenButton = false;
                        report.CompiledReport.Printing += CompiledReport_Printing;

                        report2.Render();
                        report2.CompiledReport.Printing += CompiledReport_Printing;
                        var ws = new WindowDialogService();
                        
                        // An unsaved document (ID 0) printed for a specific sanad passes that
                        // sanad's ID instead: ID 0 with printSpecFactor 57 passes 57.
                        var viewModel = new PrintViewModel(((Sanad)Factor).ID == 0 && printSpecFactor > 0 ? printSpecFactor : ((Sanad)Factor).ID, report, ReportPrinter, ReportCount, printSettings, SecondPrinter, ThirdPrinter, report2);
                        ws.ShowDialog("چاپ", viewModel);
                        // Focus goes back to the main window once the dialog closes.
                        App.Current.MainWindow.Focus();
                    }
                    else if (reportNoPrinter)
                    {
                        PersianRadWindow.Message("چاپگر پیش فرض برای این سند تعریف نشده است.");
                    }
                }
            }
            catch (ApplicationException ex)
            {
                // ApplicationException messages are shown to the user as they are.
                PersianRadWindow.Error(ex.Message);
            }
            catch (Exception exp)
            {
                // The exception window is turned off only around Handle, so the handler runs
                // silently. The error is then logged and a printer-connection message is shown.
                ExceptionHandler.ShowExceptionWindow = false;
                ExceptionHandler.Handle(exp);
                ExceptionHandler.ShowExceptionWindow = true;
                LogManager.Instance.LogError(new LogData(
                    LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_FactorService),
                    MethodBase.GetCurrentMethod().Name,
                    exp.Message,
                    exp.StackTrace));
                PersianRadWindow.Error("مشکلی در پرینت فیش بوجود آمده است ، اتصالات چاپگر را بررسی کنید");
            }
        }

        /// <summary>
        /// Acts only on orders: when the automatic setting is on and Mandeh is exactly 0. It builds
        /// a FactorViewModel for a new sale (SanadID 0) from this order's ID and settles it with
        /// DirectTasvieh(false, false).
        /// </summary>
        public void AutomaticFactorWhenSefareshIsTasviehShodeh()
        {
            if (Factor is Sefaresh)
            {
                if (ForooshgahContext.SanadSettings.AutomaticFactorWhenSefareshIsTasviehShodeh == true && Factor.Mandeh == 0)
                {
                    var factorViewModel = new FactorViewModel(new Asnad { SanadID = 0, NoeSanad = NoeSanad.Foroosh }, ((Sefaresh)Factor).ID);

                    if (!factorViewModel.DirectTasvieh(false, false))
                    {
                        // A failed automatic issue only shows an error; nothing is posted.
                        PersianRadWindow.Error("فاکتور به صورت اتوماتیک صادر نشد");
                    }
                    else
                    {
                        // The issued sale is posted only after success, and only while
                        // SamanehMoadianIsActive.
                        if (SamanehMoadianIsActive)
                        {
                            PostFactorToSamanehMovdian(1);
                        }
                    }
                }
            }
        }
    }

}
