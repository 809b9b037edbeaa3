// Stand-in for the Windows API Code Pack task dialog for this project; it is not the Windows API Code Pack.
// Task dialogs need the Windows common controls version 6, which Mono does not have: IsPlatformSupported is
// false and Show() throws PlatformNotSupportedException, so callers use their message box fallback.
using System;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    [Flags]
    public enum TaskDialogStandardButtons { None = 0, Ok = 1, Yes = 2, No = 4, Cancel = 8, Retry = 16, Close = 32 }

    public enum TaskDialogResult { None = 0, Ok = 1, Yes = 2, No = 4, Cancel = 8, Retry = 16, Close = 32, CustomButtonClicked = 256 }

    public enum TaskDialogStandardIcon { None, Warning, Error, Information, Shield }

    public enum TaskDialogStartupLocation { CenterScreen, CenterOwner }

    public sealed class TaskDialog : IDisposable
    {
        public static bool IsPlatformSupported
        {
            get { return false; }
        }

        public string Caption { get; set; }
        public string InstructionText { get; set; }
        public string Text { get; set; }
        public TaskDialogStandardButtons StandardButtons { get; set; }
        public bool Cancelable { get; set; }
        public TaskDialogStandardIcon Icon { get; set; }
        public TaskDialogStartupLocation StartupLocation { get; set; }
        public IntPtr OwnerWindowHandle { get; set; }
        public TaskDialogResult DefaultStandardButton { get; set; }

        public TaskDialogResult Show()
        {
            throw new PlatformNotSupportedException("Task dialogs need Windows.");
        }

        public void Dispose() { }
    }
}
