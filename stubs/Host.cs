// Stand-in for the capture host. Host.exe [FILE [ID...]]: FILE is copied to a GUID-named temp file, the shared
// document; an ID is a menu item or "toast", a click on the notification; no ID: Output.
using SNAGITLib;
using System;
using System.IO;
using System.Linq;

public class Host : ISnagIt, ISnagIt2, ISnagItDocument2, ISnagItAsyncOutput, ISnagitStatusReporterOutput
{
    /// <summary>
    /// A fixed zero rather than a window handle.
    /// </summary>
    public int TopLevelHWnd => 0;
    public object SelectedDocument => this;
    public string SharedDocumentFile { get; set; }
    public string DocumentPath { get; set; }
    public bool IsFromEditor => true;
    public void OutputComplete(bool succeeded) => Console.WriteLine("output succeeded: " + succeeded);
    public void ReportProgress(int percent) => Console.WriteLine("progress " + percent);

    public void Open(string file)
    {
        DocumentPath = Path.GetFullPath(file);
        File.Copy(file, SharedDocumentFile = Path.GetTempPath() + Guid.NewGuid() + Path.GetExtension(file));
    }

    public dynamic Load(string preferencesDir)
    {
        dynamic plugin = Activator.CreateInstance(Type.GetType("Dropbox.CDropbox, Dropbox", true));
        plugin.SetComponentCategoryPreferences(new SnagItOutputPreferences { PackageDir = AppDomain.CurrentDomain.BaseDirectory, PreferencesDir = preferencesDir });
        plugin.InitializeComponent(this, null, componentInitializeType.initializeTypeNormal);
        return plugin;
    }

    [STAThread]
    static void Main(string[] args)
    {
        var host = new Host();
        if (args.Length > 0)
            host.Open(args[0]);
        var plugin = host.Load(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/DropboxOutput");
        Console.WriteLine(plugin.GetOutputMenuData());
        foreach (var id in args.Skip(1))
            if (id == "toast")
                plugin.ToasterClicked();
            else
                plugin.SelectOutputMenuItem(id);
        if (args.Length < 2)
            plugin.Output();
        plugin.TerminateComponent(componentTerminateType.terminateTypeNormal);
    }
}
