using System.Runtime.InteropServices;

namespace SystemDialogs.Native
{
    // Corresonds to TASKDIALOG_BUTTON
    // http://msdn.microsoft.com/en-us/library/windows/desktop/bb787473(v=vs.85).aspx
    // Need to set packing at 4 for correct layout.
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct TASKDIALOG_BUTTON
    {
        /// <summary>
        /// Marshaled once per custom or radio button. The ID is the value reported back when that
        /// button is chosen.
        /// </summary>
        public int nButtonID;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszButtonText;
    }
}
