using System;

namespace SystemDialogs.Native
{
  /// <summary>
  /// Bit values combine with | into one flags word; each member must stay a distinct single bit so
  /// OR-ed options never collide.
  /// </summary>
  [Flags]
  internal enum TDF
  {
    ENABLE_HYPERLINKS              = 0x0001,
    USE_HICON_MAIN                 = 0x0002,
    USE_HICON_FOOTER               = 0x0004,
    ALLOW_DIALOG_CANCELLATION      = 0x0008,
    USE_COMMAND_LINKS              = 0x0010,
    USE_COMMAND_LINKS_NO_ICON      = 0x0020,
    EXPAND_FOOTER_AREA             = 0x0040,
    EXPANDED_BY_DEFAULT            = 0x0080,
    VERIFICATION_FLAG_CHECKED      = 0x0100,
    SHOW_PROGRESS_BAR              = 0x0200,
    SHOW_MARQUEE_PROGRESS_BAR      = 0x0400,
    CALLBACK_TIMER                 = 0x0800,
    POSITION_RELATIVE_TO_WINDOW    = 0x1000,
    RTL_LAYOUT                     = 0x2000,
    NO_DEFAULT_RADIO_BUTTON        = 0x4000,
    CAN_BE_MINIMIZED               = 0x8000,
    NO_SET_FOREGROUND              = 0x00010000, // Don't call SetForegroundWindow() when activating the dialog
    /// <summary>
    /// Sits far above the other bits, leaving a gap after NO_SET_FOREGROUND; the value must match
    /// the native flag exactly, not follow the sequence.
    /// </summary>
    SIZE_TO_CONTENT                = 0x01000000
  }
  
  /// <summary>
  /// Message IDs are offsets from WM.USER, so any value change sends a different message to the
  /// dialog window.
  /// </summary>
  internal enum TDM : uint
  {
    NAVIGATE_PAGE = ((uint)WM.USER+101),                            // Navigate to a different page.
    CLICK_BUTTON = ((uint)WM.USER+102),                             // wParam = Button ID
    SET_MARQUEE_PROGRESS_BAR = ((uint)WM.USER+103),                 // wParam = 0 (nonMarquee) wParam != 0 (Marquee)
    SET_PROGRESS_BAR_STATE = ((uint)WM.USER+104),                   // wParam = new progress state
    SET_PROGRESS_BAR_RANGE = ((uint)WM.USER+105),                   // lParam = MAKELPARAM (nMinRange, nMaxRange)
    SET_PROGRESS_BAR_POS = ((uint)WM.USER+106),                     // wParam = new position
    SET_PROGRESS_BAR_MARQUEE = ((uint)WM.USER+107),                 // wParam = 0 (stop marquee), wParam != 0 (start marquee), lparam = speed (milliseconds between repaints)
    SET_ELEMENT_TEXT = ((uint)WM.USER+108),                         // wParam = element (TASKDIALOG_ELEMENTS), lParam = new element text (LPCWSTR)
    /// <summary>
    /// No member uses WM.USER+109; numbers must keep matching the native messages, so don't
    /// renumber to close the gap.
    /// </summary>
    CLICK_RADIO_BUTTON = ((uint)WM.USER+110),                       // wParam = Radio Button ID
    ENABLE_BUTTON = ((uint)WM.USER+111),                            // lParam = 0 (disable), lParam != 0 (enable), wParam = Button ID
    ENABLE_RADIO_BUTTON = ((uint)WM.USER+112),                      // lParam = 0 (disable), lParam != 0 (enable), wParam = Radio Button ID
    CLICK_VERIFICATION = ((uint)WM.USER+113),                       // wParam = 0 (unchecked), 1 (checked), lParam = 1 (set key focus)
    UPDATE_ELEMENT_TEXT = ((uint)WM.USER+114),                      // wParam = element (TASKDIALOG_ELEMENTS), lParam = new element text (LPCWSTR)
    SET_BUTTON_ELEVATION_REQUIRED_STATE = ((uint)WM.USER+115),      // wParam = Button ID, lParam = 0 (elevation not required), lParam != 0 (elevation required)
    /// <summary>
    /// How lParam is read depends on the USE_HICON_MAIN and USE_HICON_FOOTER flags chosen when the
    /// dialog was created.
    /// </summary>
    UPDATE_ICON = ((uint)WM.USER+116)                               // wParam = icon element (TASKDIALOG_ICON_ELEMENTS), lParam = new icon (hIcon if TDF_USE_HICON_* was set, PCWSTR otherwise)
  }

  internal enum WM
  {
    /// <summary>
    /// 0x0400 (1024) is the base for private window messages; NAVIGATE_PAGE is therefore 1024 + 101
    /// = 1125.
    /// </summary>
    USER                = 0x0400
  }
}
