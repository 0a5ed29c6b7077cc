using System.Runtime.InteropServices;

namespace SystemDialogs.Native
{
    // This file is for all public/private native methods
    // Public/Managed methods should go to TaskDialog.cs

    internal static class NativeMethods
    {
        /// <summary>
        /// The simple dialog has no callback. The icon enum value is sent in the pszIcon pointer as
        /// a resource ID. Failures return negative HRs.
        /// </summary>
        [DllImport("Comctl32")]
        public static extern HR TaskDialog(
            System.IntPtr hWndParent,
            System.IntPtr hInstance,
            [MarshalAs(UnmanagedType.LPWStr)] string pszWindowTitle,
            [MarshalAs(UnmanagedType.LPWStr)] string pszMainInstruction,
            [MarshalAs(UnmanagedType.LPWStr)] string pszContent,
            TaskDialogCommonButtons dwCommonButtons,
            TaskDialogCommonIcon pszIcon,
            out int pnButton);

        /// <summary>
        /// Takes pnButton as a raw pointer, so zero can be passed when the pressed button is not
        /// needed.
        /// </summary>
        [DllImport("Comctl32")]
        public static extern HR TaskDialog(
            System.IntPtr hWndParent,
            System.IntPtr hInstance,
            [MarshalAs(UnmanagedType.LPWStr)] string pszWindowTitle,
            [MarshalAs(UnmanagedType.LPWStr)] string pszMainInstruction,
            [MarshalAs(UnmanagedType.LPWStr)] string pszContent,
            TaskDialogCommonButtons dwCommonButtons,
            TaskDialogCommonIcon pszIcon,
            System.IntPtr pnButton);

        /// <summary>
        /// Blocks until the dialog closes. pTaskConfig must point at a marshaled TASKDIALOGCONFIG
        /// that stays valid for that whole time.
        /// </summary>
        [DllImport("Comctl32")]
        public static extern HR TaskDialogIndirect(
            System.IntPtr pTaskConfig, 
            out int pnButton, 
            out int pnRadioButton,
            out bool pfVerificationFlagChecked);

        /// <summary>
        /// Returns once the message is queued; false means posting failed.
        /// </summary>
        [DllImport("User32")]
        public static extern bool PostMessage(
            System.IntPtr hWnd,
            uint Msg,
            System.IntPtr wParam,
            System.IntPtr lParam);

        /// <summary>
        /// Marshals the string for the duration of the call only, so it is sent, not posted: the
        /// call returns once the dialog has handled the message and read the string.
        /// </summary>
        [DllImport("User32")]
        public static extern System.IntPtr SendMessage(
            System.IntPtr hWnd,
            uint Msg,
            System.IntPtr wParam,
            [MarshalAs(UnmanagedType.LPWStr)] string lParam);
    }
}
