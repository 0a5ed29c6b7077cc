namespace SystemDialogs
{
    /// <summary>
    /// Styles of progress bars in the Task Dialog.
    /// </summary>
    public enum TaskDialogProgressBarStyle
    {
        /// <summary>
        /// No progress bar
        /// </summary>
        None,

        /// <summary>
        /// A standard progress bar.
        /// </summary>
        Standard,

        /// <summary>
        /// A marquee progress bar.
        /// </summary>
        Marquee,
    }
}
