using System.Collections.Generic;
using System.Linq;
using Forooshgah.Helper;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Common;
using Mercury.Framework;

namespace Forooshgah.ViewModel.Setting
{
    /// <summary>
    /// The settings screen: the shared settings, the user's device and print settings and the
    /// user's card readers. Save stores them only when every one of them is valid.
    /// </summary>
    public class SettingViewModel : ViewModel
    {
        public SettingViewModel()
        {
            using (var sh = new SessionHandler())
            {
                var s = sh.Session;
                GeneralSettings = s.GetSettings<GeneralSettings>();
                FactorForooshSettings = s.GetSettings<FactorForooshSettings>();
                BarcodeSetting = s.GetSettings<BarcodeSetting>();
                BarcodeVazniSettings = s.GetSettings<BarcodeVazniSettings>();
                DonyayePardazeshKharidEtebariSetting = s.GetSettings<DonyayePardazeshKharidEtebariSetting>();
                PrintSettings = s.GetUserSettings<PrintSettings>(User);
                CustomerLcdSettings = s.GetUserSettings<CustomerLcdSettings>(User);
                BarcodeReaderSettings = s.GetUserSettings<BarcodeReaderSettings>(User);
                MahakScaleSetting = s.GetUserSettings<MahakScaleSetting>(User);
                DibalScaleSetting = s.GetUserSettings<DibalScaleSetting>(User);
                RadinScaleSetting = s.GetUserSettings<RadinScaleSetting>(User);
                AnbarSetting = s.GetUserSettings<AnbarSetting>(User);
                AllowedAnbarsSetting = s.GetUserSettings<AllowedAnbarsSetting>(User);
            }
            SaveCommand = new FrooshgahRelayCommand(obj => Save());
            RadinScaleSetting.PropertyChanged += (s, e) => _radinScaleChanged = true;
        }

        public override bool HasPermission => PermissionHandler.HasPermission(Permissions.Setting);

        static global::Forooshgah.User User => ForooshgahContext.LoggedInSandooghdar?.User ?? ForooshgahContext.User;

        public GeneralSettings GeneralSettings { get; }
        public FactorForooshSettings FactorForooshSettings { get; }
        public BarcodeSetting BarcodeSetting { get; }
        public BarcodeVazniSettings BarcodeVazniSettings { get; }
        public DonyayePardazeshKharidEtebariSetting DonyayePardazeshKharidEtebariSetting { get; }
        public PrintSettings PrintSettings { get; }
        public CustomerLcdSettings CustomerLcdSettings { get; }
        public BarcodeReaderSettings BarcodeReaderSettings { get; }
        public MahakScaleSetting MahakScaleSetting { get; }
        public DibalScaleSetting DibalScaleSetting { get; }
        public RadinScaleSetting RadinScaleSetting { get; }
        public AnbarSetting AnbarSetting { get; }
        public AllowedAnbarsSetting AllowedAnbarsSetting { get; }

        Parameters[] SharedSettings => new Parameters[] { GeneralSettings, FactorForooshSettings, BarcodeSetting, BarcodeVazniSettings, DonyayePardazeshKharidEtebariSetting };
        Parameters[] UserSettings => new Parameters[] { PrintSettings, CustomerLcdSettings, BarcodeReaderSettings, MahakScaleSetting, DibalScaleSetting, RadinScaleSetting, AnbarSetting, AllowedAnbarsSetting };

        bool _radinScaleChanged;

        List<KartKhan> _kartKhanList = new List<KartKhan>();
        /// <summary>The logged-in user's card readers.</summary>
        public List<KartKhan> KartKhanList { get => _kartKhanList; set => Set(ref _kartKhanList, value); }

        public FrooshgahRelayCommand SaveCommand { get; set; }

        /// <summary>Reads the user's card readers into KartKhanList; gives how many there are.</summary>
        public int LoadKartKhanList()
        {
            var userId = User?.ID ?? 0;
            KartKhanList = ForooshgahContext.KartKhan.Where(k => k.UserID == userId).ToList();
            return KartKhanList.Count;
        }

        /// <summary>
        /// Stores the user's card readers. A user without any gets one default reader, so the
        /// card payment and the settings have a row to work on.
        /// </summary>
        public void SaveKartKhanList()
        {
            var userId = User?.ID ?? 0;
            if (KartKhanList.Count == 0)
                KartKhanList = new List<KartKhan> { new KartKhan { NoeErtebatKartKhan = NoeErtebatKartKhan.PortCom, PishFarz = true } };
            UnitOfWork.Run(() =>
            {
                foreach (var kartKhan in KartKhanList)
                {
                    kartKhan.UserID = userId;
                    kartKhan.Save();
                }
            });
        }

        /// <summary>Validates every setting; stores them all when all are valid, else shows the first error.</summary>
        public bool Save()
        {
            var all = SharedSettings.Concat(UserSettings).ToList();
            all.ForEach(p => p.Validate());
            var invalid = all.FirstOrDefault(p => !p.IsValid);
            if (invalid != null)
            {
                invalid.SaveError();
                return false;
            }
            using (var sh = new SessionHandler())
            {
                foreach (var p in SharedSettings) sh.Session.SaveSettings(p);
                foreach (var p in UserSettings) sh.Session.SaveUserSettings(p, User);
                sh.Session.Flush();
            }
            SaveKartKhanList();
            if (_radinScaleChanged)
            {
                // The links made with the earlier setting are dropped, so the scale connects anew.
                RadinScaleSingelton.GetInstance.Disconnect();
                _radinScaleChanged = false;
                ConnectRadinScale();
            }
            return true;
        }

        /// <summary>
        /// Connects the Radin scale the settings name: on the network (the MKII link when IsMKII),
        /// else on the serial port when one is set.
        /// </summary>
        public void ConnectRadinScale()
        {
            if (RadinScaleSetting.Network && RadinScaleSetting.IsMKII)
                RadinScaleMKII.GetInstance.Connect();
            else if (RadinScaleSetting.Network)
                RadinScaleSingelton.GetInstance.WifiConnect();
            else if (!string.IsNullOrEmpty(RadinScaleSetting.ComPort))
                RadinScaleSingelton.GetInstance.SerialConnect();
        }
    }
}
