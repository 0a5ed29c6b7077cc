namespace SystemDialogs
{
    /// <summary>
    /// A custom button instance (not radio button).
    /// </summary>
    public class TaskDialogCustomButton : TaskDialogCustomButtonBase
    {
    }
}
