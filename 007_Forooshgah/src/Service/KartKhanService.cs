/*
 * Runs card-reader (POS) payments for the logged-in cashier through one PosManager instance. The
 * constructor finds the cashier's default reader record in ForooshgahContext and configures the
 * matching bank device over TCP/IP or a COM port, setting one flag per bank when setup succeeds.
 * PurchaseAsync shows a dialog and reconfigures if the user picks another reader. It then either
 * starts a device purchase, guarded by a busy flag, or raises ResponseEvent at once with a success
 * response when a reference number was typed in. Device results come back through
 * posManager_ResponseEvent, which clears the busy flag and re-raises ResponseEvent on the WPF
 * dispatcher thread.
 */
using PosManager;
using System;
using System.Linq;
using System.Windows;
using System.Net;
using System.Windows.Forms;
using Commons.Foundation;
using Forooshgah.Helper;
using Forooshgah.ViewModel.Dialog;
using System.Windows.Threading;
using Stimulsoft.Report.Export;
using System.Net.NetworkInformation;
using System.ServiceModel;
using Forooshgah.Common;
using log4net;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace Forooshgah.Service
{
    /// <summary>
    /// The configured flags are only ever set to true, so a device configured earlier is still
    /// reported as configured after the default reader changes to another bank.
    /// </summary>
    public class KartKhanService
    {
        /// <summary>
        /// Created once per service; its ResponseEvent is subscribed in the constructor before any
        /// device is configured.
        /// </summary>
        private readonly PosManager.PosManager _posManager;
        /// <summary>
        /// Reader record used for the most recent configuration; may be null when the cashier has
        /// no matching record, and is replaced in PurchaseAsync when the dialog returns a different
        /// reader.
        /// </summary>
        private KartKhan _defaultKartKhan;
        /// <summary>
        /// Set just before a device purchase starts. It is cleared by a device response, by a
        /// successful cancel, or when PurchaseAsync finds the reader unconfigured; while it is set,
        /// new purchases are refused.
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// Each flag below becomes true once SetDefaultKartKhan has called that bank's Setup method
        /// without an exception; KartKhanIsConfigured reads them to decide whether a purchase may
        /// be sent to that device.
        /// </summary>
        private bool _bankSharIsConfigured;
        private bool _bankSaderatIsConfigured;
        private bool _bankPasargadIsConfigured;
        private bool _bankKeshavarziIsConfigured;
        private bool _bankParsianIsConfigured;
        private bool _iranKishIsConfigured;
        private bool _bankSamanIsConfigured;
        private bool _bankSepahIsConfigured;
        private bool _bankMellatIsConfigured;
        private bool _bankMelliIsConfigured;
        private bool _bankAyandehIsConfigured;
        private bool _bankEghtesadNovinIsConfigured;
        private bool _sepehrPosIsConfigured;

        /// <summary>
        /// Rise after any response
        /// </summary>
        public event ResponseEventDelegate ResponseEvent;

        /// <summary>
        /// Looks up the reader marked PishFarz whose UserID matches the logged-in cashier; when
        /// none matches, _defaultKartKhan stays null and SetDefaultKartKhan returns without
        /// configuring anything.
        /// </summary>
        public KartKhanService()
        {
            _posManager = new PosManager.PosManager();
            _posManager.ResponseEvent += posManager_ResponseEvent;
            _defaultKartKhan = ForooshgahContext.KartKhan.FirstOrDefault(kartKhan => kartKhan.PishFarz == true &&
                                                                                     kartKhan.UserID == ForooshgahContext.LoggedInSandooghdar.UserID);
            SetDefaultKartKhan(_defaultKartKhan);
        }

        /// <summary>
        /// Configures PosManager for one reader record by its card type and connection type. A
        /// combination with no case sets no flag. Arguments differ per bank: some use the stored
        /// ShomarehPort for TCP, others pass fixed numbers, and the timeouts are 60 or 60000
        /// exactly as written.
        /// </summary>
        private void SetDefaultKartKhan(KartKhan kartKhan)
        {
            if (kartKhan == null) return;
            
            try
            {
                // The nullable casts let a record with no card type or no connection type fall
                // through every case without configuring anything.
                switch ((NoeKart?)kartKhan.NoeKart)
                {
                    // bank keshavarzi
                    case NoeKart.KeshavarziMellat:
                        switch ((NoeErtebatKartKhan?)kartKhan.NoeErtebatKartKhan)
                        {
                            case (NoeErtebatKartKhan.TcpIp):
                                // The stored IP is parsed before the device is set up, so a
                                // missing or malformed address throws first, the flag stays unset
                                // and the catch below handles it.
                                _posManager.SetupBankKeshavarziPos(17000, IPAddress.Parse(kartKhan.IP).ToString());
                                _bankKeshavarziIsConfigured = true;
                                break;
                            case (NoeErtebatKartKhan.PortCom):
                                _posManager.SetupBankKeshavarziPos(kartKhan.ShomarehPort);
                                _bankKeshavarziIsConfigured = true;
                                break;
                        }
                        break;
                    // bank saderat
                    case (NoeKart.Saderat):
                        switch ((NoeErtebatKartKhan?)kartKhan.NoeErtebatKartKhan)
                        {
                            case (NoeErtebatKartKhan.TcpIp):
                                // For TCP, ShomarehPort holds the port number as text and is
                                // converted here; a null value converts to 0. The COM branch
                                // passes the same field on unchanged.
                                _posManager.SetupBankSaderatPos(Convert.ToInt32(kartKhan.ShomarehPort), IPAddress.Parse(kartKhan.IP).ToString());
                                _bankSaderatIsConfigured = true;
                                break;
                            case (NoeErtebatKartKhan.PortCom):
                                _posManager.SetupBankSaderatPos(kartKhan.ShomarehPort);
                                _bankSaderatIsConfigured = true;
                                break;
                        }
                        break;
                    // bank pasargad
                    case (NoeKart.Pasargad):
                        switch ((NoeErtebatKartKhan?)kartKhan.NoeErtebatKartKhan)
                        {
                            case (NoeErtebatKartKhan.TcpIp):
                                _posManager.SetupBankPasargadPos(Convert.ToInt32(kartKhan.ShomarehPort), IPAddress.Parse(kartKhan.IP).ToString());
                                _bankPasargadIsConfigured = true;
                                break;
                            case (NoeErtebatKartKhan.PortCom):
                                _posManager.SetupBankPasargadPos(kartKhan.ShomarehPort);
                                _bankPasargadIsConfigured = true;
                                break;
                        }
                        break;
                    // bank shar
                    case (NoeKart.Shahr):
                        switch ((NoeErtebatKartKhan?)kartKhan.NoeErtebatKartKhan)
                        {
                            case (NoeErtebatKartKhan.TcpIp):
                                // Bank Shahr over TCP takes only the address and a timeout; the
                                // stored port is not used.
                                _posManager.SetupBankShahrPos(IPAddress.Parse(kartKhan.IP), 60);
                                _bankSharIsConfigured = true;
                                break;
                            case (NoeErtebatKartKhan.PortCom):
                                _posManager.SetupBankShahrPos(kartKhan.ShomarehPort, "38400", 60);
                                _bankSharIsConfigured = true;
                                break;
                        }
                        break;
                    // bank parsian
                    case (NoeKart.Parsian):
                        switch ((NoeErtebatKartKhan?)kartKhan.NoeErtebatKartKhan)
                        {
                            case (NoeErtebatKartKhan.TcpIp):
                                // The IP string goes to the Setup call as stored, without
                                // IPAddress.Parse.
                                _posManager.SetupBankParsianPos(Convert.ToInt32(kartKhan.ShomarehPort), kartKhan.IP);
                                _bankParsianIsConfigured = true;
                                break;
                            case (NoeErtebatKartKhan.PortCom):
                                _posManager.SetupBankParsianPos(kartKhan.ShomarehPort);
                                _bankParsianIsConfigured = true;
                                break;
                        }
                        break;
                    // iran kish
                    case (NoeKart.IranKish):
                        // A record with a port but no connection type is treated as COM, and the
                        // default is written back onto the record object itself. A TCP record for
                        // Iran Kish configures nothing, so its flag stays false.
                        if (kartKhan.ShomarehPort != null && kartKhan.NoeErtebatKartKhan == null) kartKhan.NoeErtebatKartKhan = NoeErtebatKartKhan.PortCom; 
                        if (kartKhan.NoeErtebatKartKhan == NoeErtebatKartKhan.PortCom)
                        {
                            _posManager.SetupIranKishPos(kartKhan.SerialDastgah, kartKhan.ShomarehPazirandeh, kartKhan.ShomarehTerminal, kartKhan.ShomarehPort,
                                60);
                            _iranKishIsConfigured = true;
                        }
                        break;
                    // bank sepah
                    case (NoeKart.KeshavarziSepah):
                        // Only a COM connection is handled for this card type; a TCP record leaves
                        // the Sepah flag false.
                        switch ((NoeErtebatKartKhan?)kartKhan.NoeErtebatKartKhan)
                        {
                            case (NoeErtebatKartKhan.PortCom):
                                _posManager.SetupBankSepahPos(kartKhan.ShomarehPort, "115200", 60);
                                _bankSepahIsConfigured = true;
                                break;
                        }
                        break;
                    // bank saman
                    case (NoeKart.Saman):
                        switch ((NoeErtebatKartKhan?)kartKhan.NoeErtebatKartKhan)
                        {
                            case (NoeErtebatKartKhan.TcpIp):
                                _posManager.SetupBankSamanPos(IPAddress.Parse(kartKhan.IP), 1197, 60);
                                _bankSamanIsConfigured = true;
                                break;
                            case (NoeErtebatKartKhan.PortCom):
                                _posManager.SetupBankSamanPos(kartKhan.ShomarehPort, 60);
                                _bankSamanIsConfigured = true;
                                break;
                        }
                        break;
                    // bank mellat
                    case (NoeKart.Mellat):
                        switch ((NoeErtebatKartKhan?)kartKhan.NoeErtebatKartKhan)
                        {
                            case (NoeErtebatKartKhan.TcpIp):
                                _posManager.SetupBankMellatPos(IPAddress.Parse(kartKhan.IP), 1024, 60000);
                                _bankMellatIsConfigured = true;
                                break;
                            case (NoeErtebatKartKhan.PortCom):
                                _posManager.SetupBankMellatPos(kartKhan.ShomarehPort, "2400", 60000);
                                _bankMellatIsConfigured = true;
                                break;
                        }
                        break;
                    // bank melli
                    case (NoeKart.Melli):
                        switch ((NoeErtebatKartKhan?)kartKhan.NoeErtebatKartKhan)
                        {
                            case (NoeErtebatKartKhan.TcpIp):
                                // int.Parse throws if ShomarehPort is null, empty or not numeric,
                                // which lands in the catch below with the Melli flag still false.
                                _posManager.SetupBankMelliPos(IPAddress.Parse(kartKhan.IP), int.Parse(kartKhan.ShomarehPort), 60000);
                                _bankMelliIsConfigured = true;
                                break;
                            case (NoeErtebatKartKhan.PortCom):
                                _posManager.SetupBankMelliPos(kartKhan.ShomarehPort, "2400", 60000);
                                _bankMelliIsConfigured = true;
                                break;
                        }
                        break;
                    // bank ayandeh
                    case (NoeKart.Ayandeh):
                        switch ((NoeErtebatKartKhan?)kartKhan.NoeErtebatKartKhan)
                        {
                            case (NoeErtebatKartKhan.TcpIp):
                                _posManager.SetupBankAyandehPos(IPAddress.Parse(kartKhan.IP), 1024, 60);
                                _bankAyandehIsConfigured = true;
                                break;
                            case (NoeErtebatKartKhan.PortCom):
                                _posManager.SetupBankAyandehPos(kartKhan.ShomarehPort, "2400", 60);
                                _bankAyandehIsConfigured = true;
                                break;
                        }
                        break;
                    // bank eghtesad novin
                    case (NoeKart.EghtesadNovin):
                        switch ((NoeErtebatKartKhan?)kartKhan.NoeErtebatKartKhan)
                        {
                            case (NoeErtebatKartKhan.TcpIp):
                                _posManager.SetupBankEghtesadNovinPos(Convert.ToInt32(kartKhan.ShomarehPort), kartKhan.IP);
                                _bankEghtesadNovinIsConfigured = true;
                                break;
                            case (NoeErtebatKartKhan.PortCom):
                                _posManager.SetupBankEghtesadNovinPos(kartKhan.ShomarehPort);
                                _bankEghtesadNovinIsConfigured = true;
                                break;
                        }
                        break;
                    // bank sepehr
                    case (NoeKart.BankSepeher):
                        switch ((NoeErtebatKartKhan?)kartKhan.NoeErtebatKartKhan)
                        {
                            case (NoeErtebatKartKhan.TcpIp):
                                _posManager.SetupSepehrPos(IPAddress.Parse(kartKhan.IP), 1024);
                                _sepehrPosIsConfigured = true;
                                break;
                            case (NoeErtebatKartKhan.PortCom):
                                _posManager.SetupSepehrPos(kartKhan.ShomarehPort);
                                _sepehrPosIsConfigured = true;
                                break;
                        }
                        break;
                }

            }
            catch (Exception exception)
            {
                // The exception window is switched off only around this call and then restored, so
                // a bad reader setting is handled without a popup. PurchaseAsync later shows its
                // settings error for that reader instead.
                ExceptionHandler.ShowExceptionWindow = false;
                ExceptionHandler.Handle(exception);
                ExceptionHandler.ShowExceptionWindow = true;
            }
        }

        /// <summary>
        /// Maps a PosType back to its flag; null, or a type with no case, gives false. Combined
        /// with NoeKartToPosType, it reports whether SetDefaultKartKhan succeeded for the card type
        /// the user chose.
        /// </summary>
        private bool KartKhanIsConfigured(PosType? posType)
        {
            if (posType == null) return false;
            bool result = false;
            switch (posType)
            {
                case PosType.BankShahr:
                    result = _bankSharIsConfigured;
                    break;
                case PosType.BankParsian:
                    result = _bankParsianIsConfigured;
                    break;
                case PosType.IranKish:
                    result = _iranKishIsConfigured;
                    break;
                case PosType.BankSaman:
                    result = _bankSamanIsConfigured;
                    break;
                case PosType.BankSepah:
                    result = _bankSepahIsConfigured;
                    break;
                case PosType.BankMellat:
                    result = _bankMellatIsConfigured;
                    break;
                case PosType.BankMelli:
                    result = _bankMelliIsConfigured;
                    break;
                case PosType.BankAyandeh:
                    result = _bankAyandehIsConfigured;
                    break;
                case PosType.BankSaderat:
                    result = _bankSaderatIsConfigured;
                    break;
                case PosType.BankPasargad:
                    result = _bankPasargadIsConfigured;
                    break;
                case PosType.BankKeshavarzi:
                    result = _bankKeshavarziIsConfigured;
                    break;
                case PosType.BankEghtesadNovin:
                    result = _bankEghtesadNovinIsConfigured;
                    break;
                case PosType.SepehrPos:
                    result = _sepehrPosIsConfigured;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Get default KartKhan
        /// </summary>
        public KartKhan DefaultKartKhan
        {
            get
            {
                return _defaultKartKhan;
            }
        }

        /// <summary>
        /// Translates the stored card type to PosManager's PosType, e.g. KeshavarziMellat gives
        /// BankKeshavarzi and KeshavarziSepah gives BankSepah. Null or an unlisted value gives
        /// null, which KartKhanIsConfigured treats as not configured.
        /// </summary>
        private PosType? NoeKartToPosType(NoeKart? noeKart)
        {
            PosType? posType = null;
            if (noeKart != null)
                switch (noeKart)
                {
                    case NoeKart.Shahr:
                        posType = PosType.BankShahr;
                        break;
                    case NoeKart.Parsian:
                        posType = PosType.BankParsian;
                        break;
                    case NoeKart.IranKish:
                        posType = PosType.IranKish;
                        break;
                    case NoeKart.Saman:
                        posType = PosType.BankSaman;
                        break;
                    case NoeKart.KeshavarziSepah:
                        posType = PosType.BankSepah;
                        break;
                    case NoeKart.Mellat:
                        posType = PosType.BankMellat;
                        break;
                    case NoeKart.Melli:
                        posType = PosType.BankMelli;
                        break;
                    case NoeKart.Ayandeh:
                        posType = PosType.BankAyandeh;
                        break;
                    case NoeKart.Saderat:
                        posType = PosType.BankSaderat;
                        break;
                    case NoeKart.Pasargad:
                        posType = PosType.BankPasargad;
                        break;
                    case NoeKart.KeshavarziMellat:
                        posType = PosType.BankKeshavarzi;
                        break;
                    case NoeKart.EghtesadNovin:
                        posType = PosType.BankEghtesadNovin;
                        break;
                    case NoeKart.BankSepeher:
                        posType = PosType.SepehrPos;
                        break;
                }
            return posType;
        }

        /// <summary>
        /// Purchase request from KartKhan
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="amountIsEditable"></param>
        /// <param name="showDialog">use false to skip showing dialog when you want to paid by card</param>
        public bool PurchaseAsync(decimal amount, bool amountIsEditable = true, bool showDialog = true)
        {
            KartKhanInFactorViewModel kartKhanInFactorViewModel = new KartKhanInFactorViewModel(null, amount, amountIsEditable);

            WindowDialogService windowDialogService = new WindowDialogService();
            // With showDialog false the dialog is skipped and the view model built above is used
            // with its initial values.
            if (!showDialog || windowDialogService.ShowDialog("دریافت با کارت خوان", kartKhanInFactorViewModel) == DialogResult.OK)
            {
                // Reconfigures only when the chosen reader differs from the current one. The
                // record is looked up again by ID, limited to the logged-in cashier, so a reader
                // belonging to another user gives null and nothing is configured.
                if (!Equals(_defaultKartKhan, kartKhanInFactorViewModel.CurrentDaryaftiKartKhan.KartKhan))
                {
                    _defaultKartKhan = ForooshgahContext.KartKhan.FirstOrDefault(kartKhan => kartKhan.ID == kartKhanInFactorViewModel.CurrentDaryaftiKartKhan.KartKhan.ID &&
                                                                                             kartKhan.UserID == ForooshgahContext.LoggedInSandooghdar.UserID);
                    SetDefaultKartKhan(_defaultKartKhan);
                }

                // An empty ShomarehMadrak means the card is charged on the device. A typed
                // reference means payment was taken elsewhere and is reported directly. Skipping
                // the dialog always takes the device path.
                if (!showDialog || string.IsNullOrEmpty(kartKhanInFactorViewModel.CurrentDaryaftiKartKhan.ShomarehMadrak))
                {
                    // Only one device purchase may be pending at a time.
                    if (_isBusy)
                    {
                        PersianRadWindow.Error("کارت خوان مشغول است");
                        return false;
                    }
                    // Set before the configuration check, which clears it again on failure;
                    // otherwise only a device response or a successful CancelPurchase clears it.
                    _isBusy = true;

                    PosType? posType = NoeKartToPosType(kartKhanInFactorViewModel.CurrentDaryaftiKartKhan.KartKhan.NoeKart);
                    if (!KartKhanIsConfigured(posType))
                    {
                        PersianRadWindow.Error("تنظیمات برای این کارت خوان مشخص نشده و یا مشکلی در آن وجود دارد"
                            + Environment.NewLine
                            + "لطفا تنظیمات را مجددا بررسی کنید");
                        _isBusy = false;
                        return false;
                    }

                    // posType cannot be null here, because KartKhanIsConfigured returns false for
                    // null and that case has already returned.
                    return _posManager.PurchaseAsync(posType.Value, kartKhanInFactorViewModel.CurrentDaryaftiKartKhan.Mablagh);
                }
                else if(ResponseEvent != null)
                {
                    // No device call is made and _isBusy is untouched. ResponseEvent is raised
                    // synchronously on the caller's thread with Success true, the entered amount
                    // and the typed reference. With no subscriber this branch is skipped and false
                    // is returned.
                    PosType? posType = NoeKartToPosType(kartKhanInFactorViewModel.CurrentDaryaftiKartKhan.KartKhan.NoeKart);
                    ResponseEvent(posType.Value, new Response()
                    {
                        Success = true,
                        Amount = kartKhanInFactorViewModel.CurrentDaryaftiKartKhan.Mablagh,
                        ReferenseNumber = kartKhanInFactorViewModel.CurrentDaryaftiKartKhan.ShomarehMadrak
                    });

                    return true;
                }
            }
            // Reached when the dialog is not confirmed, or when a reference was typed but nothing
            // is subscribed to ResponseEvent.
            return false;
        }

        /// <summary>
        /// Runs on whatever thread PosManager raises its event from. Busy is cleared first, then
        /// the event is marshalled with Dispatcher.Invoke, which blocks that thread until the UI
        /// handlers finish.
        /// </summary>
        private void posManager_ResponseEvent(PosType posType, Response response)
        {
            _isBusy = false;

            // raise response event in UI thread
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if (ResponseEvent != null)
                    ResponseEvent(posType, response);
            });
        }

        /// <summary>
        /// Try to cancel payment process
        /// </summary>
        /// <returns>False if cancelling not available</returns>
        public bool CancelPurchase()
        {
            // Busy is cleared only when PosManager reports the cancel succeeded; a failed cancel
            // leaves the purchase pending and the reader still locked.
            if (_posManager.CancelPurchase())
            {
                _isBusy = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determine is cancellation available
        /// </summary>
        public bool CancelAvailable { get { return _posManager.CancelAvailable; } }
    }
}
