using System.ServiceModel;
using System.ComponentModel;
using System.IO;

namespace Forooshgah.UpdateService
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "RemoteFileInfo", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
    public class RemoteFileInfo
    {
        [MessageHeader(Namespace = "http://tempuri.org/")]
        public string FileName;

        [MessageHeader(Namespace = "http://tempuri.org/")]
        public long Length;

        [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
        public Stream FileByteStream;
        public RemoteFileInfo() { }

        public RemoteFileInfo(string FileName, long Length, Stream FileByteStream)
        {
            this.FileName = FileName;
            this.Length = Length;
            this.FileByteStream = FileByteStream;
        }
    }
}
