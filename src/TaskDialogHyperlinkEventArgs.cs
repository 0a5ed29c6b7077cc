namespace SystemDialogs
{
    /// <summary>
    /// Arguments for the <see cref="TaskDialog.HyperlinkClicked"/> event.
    /// </summary>
    public class TaskDialogHyperlinkEventArgs : System.EventArgs
    {
        /// <summary>
        /// Constructs a new Task Dialog Hyperlink Event Arguments object.
        /// </summary>
        /// <param name="url">URL of hyperlink that was clicked.</param>
        public TaskDialogHyperlinkEventArgs(string url)
        {
            // Url holds the link target read as a Unicode string from the callback's lParam.
            this.Url = url;
        }

        /// <summary>
        /// Gets the URL associated with the link that was clicked.
        /// </summary>
        public string Url { get; }
    }
}
