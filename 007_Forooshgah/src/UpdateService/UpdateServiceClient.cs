using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Forooshgah.UpdateService
{
    /// <summary>
    /// WCF client of the update server. The server's address is taken from the config
    /// (appSettings "UpdateServiceAddress") when it is set there, else the one given.
    /// </summary>
    public class UpdateServiceClient : ClientBase<IUpdateService>
    {
        public UpdateServiceClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, Address(remoteAddress))
        {
        }

        static EndpointAddress Address(EndpointAddress remoteAddress)
        {
            var configured = ConfigurationManager.AppSettings["UpdateServiceAddress"];
            return string.IsNullOrEmpty(configured) ? remoteAddress : new EndpointAddress(configured);
        }

        /// <summary>The update every installation must take; length 0 when there is none.</summary>
        public string DownloadForceUpdate(string TokenId, string Version, out long Length, out Stream FileByteStream) =>
            Unpack(Channel.DownloadForceUpdate(new DownloadRequest(TokenId, Version)), out Length, out FileByteStream);

        public string DownloadOptionalUpdate(string TokenId, string Version, out long Length, out Stream FileByteStream) =>
            Unpack(Channel.DownloadOptionalUpdate(new DownloadRequest(TokenId, Version)), out Length, out FileByteStream);

        static string Unpack(RemoteFileInfo file, out long length, out Stream stream)
        {
            length = file.Length;
            stream = file.FileByteStream;
            return file.FileName;
        }
    }
}
