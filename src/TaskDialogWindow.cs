using SystemDialogs.Native;

namespace SystemDialogs
{
	/// <summary>
    /// Exposes the Window object inside a Task Dialog.
    /// </summary>
    public class TaskDialogWindow
    {
        /// <summary>
        /// Wraps the HWND passed to the callback. It neither owns the window nor checks that it
        /// still exists.
        /// </summary>
        internal TaskDialogWindow(System.IntPtr hwnd)
        {
            this.Handle = hwnd;
        }

        #region Send Message Methods

        /// <summary>
        /// Every message but the element texts is posted, not sent. Those calls return before the
        /// dialog handles them, and the result only reports whether the message was queued.
        /// </summary>
        private bool PostMessage(TDM Msg)
        {
            return PostMessage(Msg, System.IntPtr.Zero, System.IntPtr.Zero);
        }

        private bool PostMessage(
			TDM Msg, 
			System.IntPtr wParam)
        {
            return PostMessage(Msg, wParam, System.IntPtr.Zero);
        }

        private bool PostMessage(TDM Msg, System.IntPtr wParam, System.IntPtr lParam)
        {
            return NativeMethods.PostMessage(
                this.Handle,
                (uint)Msg,
                wParam,
                lParam);
        }
        /// <summary>
        /// wParam carries the element to change as its TDE value, for example MAIN_INSTRUCTION as
        /// 3. Sent, not posted, so the dialog reads the text before its marshaled copy is freed.
        /// </summary>
        private void SendMessage(
            TDM Msg, 
            TDE wParam, 
            string lParam)
        {
            NativeMethods.SendMessage(
                this.Handle,
                (uint)Msg,
                (System.IntPtr)(int)wParam,
                lParam);
        }

        #endregion

        #region Properties

        public System.IntPtr Handle { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the range of the progress bar's minimum and maximum values.
        /// </summary>
        /// <param name="minValue">New minimum value for the progress bar.</param>
        /// <param name="maxValue">New maximum value for the progress bar.</param>
        public void SetProgressRange(short minValue, short maxValue)
        {
            // Packs the range into lParam with the maximum in the high word and the minimum in the
            // low word. For example, 0 and 100 give 0x00640000.
            var range =
                (maxValue << 16) | (int)minValue;
            this.PostMessage(TDM.SET_PROGRESS_BAR_RANGE, System.IntPtr.Zero, (System.IntPtr)range);
        }

        /// <summary>
        /// Sets the position of the progress bar's bar within the current range.
        /// </summary>
        /// <param name="value">New position of progress bar's bar within the range.</param>
        public void SetProgressPosition(short value)
        {
            // The position goes in wParam; lParam is unused.
            this.PostMessage(TDM.SET_PROGRESS_BAR_POS, (System.IntPtr)value);
        }

        /// <summary>
        /// Sets the main instruction text that displays primarily in a larger font.
        /// </summary>
        /// <param name="text">Text to display.</param>
        public void SetMainInstruction(string text)
        {
            this.SendMessage(TDM.SET_ELEMENT_TEXT, TDE.MAIN_INSTRUCTION, text);
        }

        /// <summary>
        /// Sets the content text that displays primarily in the standard size font above the expando area, if present.
        /// </summary>
        /// <param name="text">Text to display.</param>
        public void SetContentText(string text)
        {
            this.SendMessage(TDM.SET_ELEMENT_TEXT, TDE.CONTENT, text);
        }

        /// <summary>
        /// Clicks a task dialog button. The corresponding click event will be triggered as if the user had clicked the button.
        /// </summary>
        /// <param name="button">Button to click.</param>
        public void ClickButton(TaskDialogButtonID button)
        {
            // Raises ButtonClicked through the callback just like a real click, so a handler there
            // can still cancel it.
            this.PostMessage(TDM.CLICK_BUTTON, (System.IntPtr)(int)button);
        }

        /// <summary>
        /// Switches the progress bar of a task dialog into or out of marquee mode.
        /// </summary>
        /// <param name="enabled">True to use marquee mode; false to use a standard progress bar.</param>
        public void SetMarqueeProgressBar(bool enabled)
        {
            // wParam 1 switches to marquee mode; zero switches back to a standard bar.
            this.PostMessage(
                TDM.SET_MARQUEE_PROGRESS_BAR,
                enabled ? (System.IntPtr)1 : System.IntPtr.Zero);
        }

        /// <summary>
        /// Starts or stops the animated marquee associated with the progress bar in a task dialog.
        /// </summary>
        /// <param name="enabled">True to start marquee animation; false to stop marquee animation.</param>
        /// <param name="speedInMilliseconds">Defines how fast the animation associated with the progress should operate.</param>
        public void SetProgressBarMarquee(bool enabled, int speedInMilliseconds = 15)
        {
            // wParam starts or stops the animation. lParam is the animation time in milliseconds,
            // 15 by default.
            this.PostMessage(
                TDM.SET_PROGRESS_BAR_MARQUEE,
                enabled ? (System.IntPtr)1 : System.IntPtr.Zero,
                (System.IntPtr)speedInMilliseconds);
        }

        /// <summary>
        /// Enables or disables a push button in a task dialog.
        /// </summary>
        /// <param name="button">Button to enable or disable.</param>
        /// <param name="enable">True to enable or false to disable.</param>
        public void EnableButton(TaskDialogButtonID button, bool enable)
        {
            // lParam nonzero enables the button; zero disables it.
            this.PostMessage(
                TDM.ENABLE_BUTTON, 
                (System.IntPtr)(int)button, 
                (System.IntPtr)(enable ? 1 : 0));
        }

        /// <summary>
        /// Navigates the task dialog and reinitializes it with the specified configuration.
        /// </summary>
        /// <param name="page">New configuration for the task dialog.</param>
        public void NavigatePage(TaskDialog page)
        {
            // Not in a using block. The message is only posted, so the dialog reads this config
            // after the method has returned.
            var pageConfig = new TaskDialogNativeConfig(page);

            // Ensure we get rid of string pointers when the dialog is closed.
            page.Destroyed += (_, __) => pageConfig.Dispose();

            // lParam points at the new page's marshaled config.
            this.PostMessage(
                TDM.NAVIGATE_PAGE,
                System.IntPtr.Zero,
                pageConfig.Handle);
        }

        #endregion
    }
}
