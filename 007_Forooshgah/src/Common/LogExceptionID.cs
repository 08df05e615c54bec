/*
 * Each member gets a fixed integer through an explicit value, so casting a member to int gives the
 * same number even if members are reordered. The per-component codes rise from 10003 to 10040, and
 * NotImportant sits well apart from them.
 */
namespace Forooshgah.Common
{
   public enum LogExceptionID
   {
        /// <summary>
        /// At 900000 this value lies far above the 10003–10040 block, so extending that block
        /// upward stays clear of it for a long way.
        /// </summary>
        NotImportant = 900000,
        ID_FactorViewModel = 10003,
        ID_App =10004,
        ID_ConfigurationManger = 10005,
        ID_ByteArrayToBitmapImageConverter = 10006,
        ID_SetKalaParametersConverter = 10007,
        ID_BankParsian= 10008,
        ID_DatabaseHelper = 10009,
        ID_PersianRadWindow = 10010,
        ID_KardexTedadiRialiKalaReport = 10011,
        ID_MoroorGardeshMaliTarafHesabKhasReport = 10012,
        ID_MoroorGardeshMaliTarafHesabReport = 10013,
        ID_FactorService = 10014,
        ID_KalaListViewModel = 10015,
        ID_KalaQuickDataEntryViewModel = 10016,
        ID_TakhfifListViewModel = 10017,
        ID_TakhfifViewModel = 10018,
        ID_EntityListViewModel = 10019,
        ID_EnteghalListViewModel = 10020,
        ID_SanadHesabSandooghdarListViewModel = 10021,
        ID_TasviehHesabDaryaftPardakhtViewModel = 10022,
        ID_ImportExcelViewModel = 10023,
        ID_GozareshFasliListViewModel = 10024,
        ID_GozareshFasliViewModel = 10025,
        ID_AnbarGardaniViewModel = 10026,
        ID_KardexTedadiKalaViewModel = 10027,
        ID_BackupRestoreViewModel = 10028,
        ID_DorehMaliViewModel = 10029,
        ID_SettingViewModel = 10030,
        ID_UpdateSoftwareViewModel = 10031,
        ID_StartupWindowViewModel = 10032,
        ID_UserInfoViewModel = 10033,
        ID_KalaViewModel = 10034,
        ID_SamanehMoadianViewModel = 10035,
        ID_TarafHesabListViewModel = 10036,
        ID_MoshtarianEtebariListReprotViewModel = 10036,
        ID_TasviehFactorTarafHesabListReprotViewModel = 10037,
        ID_TasviehFactorTarafHesabReport = 10038,
        ID_TasviehBeTafkikKalaReportViewModel = 10039,
        /// <summary>
        /// This is the highest code in the block, so a member added after it can take 10041.
        /// </summary>
        ID_TasviehBeTafkikKalaReport = 10040,


    }
}
