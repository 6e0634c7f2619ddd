/*
 * Uploads one file to Dropbox through an upload session in 1 MiB chunks while a modal progress
 * window is shown, then makes a shared link that a notification click opens. BeginUpload starts
 * the worker once the window is shown. The worker closes the window in every case, and BeginUpload
 * then reads the worker's outcome to set Result and tell the host.
 */
using Dropbox.Api;
using Dropbox.Api.Files;
using SNAGITLib;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Dropbox
{
    public class Uploader
    {
        public enum UploaderReturn { None, Done, Retry, RetryUploadSettings }

        const int ChunkSize = 1 << 20;

        static string _link;
        ISnagItAsyncOutput _asyncOutput;
        ISnagitStatusReporterOutput _statusReporter;
        ProgressBar _form;
        volatile bool _cancel;

        public UploaderReturn Result { get; private set; }

        public void SetAsyncOutput(ISnagItAsyncOutput asyncOutput) => _asyncOutput = asyncOutput;

        public void SetStatusReporter(ISnagitStatusReporterOutput statusReporter, bool isFromEditor) => _statusReporter = isFromEditor ? statusReporter : null;

        public void CancelUpload() => _cancel = true;

        public void BeginUpload(string filePath, string fileName, DropboxClient client, bool isVideo)
        {
            // Example: folder /Shots, name shot and file /tmp/a.png give /Shots/shot.png.
            string path = PreferencesManager.Preferences.Folder + "/" + fileName + Path.GetExtension(filePath);
            Task<bool> upload = null;
            _cancel = false;
            _form = new ProgressBar();
            _form.Cancel.Click += (s, e) => CancelUpload();
            _form.Shown += (s, e) => upload = Task.Run(() => Upload(filePath, path, client));
            _form.ShowDialog(CDropbox.SnagitWindow);

            // Done stays for success, a cancel and any error the user won't retry; the host hears
            // false unless the upload succeeded.
            Result = UploaderReturn.Done;
            try
            {
                // Result waits and rethrows a worker exception inside an AggregateException.
                if (upload.Result)
                {
                    _asyncOutput?.OutputComplete(true);
                    CDropbox.DeleteConditionally(!isVideo, filePath);
                    return;
                }
            }
            catch (AggregateException e) when (e.GetBaseException() is ApiException<UploadSessionFinishError>)
            {
                if (MessageBox.Show(Properties.Resources.ErrorFileExists, Properties.Resources.UploadingWindowTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    Result = UploaderReturn.RetryUploadSettings;
            }
            catch (AggregateException)
            {
                if (MessageBox.Show(Properties.Resources.ErrorDropboxCommunicatingBody, Properties.Resources.ErrorDropboxCommunicatingHeader, MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) == DialogResult.Retry)
                    Result = UploaderReturn.Retry;
            }
            if (Result == UploaderReturn.Done)
                _asyncOutput?.OutputComplete(false);
        }

        bool Upload(string filePath, string path, DropboxClient client)
        {
            try
            {
                using (var file = File.OpenRead(filePath))
                {
                    var buffer = new byte[ChunkSize];
                    // The session opens before the first read, so an empty file still commits as a
                    // zero-length file.
                    string sessionId = client.Files.UploadSessionStartAsync().Result.SessionId;
                    int read;
                    while (!_cancel && (read = file.Read(buffer, 0, ChunkSize)) > 0)
                    {
                        // The offset is the chunk's start: after the second full chunk Position is
                        // 2,097,152 and read is 1,048,576, giving 1,048,576.
                        client.Files.UploadSessionAppendV2Async(new UploadSessionCursor(sessionId, (ulong)(file.Position - read)), body: new MemoryStream(buffer, 0, read)).Wait();
                        // A positive read means Length is not zero; a 3 MiB file reports 33, 66,
                        // 100.
                        int percent = (int)(file.Position * 100 / file.Length);
                        _form.BeginInvoke((Action)(() => _form.ReportProgress(percent)));
                        _statusReporter?.ReportProgress(percent);
                    }
                    // A cancel leaves the session unfinished, so nothing is committed.
                    if (_cancel)
                        return false;
                    client.Files.UploadSessionFinishAsync(new UploadSessionCursor(sessionId, (ulong)file.Length), new CommitInfo(path)).Wait();
                    // Static, so a notification click opens the latest successful upload's link.
                    _link = client.Sharing.CreateSharedLinkWithSettingsAsync(path).Result.Url;
                    return true;
                }
            }
            finally
            {
                _form.BeginInvoke((Action)_form.Close);
            }
        }

        public static void ToasterClicked()
        {
            if (_link == null)
                return;
            try
            {
                Process.Start(_link);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // Mono's shell execute misses the desktop's handler.
                Process.Start("xdg-open", _link);
            }
        }
    }
}
