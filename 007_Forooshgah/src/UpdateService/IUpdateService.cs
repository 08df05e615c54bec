namespace Forooshgah.UpdateService
{
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.Threading.Tasks;


    /// <summary>
    /// تعریف سرویس بروزرسانی
    /// </summary>
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName="UpdateService.IUpdateService")]
    public interface IUpdateService
    {
        
        // CODEGEN: Generating message contract since the wrapper name (DownloadRequest) of message DownloadRequest does not match the default value (DownloadOptionalUpdate)
        [OperationContractAttribute(Action="http://tempuri.org/IUpdateService/DownloadOptionalUpdate", ReplyAction="http://tempuri.org/IUpdateService/DownloadOptionalUpdateResponse")]
        RemoteFileInfo DownloadOptionalUpdate(DownloadRequest request);
        
        [OperationContractAttribute(Action="http://tempuri.org/IUpdateService/DownloadOptionalUpdate", ReplyAction="http://tempuri.org/IUpdateService/DownloadOptionalUpdateResponse")]
        Task<RemoteFileInfo> DownloadOptionalUpdateAsync(DownloadRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (DownloadRequest) of message DownloadRequest does not match the default value (DownloadForceUpdate)
        [OperationContractAttribute(Action="http://tempuri.org/IUpdateService/DownloadForceUpdate", ReplyAction="http://tempuri.org/IUpdateService/DownloadForceUpdateResponse")]
        RemoteFileInfo DownloadForceUpdate(DownloadRequest request);
        
        [OperationContractAttribute(Action="http://tempuri.org/IUpdateService/DownloadForceUpdate", ReplyAction="http://tempuri.org/IUpdateService/DownloadForceUpdateResponse")]
        Task<RemoteFileInfo> DownloadForceUpdateAsync(DownloadRequest request);
        
        [OperationContractAttribute(Action="http://tempuri.org/IUpdateService/GetLockInfo", ReplyAction="http://tempuri.org/IUpdateService/GetLockInfoResponse")]
        string GetLockInfo(string clientLockInfo);
        
        [OperationContractAttribute(Action="http://tempuri.org/IUpdateService/GetLockInfo", ReplyAction="http://tempuri.org/IUpdateService/GetLockInfoResponse")]
        Task<string> GetLockInfoAsync(string clientLockInfo);
    }
}
