/*
 * Sequential layout of the native task dialog configuration. TaskDialog keeps one instance as its
 * settings store. TaskDialogNativeConfig copies it, fills in the button pointers and counts, then
 * writes it to unmanaged memory with StructureToPtr.
 */
using System;
using System.Runtime.InteropServices;

namespace SystemDialogs.Native
{
    // Corresponds to TASKDIALOGCONFIG
    // http://msdn.microsoft.com/en-us/library/windows/desktop/bb787472(v=vs.85).aspx
    // Requires PACK of 4.
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct TASKDIALOGCONFIG
    {
        /// <summary>
        /// The TaskDialog constructor sets this to Marshal.SizeOf of this struct.
        /// </summary>
        public uint cbSize;
        public System.IntPtr hwndParent; //HWND
        public System.IntPtr hInstance; // HINSTANCE
        public TDF dwFlags;
        public TaskDialogCommonButtons dwCommonButtons;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszWindowTitle;
        /// <summary>
        /// Holds either an HICON or a TaskDialogCommonIcon value cast to a pointer; USE_HICON_MAIN
        /// in dwFlags tells which.
        /// </summary>
        public System.IntPtr hMainIcon; // PCWSTR -> HICON

        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszMainInstruction;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszContent;

        // Buttons: pointer to a native array holding all buttons.
        public int cButtons;
        /// <summary>
        /// Points into memory owned by TaskDialogNativeButtonCollection; it stays zero, with
        /// cButtons 0, when the list is empty.
        /// </summary>
        public System.IntPtr pButtons;

        public int nDefaultButton;

        public int cRadioButtons;
        public System.IntPtr pRadioButtons; // Same as Buttons

        public int nDefaultRadioButton;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszVerificationText;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszExpandedInformation;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszExpandedControlText;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszCollapsedControlText;

        public System.IntPtr hFooterIcon; // PCWSTR -> HICON

        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszFooter;

        // Callback
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate HR TaskDialogCallbackProc(
            System.IntPtr hwnd,
            TDN uNotification,
            System.IntPtr wParam,
            System.IntPtr lParam,
            System.IntPtr dwRefData);

        /// <summary>
        /// The TaskDialog instance keeps a managed reference to this delegate, so it stays
        /// reachable while native code may call it.
        /// </summary>
        public TaskDialogCallbackProc pfCallback;
        public System.IntPtr lpCallbackData;
        public uint cxWidth;
    }
}
