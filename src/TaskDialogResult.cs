namespace SystemDialogs
{
    /// <summary>
    /// The result of a task dialog.
    /// </summary>
    public class TaskDialogResult
    {
        /// <summary>
        /// Only Show creates results, filling every property from the native out values.
        /// </summary>
        internal TaskDialogResult()
        {
        }

        /// <summary>
        /// The ID of the button clicked in the dialog.
        /// </summary>
        public TaskDialogButtonID ButtonResult { get; internal set; }

        /// <summary>
        /// The ID of the radio button selected when the dialog closed.
        /// </summary>
        public TaskDialogButtonID RadioButtonResult { get; internal set; }

        /// <summary>
        /// True if the verification check box was checked when the dialog closed.
        /// </summary>
        public bool VerificationFlagChecked { get; internal set; }
    }
}
