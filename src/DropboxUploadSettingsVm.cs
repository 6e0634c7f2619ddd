using Dropbox.Api;
using System;
using System.ComponentModel;
using System.Linq;

namespace Dropbox
{
    /// <summary>Save writes into PreferencesManager.Preferences itself, the object that DoOutput keeps.</summary>
    [TypeConverter(typeof(Converter))]
    public class DropboxUploadSettingsVm : TechSmith.WPF.ISaveable
    {
        readonly bool _promptForFileName;

        public DropboxUploadSettingsVm(bool promptForFileName, DropboxClient client, string fileName)
        {
            _promptForFileName = promptForFileName;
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

        // Offers the file name only when prompting for it.
        class Converter : TypeConverter
        {
            public override bool GetPropertiesSupported(ITypeDescriptorContext context) => true;
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) =>
                new PropertyDescriptorCollection(TypeDescriptor.GetProperties(value, attributes, true).Cast<PropertyDescriptor>()
                    .Where(p => p.Name != nameof(FileName) || ((DropboxUploadSettingsVm)value)._promptForFileName).ToArray());
        }
    }
}
