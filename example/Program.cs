using System;
using SystemDialogs;

namespace Example
{
    /// <summary>
    /// Shows one plain task dialog and prints the button that closed it.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            TaskDialogButtonID pressed = TaskDialog.Show(
                "Your changes will be lost if you don't save them.",
                "Do you want to save the changes?",
                "Example",
                TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No | TaskDialogCommonButtons.Cancel);
            Console.WriteLine("Pressed: " + pressed);
        }
    }
}
