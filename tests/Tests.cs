/*
 * xUnit tests that drive the plug-in through the Host class against the folder-backed Dropbox
 * stub. Each test gets a fresh temp folder for preferences and the Dropbox root, a saved token
 * with prompting off, and a 3 MiB shot.png opened as the shared document. It reads what the host
 * was told from the captured console. Tests run one at a time because they share static
 * preferences, environment variables and the console.
 */
using Dropbox;
using SNAGITLib;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;
using R = Dropbox.Properties.Resources;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CDropboxTests : Host, ISnagitStatusReporterOutput
{
    readonly string _dir = Directory.CreateDirectory(Path.GetTempPath() + Guid.NewGuid()).FullName;
    readonly StringWriter _out = new StringWriter();
    readonly dynamic _plugin;
    bool _cancel;

    public CDropboxTests()
    {
        Environment.SetEnvironmentVariable("DROPBOX_ROOT", _dir + "/box");
        Environment.SetEnvironmentVariable("DROPBOX_QUOTA", null);
        Console.SetOut(_out);
        _plugin = Load(_dir);
        PreferencesManager.Preferences = new Preferences { AccessToken = "t", PromptForSettings = false };
        PreferencesManager.Write();
        // 3 << 20 bytes is 3 MiB, so the upload takes three chunks and reports progress three
        // times.
        File.WriteAllBytes(_dir + "/shot.png", new byte[3 << 20]);
        Open(_dir + "/shot.png");
    }

    /// <summary>
    /// Reimplementing the interface routes the plug-in's progress reports here instead of to Host's
    /// print; with _cancel set, the first report cancels the output.
    /// </summary>
    void ISnagitStatusReporterOutput.ReportProgress(int percent)
    {
        if (_cancel)
            _plugin.CancelOutput();
    }

    /// <summary>
    /// Dismisses the next message box with answer: the timer ticks on the UI thread while the modal
    /// box runs its own message loop, and finds the box by its form type name.
    /// </summary>
    static void Answer(DialogResult answer)
    {
        var timer = new Timer { Enabled = true };
        timer.Tick += (s, e) =>
        {
            var box = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
            if (box != null)
            {
                box.DialogResult = answer;
                timer.Dispose();
            }
        };
    }

    [Fact]
    public void MenuHasTheThreeItems()
    {
        var items = XElement.Parse((string)_plugin.GetOutputMenuData()).Elements("menuitem").Select(i => i.Attribute("id").Value + i.Attribute("label").Value);
        Assert.Equal(new[] { "1" + R.UploadingWindowTitle, "2" + R.MenuItemAccount, "3" + R.MenuItemOptions }, items);
    }

    [Fact]
    public void OutputStoresUnderDocumentNameOrCreationTime()
    {
        _plugin.Output();
        Assert.True(File.Exists(_dir + "/box/TechSmith/shot.png"));
        Assert.Contains("succeeded: True", _out.ToString());
        // After success the uploaded temp copy is gone.
        Assert.False(File.Exists(SharedDocumentFile));
        Open(_dir + "/shot.png");
        DocumentPath = null;
        // Without DocumentPath the expected name is the shared file's creation time.
        var name = File.GetCreationTime(SharedDocumentFile).ToString("yyyy-MM-dd_HH-mm-ss");
        _plugin.Output();
        Assert.True(File.Exists(_dir + $"/box/TechSmith/{name}.png"));
    }

    [Fact]
    public void CancelStoresNothing()
    {
        _cancel = true;
        _plugin.Output();
        Assert.False(Directory.Exists(_dir + "/box/TechSmith"));
    }

    [Fact]
    public void FullAccountIsRefused()
    {
        Environment.SetEnvironmentVariable("DROPBOX_QUOTA", "0");
        Answer(DialogResult.OK);
        _plugin.Output();
        Assert.False(Directory.Exists(_dir + "/box/TechSmith"));
    }

    [Fact]
    public void ExistingNameAsksForAnother()
    {
        // The first Output stores shot.png, so a second upload under that name meets the finish
        // conflict.
        _plugin.Output();
        Open(_dir + "/shot.png");
        var uploader = new Uploader();
        Answer(DialogResult.Yes);
        uploader.BeginUpload(SharedDocumentFile, "shot", new Dropbox.Api.DropboxClient("t"), false);
        Assert.Equal(Uploader.UploaderReturn.RetryUploadSettings, uploader.Result);
    }

    [Fact]
    public void SettingsSaveChangesThePreferencesDoOutputReads()
    {
        // Held before Save, which writes into this same object; Read then replaces it from the
        // file.
        var preferences = PreferencesManager.Preferences;
        new DropboxUploadSettingsVm(true, null, "name") { Folder = "/f" }.Save();
        Assert.Equal("name", preferences.FileName);
        PreferencesManager.Read();
        Assert.Equal("name /f", PreferencesManager.Preferences.FileName + " " + PreferencesManager.Preferences.Folder);
    }

    [Fact]
    public void DeleteConditionallyDeletesOnlyTempFilesWhenAsked()
    {
        var kept = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "/kept.png";
        File.WriteAllText(kept, "");
        // Neither call deletes: kept.png is outside the temp folder, and for the temp file
        // deletion is not asked.
        CDropbox.DeleteConditionally(true, kept);
        CDropbox.DeleteConditionally(false, SharedDocumentFile);
        Assert.True(File.Exists(kept) && File.Exists(SharedDocumentFile));
        File.Delete(kept);
    }

    [Fact]
    public void DoRequestReturnsFalseOnAFailingCall()
    {
        Assert.False(RequestManager.DoRequest(() => throw new Exception("down")));
        Assert.Equal("down", RequestManager.LastError);
    }
}
