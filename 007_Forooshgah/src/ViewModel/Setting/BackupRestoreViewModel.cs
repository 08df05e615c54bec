/*
 * Backs up and restores the SQL Server database named in DatabaseHelper.ConnectionString, using
 * .bak files in the Backup folder under the program's base directory. Both actions build their
 * database tool through DatabaseUtils, which reads the server, credentials and database name from
 * that connection string. Both report their outcome in a message window and never rethrow.
 * BackupAction can also run silently and returns the new file's path.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using Commons.Database;
using Forooshgah.Helper;
using Forooshgah.UIModel;

namespace Forooshgah.ViewModel.Setting
{
    /// <summary>
    /// Backup and restore of the program's SQL Server database, into and from files of the
    /// Backup folder beside the program.
    /// </summary>
    public class BackupRestoreViewModel : ViewModel
    {
        public BackupRestoreViewModel()
        {
            BackupCommand = new FrooshgahRelayCommand(obj => BackupAction(true));
            RestoreCommand = new FrooshgahRelayCommand(obj => RestoreAction());
        }

        public override bool HasPermission => PermissionHandler.HasPermission(Permissions.BackupRestore);

        /// <summary>
        /// Resolved from the application base directory, not the working directory.
        /// </summary>
        public static string BackupFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Backup");

        public FrooshgahRelayCommand BackupCommand { get; set; }
        public FrooshgahRelayCommand RestoreCommand { get; set; }

        string _restoreFile;
        public string RestoreFile { get => _restoreFile; set => Set(ref _restoreFile, value); }

        /// <summary>
        /// Connects to "master" instead of the program's own database, so this connection does not
        /// hold that database while it is backed up or restored. The out parameter returns the
        /// InitialCatalog name that the caller acts on.
        /// </summary>
        static DatabaseUtils DatabaseUtils(out string database)
        {
            var builder = new SqlConnectionStringBuilder(DatabaseHelper.ConnectionString);
            database = builder.InitialCatalog;
            var utils = new DatabaseUtils(builder.DataSource, "master");
            // Windows authentication needs no credentials; only SQL logins copy the user and
            // password.
            if (!builder.IntegratedSecurity)
            {
                utils.User = builder.UserID;
                utils.Password = builder.Password;
            }
            return utils;
        }

        /// <summary>Backs the database up into a new dated file; gives its path, null on failure.</summary>
        public string BackupAction(bool showMessage)
        {
            try
            {
                // Creates the folder if it is missing; nothing happens when it already exists.
                Directory.CreateDirectory(BackupFolder);
                var utils = DatabaseUtils(out var database);
                // The timestamp in the name, to the second, keeps each backup in its own file, and
                // the names sort by time.
                var file = Path.Combine(BackupFolder, $"{database}_{DateTime.Now:yyyyMMdd_HHmmss}.bak");
                utils.BackupDatabase(database, file);
                if (showMessage)
                    PersianRadWindow.Message("نسخه پشتیبان در مسیر " + file + " ذخیره شد");
                return file;
            }
            catch (Exception ex)
            {
                PersianRadWindow.Error("تهیه نسخه پشتیبان انجام نشد" + Environment.NewLine + ex.Message);
                // Null tells callers that the backup failed; the error has already been shown.
                return null;
            }
        }

        void RestoreAction()
        {
            // Checked before asking for confirmation, so a missing file never reaches the server.
            if (string.IsNullOrEmpty(RestoreFile) || !File.Exists(RestoreFile))
            {
                PersianRadWindow.Error("فایل پشتیبان یافت نشد");
                return;
            }
            // Restoring overwrites the current data, so the user must agree first.
            if (!PersianRadWindow.Confirm("اطلاعات فعلی با نسخه پشتیبان جایگزین می شود. ادامه می دهید؟"))
                return;
            try
            {
                var utils = DatabaseUtils(out var database);
                utils.RestoreBackup(database, RestoreFile, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"));
                PersianRadWindow.Message("بازیابی اطلاعات با موفقیت انجام شد");
            }
            catch (Exception ex)
            {
                PersianRadWindow.Error("بازیابی اطلاعات انجام نشد" + Environment.NewLine + ex.Message);
            }
        }
    }
}
