namespace SystemDialogs
{
	/// <summary>
	/// Arguments for the <see cref="TaskDialog.TimeElapsed"/> event.
    /// </summary>
	public class TaskDialogTimeElapsedEventArgs : System.EventArgs
	{
		/// <summary>
		/// ElapsedTime comes from the timer notification's wParam in milliseconds. Setting
		/// ResetElapsedTime makes the callback return S_FALSE.
		/// </summary>
		internal TaskDialogTimeElapsedEventArgs(System.TimeSpan elapsed)
		{ this.ElapsedTime = elapsed; }

		/// <summary>
        /// Gets the time since the dialog started or the elapsed time was last reset.
        /// </summary>
        public System.TimeSpan ElapsedTime { get; }

        /// <summary>
        /// Gets or sets whether the dialog's elapsed time should be reset.
        /// </summary>
        public bool ResetElapsedTime { get; set; }
    }
}
