namespace SystemDialogs
{
    /// <summary>
    /// Button styles in a Task Dialog.
    /// </summary>
    public enum TaskDialogCustomButtonStyle
    {
        /// <summary>
        /// Buttons are drawn as standard Windows buttons. Ignores icons.
        /// </summary>
        Button,

        /// <summary>
        /// Buttons are drawn as command links.
        /// </summary>
        CommandLink,

        /// <summary>
        /// Buttons are drawn as command links with no icon.
        /// </summary>
        PlainCommandLink,
    }
}
