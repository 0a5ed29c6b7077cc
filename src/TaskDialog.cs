using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using SystemDialogs.Native;

namespace SystemDialogs
{
    /// <summary>
    /// Enables the creation and display of a task dialog, 
    /// an enhanced version of the Windows <see cref="System.Windows.MessageBox"/>. 
    /// Use this to create new message boxes with richer UI components, 
    /// like custom buttons and expandable message areas. 
    /// </summary>
    public sealed class TaskDialog
    {
        #region Callback

        /// <summary>
        /// Kept in a field so the garbage collector does not reclaim the delegate while native code
        /// holds the function pointer made from it.
        /// </summary>
        private TASKDIALOGCONFIG.TaskDialogCallbackProc _callbackDelegate;

        #endregion

        #region Ctor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public TaskDialog()
        {
            // cbSize must equal the marshaled struct size, or the native call rejects the config.
            _callbackDelegate = 
                new TASKDIALOGCONFIG.TaskDialogCallbackProc(Callback);
            _taskDialogConfig =
                new TASKDIALOGCONFIG
                {
                    cbSize = 
                        (uint)Marshal.SizeOf(typeof(TASKDIALOGCONFIG)),
                    pfCallback = _callbackDelegate,
                };

            // Both lists start empty so they can be marshaled at once. A null list makes Count()
            // throw when the native config is built.
            this.CustomButtons = new List<TaskDialogCustomButton>();
            this.RadioButtons = new List<TaskDialogCustomButton>();
        }

        #endregion

        #region Internal Members

        /// <summary>
        /// TASKDIALOGCONFIG is a struct, so this returns a copy. Button pointers written into it
        /// never reach this dialog's own config.
        /// </summary>
        internal TASKDIALOGCONFIG GetConfig()
        {
            return _taskDialogConfig;
        }
        #endregion

        #region Public Methods


        #region AddButton
        /// <summary>
        /// Create a new button to show when the dialog is shown.
        /// </summary>
        /// <param name="text">Text of the button.</param>
        /// <param name="id">ID of the button.</param>
        /// <returns>Returns the TaskDialog this button was added to
        /// so that you can chain calls together.</returns>
        public TaskDialog AddCustomButton(string text, TaskDialogButtonID id)
        {
            // The ID is what ButtonClicked and ButtonResult report when this button is pressed.
            this.CustomButtons.Add(
                new TaskDialogCustomButton() { Text = text, ID = id });
            return this;
        }
        #endregion


