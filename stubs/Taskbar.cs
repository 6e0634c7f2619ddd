// Stand-in for Microsoft.WindowsAPICodePack.Taskbar (no registry serves it).
using System;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public enum TaskbarProgressBarState { NoProgress, Normal }

    public class TaskbarManager
    {
        public static bool IsPlatformSupported => Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 1);
        public static TaskbarManager Instance { get; } = new TaskbarManager();
        /// <summary>
        /// Empty here; the real one shows taskbar button progress.
        /// </summary>
        public void SetProgressState(TaskbarProgressBarState state) { }
        public void SetProgressValue(int currentValue, int maximumValue, IntPtr windowHandle) { }
    }
}
