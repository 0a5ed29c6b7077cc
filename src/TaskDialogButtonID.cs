namespace SystemDialogs
{
    /// <summary>
    /// Task Dialog Default Button IDs
    /// </summary>
    public enum TaskDialogButtonID
    {
        // System supported IDs
        Ok = 1,        // IDOK
        Yes = 6,       // IDYES
        No = 7,        // IDNO
        Cancel = 2,    // IDCANCEL
        Retry = 4,     // IDRETRY
        Close = 8,     // IDCLOSE
        
        // Custom User IDs begin at 101
        Custom1 = 101,
        /// <summary>
        /// Each following ID counts up by one, so Custom2 is 102 and Custom10 is 110.
        /// </summary>
        Custom2,
        Custom3,
        Custom4,
        Custom5,
        Custom6,
        Custom7,
        Custom8,
        Custom9,
        Custom10,
    }
}
