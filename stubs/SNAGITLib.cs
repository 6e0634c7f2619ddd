// Stand-in for the host's COM interop: the members that the plug-in and the host stand-in use.
namespace SNAGITLib
{
    public interface IComponent { }
    public enum componentInitializeType { initializeTypeNormal }
    public enum componentTerminateType { terminateTypeNormal }
    public class SnagItOutputPreferences { public string PackageDir, PreferencesDir; }

    public interface IComponentInitialize { void InitializeComponent(object obj, IComponent component, componentInitializeType type); }
    public interface IComponentTerminate { void TerminateComponent(componentTerminateType termType); }
    public interface IComponentWantsCategoryPreferences { void SetComponentCategoryPreferences(SnagItOutputPreferences prefs); }
    public interface IOutput { void Output(); }
    public interface IOutput2 { void CancelOutput(); void ToasterClicked(); }
    public interface IOutputMenu { string GetOutputMenuData(); void SelectOutputMenuItem(string id); }
    public interface IPackageOptionsUI { void ShowPackageOptionsUI(); }
    public interface IPackageSetup { void Install(); void Uninstall(); }

    public interface ISnagIt { int TopLevelHWnd { get; } object SelectedDocument { get; } string SharedDocumentFile { get; } }
    public interface ISnagIt2 { bool IsFromEditor { get; } }
    public interface ISnagItDocument2 { string DocumentPath { get; } }
    public interface ISnagItAsyncOutput { void OutputComplete(bool succeeded); }
    public interface ISnagitStatusReporterOutput { void ReportProgress(int percent); }
}
