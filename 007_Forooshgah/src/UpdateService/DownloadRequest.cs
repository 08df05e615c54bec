using System;
using System.ServiceModel;
using System.ComponentModel;

namespace Forooshgah.UpdateService
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "DownloadRequest", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
    public class DownloadRequest
    {

        [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
        public string TokenId;

        [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
        public string Version;

        public DownloadRequest() { }

        public DownloadRequest(string TokenId,string Version)
        {
            this.TokenId = TokenId;
            this.Version = Version;
        }
    }
}
