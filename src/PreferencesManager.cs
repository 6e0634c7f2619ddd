/*
 * Holds the plug-in's settings in one static Preferences object, saved as Preferences.xml in
 * Directory through XmlSerializer; Directory must be set before Read or Write. Read swaps in a new
 * object, with defaults if no file exists, so references taken earlier no longer see later
 * changes. Write creates the folder when needed and overwrites the file.
 */
using System.IO;
using System.Xml.Serialization;

namespace Dropbox
{
    public class Preferences
    {
        public string AccessToken { get; set; }
        public string FileName { get; set; } = "";
        public bool PromptForSettings { get; set; } = true;
        public string Folder { get; set; } = "/" + CDropbox.TechSmithFolderName;
    }

    public static class PreferencesManager
    {
        static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Preferences));

        public static string Directory { get; set; }
        public static Preferences Preferences { get; set; } = new Preferences();
        static string FilePath => Path.Combine(Directory, "Preferences.xml");

        public static void Read()
        {
            if (!File.Exists(FilePath))
                Preferences = new Preferences();
            else using (var stream = File.OpenRead(FilePath))
                Preferences = (Preferences)Serializer.Deserialize(stream);
        }

        public static void Write()
        {
            System.IO.Directory.CreateDirectory(Directory);
            using (var stream = File.Create(FilePath))
                Serializer.Serialize(stream, Preferences);
        }
    }
}
