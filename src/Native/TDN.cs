namespace SystemDialogs.Native
{
    internal enum TDN : uint
    {
        /// <summary>
        /// Values of the native task dialog notifications, received as the callback's
        /// uNotification; they must match them exactly.
        /// </summary>
        CREATED = 0,
        BUTTON_CLICKED = 2,
        HYPERLINK_CLICKED = 3,
        TIMER = 4,
        DESTROYED = 5,
        DIALOG_CONSTRUCTED = 7,
        HELP = 9,
    }
}
