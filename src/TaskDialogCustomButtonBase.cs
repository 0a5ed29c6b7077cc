namespace SystemDialogs
{
	/// <summary>
	/// Base class for TaskDialog Custom Buttons.
	/// </summary>
	public abstract class TaskDialogCustomButtonBase
	{
		/// <summary>
		/// Gets or sets the display text for the button.
		/// </summary>
		public string Text { get; set; }

		/// <summary>
		/// Gets or sets the ID of the custom button.
		/// </summary>
		public TaskDialogButtonID ID { get; set; }
	}
}
