/*
 * Explicit values fix each member's integer. The main codes run from 10000 to 10006, with 99999
 * and 900000 set apart from them.
 */
namespace Forooshgah.Common
{
    public enum LogInfoID
    {
        NotImportant = 900000,
        ID_RunApplicationForFirstOne = 99999,
        ID_RelayCommandActions = 10000,
        ID_Start_Application = 10001,
        ID_FactorViewModel = 10002,
        ID_MainWindowsViewModel = 10003,
        ID_MainControlViewModel = 10004,
        ID_ActionExtension = 10005,
        ID_ActionEbtal = 10006,
    }
}
