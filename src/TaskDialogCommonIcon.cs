/*
 * MainIcon and FooterIcon cast these to IntPtr for the config's icon fields. Setting MainIcon also
 * clears USE_HICON_MAIN. None is zero.
 */
namespace SystemDialogs
{
    /// <summary>
    /// Task Dialog Icons
    /// </summary>
    public enum TaskDialogCommonIcon
    {
        None = 0,

        SuccessInDarkHeader = 65528,
        ErrorInDarkHeader = 65529,
        WarningInDarkHeader = 65530,
        ShieldInDarkHeader = 65531,

        Shield = 65532,               // TD_SHIELD_ICON
        Information = 65533,          // TD_INFORMATION_ICON
        Error = 65534,                // TD_ERROR_ICON
        Warning = 65535,              // TD_WARNING_ICON
    }
}
