using System;
using System.Linq;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.ServiceModel; 
using System.Windows;
using System.IO;
using Forooshgah.Common; 
using Forooshgah.Helper;
using Forooshgah.Log.Logger;
using Forooshgah.UIModel;
using Forooshgah.UpdateService;
using Microsoft.Win32;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using System.IO.Compression;
using System.Reflection;

namespace Forooshgah.ViewModel.Setting
{
    public class UpdateSoftwareViewModel: ViewModel
    { 
        #region Properties
        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set { Set(ref _isBusy, value); }
        }

        private string _busyContent;
        public string BusyContent
        {
            get { return _busyContent; }
            set { Set(ref _busyContent, value); }
        }
        public override bool HasPermission
        {
            get { return PermissionHandler.HasPermission(Permissions.UpdateSoftware); }
        }
        public string SoftwareVersion { get; set; }
        private string updateFolder = "Update";
        private readonly string updateFile;
        private bool _isOnline;
        public bool IsOnline
        {
            get { return _isOnline; }
            set { Set(ref _isOnline, value); }
        }

        private string _offlineFilePath;
        public string OfflineFilePath
        {
            get { return _offlineFilePath; }
            set { Set(ref _offlineFilePath, value); }
        }
        #endregion

        #region Constructor
        public UpdateSoftwareViewModel()
        {
            // Online is the default mode; the offline branch runs only when IsOnline is set to
            // false.
            IsOnline = true;
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            // The executing assembly's file version is sent to the service, which decides whether
            // an update is available.
            SoftwareVersion = fileVersionInfo.FileVersion;
            updateFile = updateFolder + "\\update.zip";
           
            UpdateCommand = new FrooshgahRelayCommand(UpdateSoftwareAction);
            GetOfflineFileCommand = new FrooshgahRelayCommand(GetOfflineFileAction);
        }
        #endregion

        #region Commands
        public FrooshgahRelayCommand GetOfflineFileCommand { set; get; }
        private void GetOfflineFileAction(object obj)
        {
            var dialog = new OpenFileDialog();
            dialog.Filter = "Zip files|*.zip";
            // Cancelling the dialog leaves the earlier OfflineFilePath unchanged.
            if (dialog.ShowDialog() == true)
            {
                OfflineFilePath = dialog.FileName;
            }
        }

        public FrooshgahRelayCommand UpdateCommand { set; get; }
        private void UpdateSoftwareAction(object obj)
        {
            // The manual command checks optional updates as well as forced ones and shows every
            // message.
            Update(false, false);
        }
        #endregion

        #region Main
        /// <summary>
        /// forceOnly limits the check to forced updates, and silent hides the no-connection and
        /// up-to-date messages. The state codes are -1 for an error, 1 for nothing to install, 2
        /// for a downloaded package and 3 for needing administrator rights.
        /// </summary>
        public async void Update(bool forceOnly, bool silent)
        {
            // Must run first, because the download opens update.zip with FileMode.CreateNew, which
            // throws if an old file is still there; its return value is not checked here.
            CreateUpdateFolder();
            BusyContent = "سیستم در حال بروزرسانی است";
            IsBusy = true;
            var updateDone = false;
            if(IsOnline)
            {
                // Task.Run keeps the download off the UI thread, and the !forceOnly argument
                // becomes checkOptionalUpdates.
                var state = await Task.Run(()=>AsyncOnlineUpdate(!forceOnly));
                if(state == -1)
                {
                    if(!silent)
                        PersianRadWindow.Error("ارتباط با سرور برقرار نشد لطفا ارتباط با اینترنت را چک کنید");
                       
                    updateDone = false;
                }
                else if(state == 1)
                {
                    if (!silent)
                        PersianRadWindow.Message("آخرین نگارش نصب است");

                    updateDone = false;
                }
                else if(state == 2)
                {
                    updateDone = true;
                }
                else if(state == 3)
                {
                    // An update exists but the process is not elevated, so the program restarts as
                    // administrator and this method ends here.
                    RunApplicationAsAdmin(true);
                    return;
                }
            }
            else
            {
                // The folder can only be missing here if CreateUpdateFolder failed. The program
                // then restarts elevated, and the user has to start the update again.
                if (!Directory.Exists(updateFolder))
                {
                    RunApplicationAsAdmin(false);
                    return;
                }

                // With no file chosen or a path that no longer exists, updateDone stays false and
                // nothing more happens.
                if (File.Exists(OfflineFilePath))
                {
                    File.Copy(OfflineFilePath, updateFile, true);
                    updateDone = true;
                }
            }

            IsBusy = false;

            if (updateDone)
            {
                // The report folder and everything in it are removed before installing.
                if (Directory.Exists(Service.FactorService.ReportFolder))
                    Directory.Delete(Service.FactorService.ReportFolder, true);

                UpdateUpdater();
                RunUpdateInstaller();
            }
        }