        #region Show Dialog
        /// <summary>
        /// Shows the dialog
        /// </summary>
        /// <param name="content">Content of the task dialog.</param>
        public static void Show(string content)
        {
            // The static overloads use the plain TaskDialog entry point: no callback, events,
            // custom buttons or verification box.
            Show(content, null);
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="content">Content of the task dialog.</param>
        /// <param name="windowTitle">
        /// The text to be displayed in the title bar of the dialog.
        /// </param>
        public static void Show(
            string content,
            string windowTitle)
        {
            // The named argument stays in position, so this resolves to the three-string overload
            // with no main instruction.
            Show(content, mainInstruction: null, windowTitle);
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        public static void Show(
            string content,
            string mainInstruction,
            string windowTitle)
        {
            // Ok is the only button when the caller picks none.
            Show(content,
                mainInstruction: mainInstruction,
                windowTitle,
                commonButtons: TaskDialogCommonButtons.Ok);
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        public static TaskDialogButtonID Show(
            string content,
            string mainInstruction,
            string windowTitle,
            TaskDialogCommonButtons commonButtons)
        {
            // Show native dialog
            int nativeButton;
            // The owner is always zero here. Unlike the windowHandle overload, this one never
            // looks up a WPF window.
            HR hr = NativeMethods.TaskDialog(
                hWndParent: System.IntPtr.Zero,
                hInstance: System.IntPtr.Zero,
                pszWindowTitle: windowTitle,
                pszMainInstruction: mainInstruction,
                pszContent: content,
                dwCommonButtons: commonButtons,
                pszIcon: TaskDialogCommonIcon.None,
                pnButton: out nativeButton);

            // Check success
            if (hr < 0)
            {
                // Failure HRESULTs are negative; zero and positive values are success codes.
                throw Marshal.GetExceptionForHR((int)hr);
            }

            // The native result is the pressed button's ID, for example 1 for Ok or 2 for Cancel.
            return (TaskDialogButtonID)nativeButton;
        }

        /// <summary>
        /// Shows the dialog with custom icon.
        /// </summary>
        public static TaskDialogButtonID Show(
            string content,
            string mainInstruction,
            string windowTitle,
            TaskDialogCommonButtons commonButtons,
            TaskDialogCommonIcon icon)
        {
            // A zero handle lets GetParentWindowHandle pick a WPF window as owner.
            return Show(
                windowHandle: System.IntPtr.Zero,
                content,
                mainInstruction,
                windowTitle,
                commonButtons,
                icon);
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="windowHandle">
        /// The handle of the window that owns the dialog.
        /// <para>
        /// If this argument is NULL, the dialog will be centered on the display monitor that 
        /// has the input focus (the display monitor containing the focused window or, 
        /// if there is no focused window, the monitor containing the mouse cursor).
        /// If this argument is not NULL, the dialog is centered on the monitor that contains 
        /// the owner window. 
        /// </para>
        /// </param>
        public static TaskDialogButtonID Show(
            System.IntPtr windowHandle,
            string content,
            string mainInstruction,
            string windowTitle,
            TaskDialogCommonButtons commonButtons,
            TaskDialogCommonIcon icon)
        {
            // A nonzero handle is used as given; zero is replaced by a WPF window when one can be
            // found.
            windowHandle = GetParentWindowHandle(windowHandle);
            // Show native dialog
            int nativeButton;
            HR hr = NativeMethods.TaskDialog(
                hWndParent: windowHandle,
                hInstance: System.IntPtr.Zero,
                pszWindowTitle: windowTitle,
                pszMainInstruction: mainInstruction,
                pszContent: content,
                dwCommonButtons: commonButtons,
                pszIcon: icon,
                pnButton: out nativeButton);

            // Check success
            if (hr < 0)
            {
                throw Marshal.GetExceptionForHR((int)hr);
            }

            return (TaskDialogButtonID)nativeButton;
        }
        #endregion

        #endregion

        #region Task Dialog Properties

        #region TaskDialogConfig

        /// <summary>
        /// Every property below reads or writes this struct directly. Show marshals a copy of it.
        /// </summary>
        private TASKDIALOGCONFIG _taskDialogConfig;

        #endregion

        #region Dialog Behavior

        private bool HasFlag(TDF flag)
        {
            return _taskDialogConfig.dwFlags.HasFlag(flag);
        }

        /// <summary>
        /// Sets or clears only the given bits and leaves every other flag as it was.
        /// </summary>
        private void SetFlag(TDF flag, bool value)
        {
            if (value)
            {
                _taskDialogConfig.dwFlags |= flag;
            }
            else
            {
                _taskDialogConfig.dwFlags &= ~flag;
            }
        }

        /// <summary>
        /// Gets or sets the main instruction of the dialog.
        /// </summary>
        public string MainInstruction
        {
            get { return _taskDialogConfig.pszMainInstruction; }
            set { _taskDialogConfig.pszMainInstruction = value; }
        }

        /// <summary>
        /// Gets or sets the text to be displayed in the title bar of the dialog.
        /// </summary>
        public string WindowTitle
        {
            get { return _taskDialogConfig.pszWindowTitle; }
            set { _taskDialogConfig.pszWindowTitle = value; }
        }

        /// <summary>
        /// Gets or sets the content to display in vanilla size text below the main instruction text.
        /// </summary>
        public string Content
        {
            get { return _taskDialogConfig.pszContent; }
            set { _taskDialogConfig.pszContent = value; }
        }

        /// <summary>
        /// Gets or sets the content to display in footer area of dialog.
        /// </summary>
        public string FooterContent
        {
            get { return _taskDialogConfig.pszFooter; }
            set { _taskDialogConfig.pszFooter = value; }
        }

        /// <summary>
        /// Gets or sets whether or not the expander is initially expanded.
        /// </summary>
        public bool ExpanderInitiallyExpanded
        {
            get { return HasFlag(TDF.EXPANDED_BY_DEFAULT); }
            set { SetFlag(TDF.EXPANDED_BY_DEFAULT, value); }
        }

        /// <summary>
        /// Gets or sets the content to display when the dialog is expanded.
        /// </summary>
        public string ExpandedContent
        {
            get { return _taskDialogConfig.pszExpandedInformation; }
            set { _taskDialogConfig.pszExpandedInformation = value; }
        }

        /// <summary>
        /// Gets or sets the text to display as the label for the
        /// expander when it is expanded.
        /// </summary>
        public string ExpanderExpandedLabel
        {
            get { return _taskDialogConfig.pszExpandedControlText; }
            set { _taskDialogConfig.pszExpandedControlText = value; }
        }

        /// <summary>
        /// Gets or sets the text to display as the label for the
        /// expander when it is not expanded.
        /// </summary>
        public string ExpanderCollapsedLabel
        {
            get { return _taskDialogConfig.pszCollapsedControlText; }
            set { _taskDialogConfig.pszCollapsedControlText = value; }
        }

        /// <summary>
        /// Gets or sets the text to display as the label for the verification check box.
        /// </summary>
        public string VerificationText
        {
            get { return _taskDialogConfig.pszVerificationText; }
            set { _taskDialogConfig.pszVerificationText = value; }
        }
        /// <summary>
        /// Gets or sets whether or not the verification checkbox is initially checked.
        /// </summary>
        public bool VerificationInitiallyChecked
        {
            get { return HasFlag(TDF.VERIFICATION_FLAG_CHECKED); }
            set { SetFlag(TDF.VERIFICATION_FLAG_CHECKED, value); }
        }

        /// <summary>
        /// Gets or sets the standard push buttons to display in the dialog.
        /// </summary>
        public TaskDialogCommonButtons CommonButtons
        {
            get { return _taskDialogConfig.dwCommonButtons; }
            set { _taskDialogConfig.dwCommonButtons = value; }
        }

        /// <summary>
        /// Gets or sets the custom system icon for the dialog.
        /// </summary>
        public System.IntPtr MainIconCustom
        {
            get { return _taskDialogConfig.hMainIcon; }
            set
            {
                _taskDialogConfig.hMainIcon = value;
                // Sets USE_HICON_MAIN so the native side treats hMainIcon as an icon handle and
                // not as a resource ID.
                SetFlag(TDF.USE_HICON_MAIN, true);
            }
        }

        /// <summary>
        /// Gets or sets the standard system icon to display in the dialog.
        /// </summary>
        public TaskDialogCommonIcon MainIcon
        {
            get
            {
                // Reads the stored pointer back as a common icon ID. The result only has meaning
                // when MainIcon was set last, not MainIconCustom.
                return (TaskDialogCommonIcon)(int)_taskDialogConfig.hMainIcon;
            }
            set
            {
                // Common icons travel as integer IDs in the pointer field. For example, Warning
                // becomes the pointer value 65535. Clearing USE_HICON_MAIN makes the dialog read
                // the field as an ID.
                _taskDialogConfig.hMainIcon = new System.IntPtr((int)value);
                SetFlag(TDF.USE_HICON_MAIN, false);
            }
        }

        /// <summary>
        /// Gets or sets the icon displayed in the footer area of the dialog.
        /// </summary>
        public TaskDialogCommonIcon FooterIcon
        {
            get
            {
                return (TaskDialogCommonIcon)(int)_taskDialogConfig.hFooterIcon;
            }
            set
            {
                // No flag in this class marks the footer icon as a handle, so this value is always
                // read as an icon ID.
                _taskDialogConfig.hFooterIcon = new System.IntPtr((int)value);
            }
        }

        /// <summary>
        /// Gets or sets whether the dialog can be cancelled (closed).
        /// </summary>
        public bool CanBeCancelled
        {
            get { return HasFlag(TDF.ALLOW_DIALOG_CANCELLATION); }
            set { SetFlag(TDF.ALLOW_DIALOG_CANCELLATION, value); }
        }

        /// <summary>
        /// Gets or sets which progress bar should be displayed, if any.
        /// </summary>
        public TaskDialogProgressBarStyle ProgressBarStyle
        {
            get
            {
                if (HasFlag(TDF.SHOW_PROGRESS_BAR))
                {
                    if (HasFlag(TDF.SHOW_MARQUEE_PROGRESS_BAR))
                    {
                        return TaskDialogProgressBarStyle.Marquee;
                    }
                    return TaskDialogProgressBarStyle.Standard;
                }
                return TaskDialogProgressBarStyle.None;
            }
            set
            {
                // Each case writes both flags, so the pair always matches one of the three styles.
                // An undefined value throws and leaves the flags unchanged.
                switch (value)
                {
                    case TaskDialogProgressBarStyle.None:
                        SetFlag(TDF.SHOW_PROGRESS_BAR, false);
                        SetFlag(TDF.SHOW_MARQUEE_PROGRESS_BAR, false);
                        break;
                    case TaskDialogProgressBarStyle.Standard:
                        SetFlag(TDF.SHOW_PROGRESS_BAR, true);
                        SetFlag(TDF.SHOW_MARQUEE_PROGRESS_BAR, false);
                        break;
                    case TaskDialogProgressBarStyle.Marquee:
                        SetFlag(TDF.SHOW_PROGRESS_BAR, true);
                        SetFlag(TDF.SHOW_MARQUEE_PROGRESS_BAR, true);
                        break;
                    default:
                        throw new System.ArgumentException();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the dialog can be minimized if there is no parent window.
        /// </summary>
        public bool CanBeMinimized
        {
            get { return HasFlag(TDF.CAN_BE_MINIMIZED); }
            set { SetFlag(TDF.CAN_BE_MINIMIZED, value); }
        }

        /// <summary>
        /// Gets or sets whether or not the Content property supports hyperlink URLs. If true, 
        /// handle the HyperlinkClicked event when a hyperlink is clicked. For more information,
        /// see <see cref="HyperlinkClicked"/>.
        /// </summary>
        public bool ContentSupportsHyperlinks
        {
            get { return HasFlag(TDF.ENABLE_HYPERLINKS); }
            set { SetFlag(TDF.ENABLE_HYPERLINKS, value); }
        }

        /// <summary>
        /// Gets or sets whether or not the expando content is displayed in the footer area.  
        /// </summary>
        public bool ShowExpandedContentInFooter
        {
            get { return HasFlag(TDF.EXPAND_FOOTER_AREA); }
            set { SetFlag(TDF.EXPAND_FOOTER_AREA, value); }
        }

        /// <summary>
        /// Gets or sets whether or not to receive <see cref="TimeElapsed"/> notifications.
        /// </summary>
        public bool TimeElapsedEnabled
        {
            get { return HasFlag(TDF.CALLBACK_TIMER); }
            set { SetFlag(TDF.CALLBACK_TIMER, value); }
        }

        /// <summary>
        /// Gets or sets which button to make to default button
        /// </summary>
        public TaskDialogButtonID DefaultButtonID
        {
            get
            {
                return (TaskDialogButtonID)_taskDialogConfig.nDefaultButton;
            }
            set
            {
                _taskDialogConfig.nDefaultButton = (int)value;
            }
        }

        /// <summary>
        /// Gets or sets whether or not buttons are traditional buttons,
        /// and whether or not they have any images on them.
        /// </summary>
        public TaskDialogCustomButtonStyle CustomButtonStyle
        {
            get
            {
                // NO_ICON is checked first, so it wins if both flags are ever set.
                if (HasFlag(TDF.USE_COMMAND_LINKS_NO_ICON))
                {
                    return TaskDialogCustomButtonStyle.PlainCommandLink;
                }
                if (HasFlag(TDF.USE_COMMAND_LINKS))
                {
                    return TaskDialogCustomButtonStyle.CommandLink;
                }
                return TaskDialogCustomButtonStyle.Button;
            }
            set
            {
                // Any value other than the two command-link styles, including undefined values,
                // falls back to plain buttons.
                switch (value)
                {
                    case TaskDialogCustomButtonStyle.CommandLink:
                        SetFlag(TDF.USE_COMMAND_LINKS, true);
                        SetFlag(TDF.USE_COMMAND_LINKS_NO_ICON, false);
                        break;
                    case TaskDialogCustomButtonStyle.PlainCommandLink:
                        SetFlag(TDF.USE_COMMAND_LINKS, false);
                        SetFlag(TDF.USE_COMMAND_LINKS_NO_ICON, true);
                        break;
                    default:
                        SetFlag(TDF.USE_COMMAND_LINKS, false);
                        SetFlag(TDF.USE_COMMAND_LINKS_NO_ICON, false);
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the custom buttons to display in the dialog.
        /// </summary>
        /// <remarks>
        /// To set the default button, set 
        /// <see cref="TaskDialog.DefaultButtonID"/>.
        /// </remarks>
        public IList<TaskDialogCustomButton> CustomButtons { get; set; }

        /// <summary>
        /// Gets or sets the radio buttons to display in the dialog.
        /// </summary>
        public IList<TaskDialogCustomButton> RadioButtons { get; set; }
        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Raised after window creation.
        /// </summary>
        public event System.EventHandler Created;

        /// <summary>
        /// Raised when a hyperlink is clicked. 
        /// Only fired if <see cref="ContentSupportsHyperlinks"/> is true.
        /// </summary>
        public event System.EventHandler<TaskDialogHyperlinkEventArgs> HyperlinkClicked;

        /// <summary>
        /// Raised after all content is build at end of dialog construction call.
        /// </summary>
        public event System.EventHandler DialogConstructed;

        /// <summary>
        /// Raised when the user clicks the dialog's help button or presses F1.
        /// </summary>
        public event System.EventHandler HelpClicked;

        /// <summary>
        /// Raised approximately every 200ms while the dialog is displayed.
        /// See <see cref="TimeElapsedEnabled"/> for more information.
        /// </summary>
        public event System.EventHandler<TaskDialogTimeElapsedEventArgs> TimeElapsed;

        /// <summary>
        /// Raised before window is destroyed.
        /// </summary>
        public event System.EventHandler Destroyed;

        /// <summary>
        /// Raised when a button is clicked.
        /// </summary>
        public event System.EventHandler<TaskDialogButtonClickedEventArgs> ButtonClicked;
        #endregion

        #region Show Dialog

        /// <summary>
        /// Display the task dialog
        /// </summary>
        public TaskDialogResult Show()
        {
            // Zero lets GetParentWindowHandle choose the owner.
            return Show(System.IntPtr.Zero);
        }

        /// <summary>
        /// Order: an explicit handle wins. With no WPF application the result is zero. Otherwise
        /// the last window with content is used, but only on the application's dispatcher thread.
        /// </summary>
        private static System.IntPtr GetParentWindowHandle(System.IntPtr parentWindowHandle)
        {
          if (parentWindowHandle != System.IntPtr.Zero)
          {
            return parentWindowHandle;
          }
          else if (Application.Current == null)
          {
            return System.IntPtr.Zero;
          }
          else
          {
            // The Windows collection is only read on the application's dispatcher thread. Called
            // from any other thread, the dialog gets no owner.
            var ownerWindow =
                Application.Current.Dispatcher.Equals(System.Windows.Threading.Dispatcher.CurrentDispatcher)
                    ? Application.Current?.Windows
                        .Cast<Window>()
                        .LastOrDefault(window => window.HasContent)
                    : null;
            if (ownerWindow == null)
            {
              return System.IntPtr.Zero;
            }
            var windowInteropHelper = new WindowInteropHelper(ownerWindow);
            // EnsureHandle creates the HWND if the window has not been shown yet, so an owner
            // window found here always yields a nonzero handle.
            return windowInteropHelper.EnsureHandle();
          }
        }

        /// <summary>
        /// Display the task dialog
        /// </summary>
        /// <param name="parentWindowHandle">
        /// The handle of the window that owns the dialog.
        /// <para>
        /// If this argument is NULL, the dialog will be centered on the display monitor that 
        /// has the input focus (the display monitor containing the focused window or, 
        /// if there is no focused window, the monitor containing the mouse cursor).
        /// If this argument is not NULL, the dialog is centered on the monitor that contains 
        /// the owner window. 
        /// </para>
        /// </param>
        public TaskDialogResult Show(System.IntPtr parentWindowHandle)
        {
            // Written before TaskDialogNativeConfig copies the config, so the native copy carries
            // this owner.
            _taskDialogConfig.hwndParent = GetParentWindowHandle(parentWindowHandle);
            // TaskDialogIndirect is modal and returns only when the dialog closes. The using block
            // keeps the config and button arrays alive until then.
            using (var config = new TaskDialogNativeConfig(this))
            {
                int nativeButton, nativeRadioButton;
                bool verificationCheck;
                // Show native dialog
                HR hr = NativeMethods.TaskDialogIndirect(
                    config.Handle,
                    out nativeButton,
                    out nativeRadioButton,
                    out verificationCheck);

                // Check success
                if (hr < 0)
                {
                    throw Marshal.GetExceptionForHR((int)hr);
                }

                // Return button clicked
                return new TaskDialogResult
                {
                    ButtonResult = (TaskDialogButtonID)nativeButton,
                    RadioButtonResult = (TaskDialogButtonID)nativeRadioButton,
                    VerificationFlagChecked = verificationCheck
                };
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Receives every notification from the open dialog. The return value is acted on for
        /// button clicks and timer ticks.
        /// </summary>
        private HR Callback(
            System.IntPtr hwnd,
            TDN notification,
            System.IntPtr wParam, 
            System.IntPtr lParam, 
            System.IntPtr dwRefData)
        {
            switch (notification)
            {
                case TDN.CREATED:
                    // Each event gets a new TaskDialogWindow wrapping hwnd, which handlers use to
                    // post messages to the open dialog.
                    this.Created?.Invoke(new TaskDialogWindow(hwnd), new System.EventArgs());
                    break;
                case TDN.HYPERLINK_CLICKED:
                    this.HyperlinkClicked?.Invoke(
                        new TaskDialogWindow(hwnd),
                        new TaskDialogHyperlinkEventArgs(Marshal.PtrToStringUni(lParam)));
                    break;
                case TDN.TIMER:
                    return OnTimerNotification(hwnd, wParam);
                case TDN.DIALOG_CONSTRUCTED:
                    this.DialogConstructed?.Invoke(new TaskDialogWindow(hwnd), new System.EventArgs());
                    break;
                case TDN.HELP:
                    this.HelpClicked?.Invoke(new TaskDialogWindow(hwnd), new System.EventArgs());
                    break;
                case TDN.DESTROYED:
                    this.Destroyed?.Invoke(new TaskDialogWindow(hwnd), new System.EventArgs());
                    break;
                case TDN.BUTTON_CLICKED:
                    var buttonEventArgs = new TaskDialogButtonClickedEventArgs(
                        (TaskDialogButtonID)wParam.ToInt32());
                    this.ButtonClicked?.Invoke(new TaskDialogWindow(hwnd), buttonEventArgs);
                    // S_FALSE keeps the dialog open after the click; S_OK lets it close.
                    return buttonEventArgs.Cancelled ? HR.S_FALSE : HR.S_OK;
            }

            return HR.S_OK;
        }

        /// <summary>
        /// wParam is milliseconds since the dialog opened or the timer was last reset. For example,
        /// 400 gives an ElapsedTime of 0.4 seconds.
        /// </summary>
        private HR OnTimerNotification(
            System.IntPtr hwnd,
            System.IntPtr wParam)
        {
            var timerEventArgs = new TaskDialogTimeElapsedEventArgs(
                System.TimeSpan.FromMilliseconds(wParam.ToInt64()));
            this.TimeElapsed?.Invoke(new TaskDialogWindow(hwnd), timerEventArgs);
            // S_FALSE asks the dialog to reset its elapsed-time counter to zero.
            return timerEventArgs.ResetElapsedTime ? HR.S_FALSE : HR.S_OK;
        }
        #endregion
    }
}
