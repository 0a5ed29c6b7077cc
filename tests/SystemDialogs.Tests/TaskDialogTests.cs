/*
 * Exercises the task dialog types by showing real dialogs. Each test feeds scripted answers
 * through a file named in TASKDIALOG_INPUT and may capture what the native side prints to standard
 * output. Run redirects descriptor 1 into a temporary file around a single show call.
 * ShowWithoutOwner drives TaskDialogNativeConfig and TaskDialogIndirect directly, so no owner
 * window is looked up. The tests check the returned button, radio and verification results, the
 * order and senders of events, the printed layout, and the effect of TaskDialogWindow calls made
 * from event handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using SystemDialogs.Native;
using Xunit;

namespace SystemDialogs.Tests
{
    /// <summary>
    /// Runs the dialogs against the stand-in for Windows (stubs/win32), answered through TASKDIALOG_INPUT.
    /// </summary>
    public class TaskDialogTests
    {
        /// <summary>
        /// The libc descriptor calls let Run swap standard output at the descriptor level, which
        /// also catches what native code writes.
        /// </summary>
        [DllImport("libc")]
        private static extern int dup(int fd);

        [DllImport("libc")]
        private static extern int dup2(int fd, int fd2);

        [DllImport("libc")]
        private static extern int close(int fd);

        /// <summary>
        /// Runs show on input, with what the stand-in prints to standard output in printed.
        /// </summary>
        private static T Run<T>(string input, Func<T> show, out string printed)
        {
            // One file holds the scripted answers, one per line, and the other receives the
            // redirected output; both are deleted before anything is asserted.
            string inputFile = Path.GetTempFileName(), outputFile = Path.GetTempFileName();
            File.WriteAllText(inputFile, input);
            Environment.SetEnvironmentVariable("TASKDIALOG_INPUT", inputFile);
            // Keeps a second descriptor for the real standard output so it can be put back
            // afterwards.
            int standardOutput = dup(1);
            using (var output = File.OpenWrite(outputFile))
            {
                // Once dup2 returns, descriptor 1 refers to the output file by itself. Disposing
                // the stream when the using block ends closes only the stream's own descriptor and
                // leaves the redirection in place.
                dup2(output.SafeFileHandle.DangerousGetHandle().ToInt32(), 1);
            }
            // Runs the dialog on a pool thread so the wait can give up after 20 seconds instead of
            // hanging when no scripted answer closes the dialog.
            var dialog = Task.Run(show);
            bool closed = dialog.Wait(TimeSpan.FromSeconds(20));
            // Standard output is restored before the assert, so a timed-out test does not send
            // later output into a deleted file.
            dup2(standardOutput, 1);
            close(standardOutput);
            printed = File.ReadAllText(outputFile);
            File.Delete(inputFile);
            File.Delete(outputFile);
            Assert.True(closed, "the dialog did not close");
            return dialog.Result;
        }

        /// <summary>
        /// What TaskDialog.Show(System.IntPtr) does after its owner lookup, which needs WPF.
        /// </summary>
        private static TaskDialogResult ShowWithoutOwner(TaskDialog dialog)
        {
            using (var config = new TaskDialogNativeConfig(dialog))
            {
                // The three out values are the pressed button ID, the selected radio button ID and
                // the verification state; they are cast into the result below.
                Assert.Equal(HR.S_OK, NativeMethods.TaskDialogIndirect(
                    config.Handle, out int button, out int radioButton, out bool verification));
                return new TaskDialogResult
                {
                    ButtonResult = (TaskDialogButtonID)button,
                    RadioButtonResult = (TaskDialogButtonID)radioButton,
                    VerificationFlagChecked = verification
                };
            }
        }

        /// <summary>
        /// The setter must reject a value outside the enum and leave the previous style untouched.
        /// </summary>
        [Fact]
        public void ProgressBarStyle_UndefinedValue_ThrowsAndKeepsStyle()
        {
            var dialog = new TaskDialog { ProgressBarStyle = TaskDialogProgressBarStyle.Marquee };

            Assert.Throws<ArgumentException>(() => dialog.ProgressBarStyle = (TaskDialogProgressBarStyle)7);

            Assert.Equal(TaskDialogProgressBarStyle.Marquee, dialog.ProgressBarStyle);
        }

        [Fact]
        public void StaticShow_IgnoresButtonNotShown_ReturnsPressedButton()
        {
            // The test expects the first answer, a button this dialog does not show, to be ignored
            // and the second to close it with Yes.
            var pressed = Run(
                "1\n6\n",
                () => TaskDialog.Show("Save?", "Unsaved changes", "Editor",
                    TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No),
                out _);

            Assert.Equal(TaskDialogButtonID.Yes, pressed);
        }

        [Fact]
        public void ConfiguredDialog_ReachesNativeDialog_ReturnsButtonAndVerification()
        {
            var dialog = new TaskDialog
            {
                WindowTitle = "Backup",
                MainIcon = TaskDialogCommonIcon.Warning,
                MainInstruction = "Back up now?",
                Content = "3 files changed.",
                ExpandedContent = "a.txt b.txt c.txt",
                ExpanderCollapsedLabel = "Show files",
                VerificationText = "Always back up",
                CommonButtons = TaskDialogCommonButtons.Cancel,
                DefaultButtonID = TaskDialogButtonID.Custom2,
                FooterContent = "Last backup: yesterday",
                FooterIcon = TaskDialogCommonIcon.Information,
            };
            dialog.AddCustomButton("Later", TaskDialogButtonID.Custom1)
                .AddCustomButton("Now", TaskDialogButtonID.Custom2);
            dialog.RadioButtons.Add(new TaskDialogCustomButton { Text = "Full", ID = TaskDialogButtonID.Custom3 });
            dialog.RadioButtons.Add(new TaskDialogCustomButton { Text = "Changes", ID = TaskDialogButtonID.Custom4 });

            // Checks the verification box, selects radio 104 (Changes), then presses 102 (Now).
            // Each step changes a different part of the result.
            var result = Run("check\n104\n102\n", () => ShowWithoutOwner(dialog), out string printed);

            Assert.Equal(TaskDialogButtonID.Custom2, result.ButtonResult);
            Assert.Equal(TaskDialogButtonID.Custom4, result.RadioButtonResult);
            Assert.True(result.VerificationFlagChecked);
            // Only the first render is compared: no radio was chosen, so the first is marked,
            // custom buttons precede Cancel, and the box starts unchecked. Later answers print
            // more after it.
            Assert.StartsWith(
                "=== Backup\nicon: 65535\nBack up now?\n3 files changed.\n[+] Show files\n" +
                "(*) [103] Full\n( ) [104] Changes\nbuttons: [101] Later [102] Now [2] Cancel\n" +
                "default button: 102\n[ ] Always back up\nfooter: Last backup: yesterday (icon: 65533)\n",
                printed);
        }

        [Fact]
        public void Events_FireInOrderWithWindow_CancelledClickKeepsDialogOpen()
        {
            var events = new List<string>();
            var dialog = new TaskDialog
            {
                Content = "See <a href=\"https://example.org/help\">the help</a>.",
                ContentSupportsHyperlinks = true,
            };
            dialog.AddCustomButton("Go", TaskDialogButtonID.Custom1);
            // Each handler logs its event only when the sender is a TaskDialogWindow with a live
            // handle, so a missing window shows up as "no window" in the list.
            void Log(object sender, string name) =>
                events.Add(sender is TaskDialogWindow window && window.Handle != System.IntPtr.Zero ? name : "no window");
            dialog.DialogConstructed += (s, e) => Log(s, "DialogConstructed");
            dialog.Created += (s, e) => Log(s, "Created");
            dialog.ButtonClicked += (s, e) =>
            {
                Log(s, "ButtonClicked " + e.ButtonID);
                // The first click comes before any help request and is cancelled, so the dialog
                // stays open. The second click follows HelpClicked, is not cancelled, and closes
                // the dialog with Custom1.
                e.Cancelled = !events.Contains("HelpClicked");
            };
            dialog.HelpClicked += (s, e) => Log(s, "HelpClicked");
            dialog.HyperlinkClicked += (s, e) => Log(s, "HyperlinkClicked " + e.Url);
            dialog.Destroyed += (s, e) => Log(s, "Destroyed");

            var result = Run(
                "101\nhelp\nlink https://example.org/help\n101\n", () => ShowWithoutOwner(dialog), out _);

            Assert.Equal(TaskDialogButtonID.Custom1, result.ButtonResult);
            Assert.Equal(
                new[]
                {
                    "DialogConstructed", "Created", "ButtonClicked Custom1", "HelpClicked",
                    "HyperlinkClicked https://example.org/help", "ButtonClicked Custom1", "Destroyed"
                },
                events);
        }

        [Fact]
        public void TimeElapsed_ResetRestartsCount_ClickButtonCloses()
        {
            // The answer file is empty, so only the handler's ClickButton can close this dialog.
            var dialog = new TaskDialog { TimeElapsedEnabled = true };
            var sinceReset = new Stopwatch();
            // elapsedAfterReset starts at MaxValue so the final assert fails unless a second tick
            // stores a real value.
            TimeSpan elapsedAfterReset = TimeSpan.MaxValue, measured = TimeSpan.Zero;
            int ticks = 0;
            dialog.TimeElapsed += (s, e) =>
            {
                if (++ticks == 1)
                {
                    // Restarting the count here means the second tick should report no more than
                    // the stopwatch measured. An unrestarted count would also include the time
                    // before the first tick and exceed it.
                    e.ResetElapsedTime = true;
                    sinceReset.Start();
                }
                else if (ticks == 2)
                {
                    elapsedAfterReset = e.ElapsedTime;
                    measured = sinceReset.Elapsed;
                    ((TaskDialogWindow)s).ClickButton(TaskDialogButtonID.Ok);
                }
            };

            var result = Run("", () => ShowWithoutOwner(dialog), out _);

            Assert.Equal(TaskDialogButtonID.Ok, result.ButtonResult);
            // Exactly two ticks show that no timer event arrives after ClickButton closes the
            // dialog.
            Assert.Equal(2, ticks);
            // The one-millisecond slack covers timer and stopwatch rounding.
            Assert.True(elapsedAfterReset <= measured + TimeSpan.FromMilliseconds(1),
                $"{elapsedAfterReset} elapsed after the reset, {measured} measured");
        }

        [Fact]
        public void Window_DrivesOpenDialog_DisabledButtonIgnoresPress()
        {
            var dialog = new TaskDialog { ProgressBarStyle = TaskDialogProgressBarStyle.Standard };
            dialog.AddCustomButton("Skip", TaskDialogButtonID.Custom1)
                .AddCustomButton("Done", TaskDialogButtonID.Custom2);
            dialog.Created += (s, e) =>
            {
                var window = (TaskDialogWindow)s;
                window.SetProgressRange(10, 50);
                window.SetProgressPosition(30);
                // string.Concat builds new strings at run time; interned literals would stay alive
                // anyway and could not show the texts being kept.
                window.SetMainInstruction(string.Concat("Copy", "ing"));
                window.SetContentText(string.Concat("file", ".txt"));
                // The dialog reads the texts once this handler returns. By then the program may
                // have collected the strings, which nothing else holds, and reused their memory.
                GC.Collect();
                // Many short allocations give the freed memory a chance to be reused before the
                // dialog reads the texts.
                for (int i = 0; i < 1000000; i++)
                {
                    GC.KeepAlive(new string('-', 8));
                }
                // With Skip disabled, the scripted 101 is ignored and 102 (Done) closes the
                // dialog.
                window.EnableButton(TaskDialogButtonID.Custom1, false);
                window.SetMarqueeProgressBar(true);
                window.SetProgressBarMarquee(true, 30);
            };

            var result = Run("101\n102\n", () => ShowWithoutOwner(dialog), out string printed);

            Assert.Equal(TaskDialogButtonID.Custom2, result.ButtonResult);
            Assert.Contains("progress: 30 in 10..50\n", printed);
            Assert.Contains("Copying\nfile.txt\n", printed);
            Assert.Contains("[101] Skip (disabled)", printed);
            // The last lines show that the marquee switch and its 30 ms interval were applied
            // after the earlier settings.
            Assert.EndsWith("progress: marquee, running (30 ms)\nbuttons: [101] Skip (disabled) [102] Done\n", printed);
        }

        [Fact]
        public void NavigatePage_NewPageTakesOverEvents_ItsButtonCloses()
        {
            var events = new List<string>();
            var first = new TaskDialog { Content = "Step 1" };
            first.AddCustomButton("Next", TaskDialogButtonID.Custom1);
            var second = new TaskDialog { Content = "Step 2" };
            second.AddCustomButton("Finish", TaskDialogButtonID.Custom2);
            first.ButtonClicked += (s, e) =>
            {
                ((TaskDialogWindow)s).NavigatePage(second);
                e.Cancelled = true;
            };
            first.Destroyed += (s, e) => events.Add("first Destroyed");
            second.DialogConstructed += (s, e) => events.Add("second DialogConstructed");
            second.ButtonClicked += (s, e) => events.Add("second ButtonClicked " + e.ButtonID);
            second.Destroyed += (s, e) => events.Add("second Destroyed");

            // 101 navigates. The second 101 matches no button on the new page and is ignored, and
            // 102 presses Finish.
            var result = Run("101\n101\n102\n", () => ShowWithoutOwner(first), out _);

            Assert.Equal(TaskDialogButtonID.Custom2, result.ButtonResult);
            // The first page's Destroyed handler never runs, and the new page's events follow on
            // from navigation.
            Assert.Equal(
                new[] { "second DialogConstructed", "second ButtonClicked Custom2", "second Destroyed" }, events);
        }
    }
}
