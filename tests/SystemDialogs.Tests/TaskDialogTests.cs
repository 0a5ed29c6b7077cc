using System;
using Xunit;

namespace SystemDialogs.Tests
{
    public class TaskDialogTests
    {
        [Fact]
        public void ProgressBarStyle_UndefinedValue_ThrowsAndKeepsStyle()
        {
            var dialog = new TaskDialog { ProgressBarStyle = TaskDialogProgressBarStyle.Marquee };

            Assert.Throws<ArgumentException>(() => dialog.ProgressBarStyle = (TaskDialogProgressBarStyle)7);

            Assert.Equal(TaskDialogProgressBarStyle.Marquee, dialog.ProgressBarStyle);
        }
    }
}
