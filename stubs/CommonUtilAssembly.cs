// Stand-in for the host's CommonUtilAssembly: the members the plug-in calls.
using SNAGITLib;
using System;
using System.IO;
using System.Windows.Forms;

namespace CommonUtilAssembly
{
    public class Win32HWndWrapper : IWin32Window
    {
        public Win32HWndWrapper(IntPtr handle) { Handle = handle; }
        public IntPtr Handle { get; }
    }

    public static class FilePathHelper
    {
        public static string GetFilePathOfSharedDocument(ISnagIt snagit) => snagit.SharedDocumentFile;
        public static bool IsImage(ISnagIt snagit) => " .png .jpg .jpeg .bmp .tif .tiff ".Contains(Extension(snagit));
        public static bool IsVideo(ISnagIt snagit) => " .mp4 .avi .wmv .gif ".Contains(Extension(snagit));
        static string Extension(ISnagIt snagit) => " " + Path.GetExtension(snagit.SharedDocumentFile ?? "").ToLower() + " ";
        public static bool IsTempFile(string filePath) => Path.GetFullPath(filePath).StartsWith(Path.GetTempPath());
    }
}
