namespace SystemDialogs
{
    /// <summary>
    /// Event Arguments for the <see cref="TaskDialog.ButtonClicked"/> event.
    /// </summary>
    public class TaskDialogButtonClickedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Constructs a new Task Dialog Button Clicked 
        /// Event Arguments object.
        /// </summary>
        /// <param name="buttonID">ID of button that was clicked.</param>
        public TaskDialogButtonClickedEventArgs(
            TaskDialogButtonID buttonID)
        {
            // The ID comes from the callback's wParam. Setting Cancelled makes the callback return
            // S_FALSE, which keeps the dialog open after the click.
            this.ButtonID = buttonID;
        }

        /// <summary>
        /// Gets the ID of the button that was clicked.
        /// </summary>
        public TaskDialogButtonID ButtonID { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the button click 
        /// should be cancelled. False by default;
        /// </summary>
        public bool Cancelled { get; set; }
    }
}
