/*
 * View model for the upload settings dialog: it starts from the file name passed in, the saved
 * folder and prompt flag, and the account's folders. Save writes the edited values into the shared
 * Preferences object and to disk. Error shows the message of the last failed request, such as the
 * folder listing.
 */
using Dropbox.Api;

namespace Dropbox
{
    public class DropboxUploadSettingsVm : TechSmith.WPF.ISaveable
    {
        public DropboxUploadSettingsVm(bool promptForFileName, DropboxClient client, string fileName)
        {
            FileName = fileName;
            Folder = PreferencesManager.Preferences.Folder;
            PromptForSettings = PreferencesManager.Preferences.PromptForSettings;
            Folders = DropboxFolderManager.Instance.GetFolders();
        }

        public string FileName { get; set; }
        public string Folder { get; set; }
        public string[] Folders { get; }
        public bool PromptForSettings { get; set; }
        public string Error => RequestManager.LastError;

        public void Save()
        {
            var preferences = PreferencesManager.Preferences;
            preferences.FileName = FileName;
            preferences.Folder = Folder;
            preferences.PromptForSettings = PromptForSettings;
            PreferencesManager.Write();
        }
    }
}
