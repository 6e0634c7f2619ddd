/*
 * Connects a Snagit output component to Dropbox. The host calls it through COM interfaces to
 * initialize it, pass preference folders, build a menu and start output. An output run takes the
 * host's shared document and checks its size, the network connection, sign-in and free space. It
 * may then show the upload settings dialog before handing the file to an Uploader, repeating until
 * the upload reports Done. Static fields hold the host, its window, the UI dispatcher, the current
 * uploader and the open settings window, so InitializeComponent must run before any output.
 */
using Dropbox.Api;
using Dropbox.Api.Users;
using Microsoft.WindowsAPICodePack.Taskbar;
using SNAGITLib;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Dropbox
{
    [
    ComVisible(true),
    Guid("F7CA46A9-ACA5-45A6-967E-03FF5A282D01"),
    ClassInterface(ClassInterfaceType.None)
    ]
    public class CDropbox : MarshalByRefObject, IComponentInitialize, IComponentTerminate, IOutput2, IOutput, IOutputMenu, IPackageOptionsUI, IComponentWantsCategoryPreferences
    {
        public const string TechSmithFolderName = "TechSmith";

        /// <summary>
        /// Host object stored by InitializeComponent and read by DoOutput and GetUploadFileName.
        /// </summary>
        static ISnagIt _snagit;
        public static CommonUtilAssembly.Win32HWndWrapper SnagitWindow;
        public static System.Windows.Threading.Dispatcher UIThreadDispatcher;
        public static Uploader _uploader;

        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int Description, int ReservedValue);
        
        public static string PackageDirectory { get; private set; }

        [ComVisible(true)]
        public void InitializeComponent(object obj, SNAGITLib.IComponent component, componentInitializeType type)
        {
            _snagit = obj as ISnagIt;
            SnagitWindow = new CommonUtilAssembly.Win32HWndWrapper(new IntPtr(_snagit.TopLevelHWnd));
            UIThreadDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            AsyncHelper.SetThreadCultureInfo();
            
        }

        [ComVisible(true)]
        public void TerminateComponent(componentTerminateType termType)
        {
        }

        [ComVisible(true)]
        public string GetOutputMenuData()
        {
            // The ids here must match the cases in SelectOutputMenuItem.
            return $"<menu> <menuitem label=\"{Properties.Resources.UploadingWindowTitle}\" id=\"1\" />" +
                $"<menuseparator />" +
                $" <menuitem label=\"{Properties.Resources.MenuItemAccount}\" id=\"2\" />" +
                $" <menuitem label=\"{Properties.Resources.MenuItemOptions}\" id=\"3\" />" +
                $"</menu>";
        }

        [ComVisible(true)]
        public void SelectOutputMenuItem(string id)
        {
            // An unknown id falls through the switch and does nothing.
            switch (id)
            {
                case "1": DoOutput(); break;
                case "2": ShowAccountForm(); break;
                case "3": ShowPackageOptionsUI(); break;
            }
        }

        [ComVisible(true)]
        public void ShowPackageOptionsUI()
        {
            DropboxClient client;
            // The settings dialog opens only after sign-in succeeds, because it needs a live
            // client.
            if (AuthenticateIfNecessary(out client))
                ShowUploadSettingsDialog(promptForFileName: false, client: client);
        }

        [ComVisible(true)]
        public void SetComponentCategoryPreferences(SnagItOutputPreferences prefs)
        {
            PackageDirectory = prefs.PackageDir;
            PreferencesManager.Directory = prefs.PreferencesDir;
        }

        [ComVisible(true)]
        public void Output()
        {
            DoOutput();
        }

        [ComVisible(true)]
        public void CancelOutput()
        {
            _uploader.CancelUpload();
        }

        [ComVisible(true)]
        public void ToasterClicked()
        {
            Uploader.ToasterClicked();
        }

        void DoOutput()
        {
            DropboxClient client;
            bool isVideo = CommonUtilAssembly.FilePathHelper.IsVideo(_snagit);
            bool isImage = CommonUtilAssembly.FilePathHelper.IsImage(_snagit);
            // Image and video flags come from the host before the path is known. A GIF is later
            // forced to count as an image.
            string fileFullPath = CommonUtilAssembly.FilePathHelper.GetFilePathOfSharedDocument(_snagit);

            if (string.IsNullOrEmpty(fileFullPath))
            {
                MessageBox.Show(Properties.Resources.ErrorNoFilePath, Properties.Resources.UploadingWindowTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // A GIF is treated as an image, not a video. It is then eligible for temp-file
            // deletion and uploaded with isVideo false.
            if (System.IO.Path.GetExtension(fileFullPath).ToLower() == ".gif")
            {
                isImage = true;
                isVideo = false;
            }

            var fileInfo = new FileInfo(fileFullPath);
            // The limit is 10 × 1024³ bytes, that is 10 GiB.
            if (fileInfo.Length > 10737418240)
            {
                // Each early exit from here on goes through DeleteConditionally. Only image
                // captures in a temp location are removed; videos are kept.
                DeleteConditionally(isImage, fileFullPath);
                MessageBox.Show(Properties.Resources.ErrorFileTooLarge, Properties.Resources.UploadingWindowTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Keeps asking until a connection appears or the user picks anything other than Retry.
            while (!isConnectedToInternet())
            {
                if (MessageBox.Show(Properties.Resources.ErrorCommunicatingNoInternet, Properties.Resources.ErrorDropboxCommunicatingHeader, MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) != DialogResult.Retry)
                {
                    DeleteConditionally(isImage, fileFullPath);
                    return;
                }
            }

            if (!AuthenticateIfNecessary(out client))
            {
                DeleteConditionally(isImage, fileFullPath);
                return;
            }

            var fileName = GetUploadFileName(fileFullPath);
            var preferences = PreferencesManager.Preferences;

            if (preferences.PromptForSettings)
            {
                if (!ShowUploadSettingsDialog(promptForFileName: true, client: client, fileName: fileName))
                {
                    DeleteConditionally(isImage, fileFullPath);
                    return;
                }
                // An empty name from preferences is replaced by the default resource name, so the
                // upload never gets a blank file name.
                fileName = preferences.FileName == "" ? Properties.Resources.DefaultEmptyFileName : preferences.FileName;
            }

            SpaceUsage userInfo = null;
            // .Result blocks until the space query finishes. A false return from DoRequest counts
            // as a failed request.
            if (!RequestManager.DoRequest(() => { userInfo = client.Users.GetSpaceUsageAsync().Result; }))
            {
                DeleteConditionally(isImage, fileFullPath);
                MessageBox.Show(Properties.Resources.ErrorDropboxCommunicatingBody, Properties.Resources.ErrorDropboxCommunicatingHeader, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The quota comes from either the individual or the team allocation. For example, Used
            // 2 GB with 2 GB allocated stops the upload here.
            ulong allocated = userInfo.Allocation.IsIndividual ? userInfo.Allocation.AsIndividual.Value.Allocated : userInfo.Allocation.AsTeam.Value.Allocated;

            if (userInfo.Used >= allocated)
            {
                DeleteConditionally(isImage, fileFullPath);
                MessageBox.Show(Properties.Resources.ErrorDropboxNoSpace, Properties.Resources.ErrorFormTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            _uploader = new Uploader();
            _uploader.SetAsyncOutput(_snagit as ISnagItAsyncOutput);
            // The status reporter is told the capture came from the editor only when the host
            // implements ISnagIt2 and reports IsFromEditor.
            _uploader.SetStatusReporter(_snagit as ISnagitStatusReporterOutput, _snagit is ISnagIt2 snagIt2 && snagIt2.IsFromEditor);
            Uploader.UploaderReturn result = Uploader.UploaderReturn.None;
            // Each pass starts an upload and reads its result. RetryUploadSettings reopens the
            // settings dialog with the current name, and cancelling that dialog abandons the
            // upload.
            while (result != Uploader.UploaderReturn.Done)
            {
                _uploader.BeginUpload(fileFullPath, fileName, client, isVideo);
                result = _uploader.Result;
                if (result == Uploader.UploaderReturn.RetryUploadSettings)
                {
                    if (!ShowUploadSettingsDialog(true, client, fileName))
                    {
                        DeleteConditionally(isImage, fileFullPath);
                        return;
                    }
                    fileName = preferences.FileName == "" ? Properties.Resources.DefaultEmptyFileName : preferences.FileName;
                }
            }
        }
        public static TechSmith.WPF.UploadSettingsDialog UploadSettingsWindow { get; private set; }
        /// <summary>
        /// ShowDialog blocks until the window closes. The Closed handler therefore sets result
        /// before it is returned and clears UploadSettingsWindow, so HasOpenWindow reports false
        /// afterwards.
        /// </summary>
        static bool ShowUploadSettingsDialog(bool promptForFileName, DropboxClient client, string fileName = "")
        {
            bool result = false;
            RequestManager.Reset();
            UploadSettingsWindow = new TechSmith.WPF.UploadSettingsDialog(new DropboxUploadSettingsVm(promptForFileName, client, fileName));
            UploadSettingsWindow.Closed += (s, a) =>
            {
                result = UploadSettingsWindow.DialogResult == true;
                UploadSettingsWindow = null;
            }; 
            UploadSettingsWindow.ShowDialog();
            return result;
        }

        static void ShowAccountForm()
        {
            var form = new AccountForm();
            DialogResult result = DialogResult.Retry;
            // Reshows the account form until it returns Cancel; any other result opens it again.
            while (result != DialogResult.Cancel)
            {
                result = form.ShowDialog(SnagitWindow);
            }
        }

        /// <summary>
        /// Preferences are reread before each sign-in check. On a failed login the client is null
        /// and false is returned. Otherwise the folder manager is initialized with the client
        /// before returning.
        /// </summary>
        public static bool AuthenticateIfNecessary(out DropboxClient client)
        {
            PreferencesManager.Read();

            var helper = new OAuthHelper();
            if (!helper.IsAuthenticated)
            {
                if (!helper.Login())
                {
                    client = null;
                    return false;
                }
            }
            client = helper.Client;
            DropboxFolderManager.Instance.Initialize(client);
            return helper.IsAuthenticated;
        }

        public static void DeleteConditionally(bool condition, string filePath)
        {
            // Both conditions must hold, so a file outside the temp location is never deleted.
            if (condition && CommonUtilAssembly.FilePathHelper.IsTempFile(filePath))
            {
                File.Delete(filePath);
            }
        }

        public static bool HasOpenWindow()
        {
            return UploadSettingsWindow != null;
        }
        public static void CloseAllWindows()
        {
            // Close runs on the window's own dispatcher thread. The null-conditional skips the
            // call when no window is open.
            UploadSettingsWindow?.Dispatcher.Invoke(() =>
            {
                UploadSettingsWindow.Close();
            });
        }

        // Perhaps not required for our SnagIt version, but do this just in case
        private bool isConnectedToInternet()
        {
            int Desc;
            // The connection-description flags are discarded, and the reserved argument must be 0.
            return InternetGetConnectedState(out Desc, 0);
        }

        static string GetUploadFileName(string filePath)
        {
            // The host document's own path, when present, is preferred over the shared temp copy
            // for naming.
            var doc = _snagit.SelectedDocument as ISnagItDocument2;
            if (doc != null && !string.IsNullOrEmpty(doc.DocumentPath))
                filePath = doc.DocumentPath;

            Guid guid;
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            // GetDirectoryName drops the trailing separator while GetTempPath keeps it, hence the
            // appended backslash.
            var isInTempFolder = Path.GetDirectoryName(filePath) + "\\" == Path.GetTempPath();

            // A GUID-style or temp-folder name is replaced by the file's creation time, formatted
            // as year-month-day_hour-minute-second.
            if (Guid.TryParse(fileName, out guid) || isInTempFolder)
            {
                var info = new FileInfo(filePath);
                fileName = info.CreationTime.ToString(@"yyyy'-'MM'-'dd'_'HH'-'mm'-'ss");
            }
            return fileName;
        }
    }
}
