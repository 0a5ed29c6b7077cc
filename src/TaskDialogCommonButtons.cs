using System;

namespace SystemDialogs
{
    /// <summary>
    /// Task Dialog Default Buttons
    /// </summary>
    [Flags]
    public enum TaskDialogCommonButtons
    {
        /// <summary>
        /// Flags can be combined. For example, Ok | Cancel is 0x0009.
        /// </summary>
        Ok = 0x0001,     // TDCBF_OK_BUTTON
        Yes = 0x0002,    // TDCBF_YES_BUTTON
        No = 0x0004,     // TDCBF_NO_BUTTON
        Cancel = 0x0008, // TDCBF_CANCEL_BUTTON
        Retry = 0x0010,  // TDCBF_RETRY_BUTTON
        Close = 0x0020   // TDCBF_CLOSE_BUTTON
    }
}