        private void UpdateUpdater()
        {
            if(File.Exists(updateFile))
            {
                using (ZipArchive archive = new ZipArchive(File.Open(updateFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    foreach(var item in archive.Entries)
                    {
                        // The entry's full name is converted to a Windows-style relative path, for
                        // example "bin/UpdateInstaller.exe" becomes "bin\UpdateInstaller.exe".
                        var path = item.ToString().Trim('/').Replace('/', '\\');
                        var current = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                        // Only the first matching entry is extracted, overwriting the existing
                        // installer, so the new installer applies the rest of the package.
                        if (path.Contains("UpdateInstaller.exe") && Path.HasExtension(current + "\\" + path))
                        {
                            var dir = Path.GetDirectoryName(current + "\\" + path);
                            // GetDirectoryName returns null for a root path; the loop then stops
                            // without extracting anything.
                            if(dir == null)
                                break;
                            Directory.CreateDirectory(dir);
                            item.ExtractToFile(current + "\\" + path, true);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Logs the error and returns false on failure, leaving the folder and any old zip as they
        /// were.
        /// </summary>
        private bool CreateUpdateFolder()
        {
            try
            {
                if (!Directory.Exists(updateFolder))
                    Directory.CreateDirectory(updateFolder);

                if (File.Exists(updateFile))
                    File.Delete(updateFile);
            }
            catch(Exception ex)
            {
                LogManager.Instance.LogError(new LogData(LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_UpdateSoftwareViewModel), MethodInfo.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                return false;
            }
            return true;
        }

        public static void RunApplicationAsAdmin(bool isOnline)
        {
            // Already elevated: no message and no restart.
            if (!PublicFunctions.IsAdministrator())
            {
                if(isOnline)
                    PersianRadWindow.Message("برنامه برای بروزرسانی نیاز به دسترسی مدیرسیستم دارد" + Environment.NewLine + "لذا برنامه بسته و مجددا اجرا خواهد شد");
                else
                    PersianRadWindow.Message("برنامه برای بروزرسانی نیاز به دسترسی مدیرسیستم دارد" + Environment.NewLine + "لذا برنامه بسته و مجددا اجرا خواهد شد" + Environment.NewLine + "بعد از باز شدن برنامه مجددا اقدام به بروزرسانی نمایید");

                var command = "";
                // An online restart passes "OptionalUpdate"; an offline restart passes an empty
                // argument.
                if (isOnline)
                    command = "OptionalUpdate";
                PublicFunctions.RunAsAdministrator(command);
            }
        }

        private void RunUpdateInstaller()
        {
            PersianRadWindow.Message("برای نصب بسته بروزرسانی، برنامه بسته و مجددا اجرا خواهد شد");
            Process proc = new Process();
            proc.StartInfo.FileName = "UpdateInstaller.exe";
            // Both paths are quoted so that paths containing spaces stay single arguments: first
            // the running executable, then the absolute path of the zip.
            proc.StartInfo.Arguments = "\"" + Process.GetCurrentProcess().MainModule.FileName + "\" " + "\"" + Path.GetFullPath(updateFile) + "\"";
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            proc.Start();

            // The app exits right after the installer starts, so the installer can replace the
            // program files.
            App.Current.Shutdown();
        }
        #endregion

        #region service
        public static EndpointAddress serverEndpoint = new EndpointAddress("http://updates.example:81/UpdateService.svc/serve");
        public int AsyncOnlineUpdate(bool checkOptionalUpdates)
        {
            try
            {
                BasicHttpBinding bind = new BasicHttpBinding();
                bind.MessageEncoding = WSMessageEncoding.Mtom;
                // Raises the receive limit far above the binding default so a large MTOM-streamed
                // package is accepted.
                bind.MaxReceivedMessageSize = 2147217728;

                var client = new UpdateServiceClient(bind, serverEndpoint);

                long fileLength = 0; //0 => nothing to update
                Stream stream = null;
                var lockId = SoftwareLock.GetSavedLockId();
                // Forced updates are checked first; the optional check runs only when none is
                // forced and checkOptionalUpdates is true.
                client.DownloadForceUpdate(lockId, SoftwareVersion, out fileLength, out stream);
                if (fileLength == 0)
                {
                    if (checkOptionalUpdates)
                        client.DownloadOptionalUpdate(lockId, SoftwareVersion, out fileLength, out stream);
                    if (fileLength == 0)
                        return 1;
                }

                // Rights are checked only after an update is known to exist, so state 3 always
                // means there is something to install; the download is then done again after the
                // elevated restart.
                if (!PublicFunctions.IsAdministrator())
                {
                    return 3;
                }

                // CreateNew throws if the file already exists; the exception is caught below and
                // becomes -1.
                using (FileStream writeStream = new FileStream(updateFile, FileMode.CreateNew, FileAccess.Write))
                {
                    int Length = 2048;
                    Byte[] buffer = new Byte[Length];
                    // Copies in 2048-byte chunks until Read returns 0 at the end of the stream.
                    int bytesRead = stream.Read(buffer, 0, Length);

                    while (bytesRead > 0)
                    {
                        writeStream.Write(buffer, 0, bytesRead);
                        bytesRead = stream.Read(buffer, 0, Length);
                    }
                    writeStream.Close();
                }
                stream.Dispose();
                client.Close();
                return 2;
            }
            catch (Exception ex)
            {
                // Any failure, whether connection, service or file I/O, is logged and reported as
                // -1.
                LogManager.Instance.LogError(new LogData(LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_UpdateSoftwareViewModel), MethodInfo.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
            }
            return -1;
        }

        

        #endregion

    }
}
