using System;
using System.Runtime.InteropServices;
using SystemDialogs.Native;

namespace SystemDialogs
{
	/// <summary>
	/// Holds unmanaged copies of one dialog's config and button arrays. All of them must stay alive
	/// for as long as the native dialog reads Handle.
	/// </summary>
	internal class TaskDialogNativeConfig : IDisposable
	{
		private TaskDialogNativeButtonCollection _customButtons;
		private TaskDialogNativeButtonCollection _radioButtons;

		public TaskDialogNativeConfig(TaskDialog taskDialog)
		{
			// Retrieve config from dialog.
			var config = taskDialog.GetConfig();

			// Custom buttons
			_customButtons = new TaskDialogNativeButtonCollection(taskDialog.CustomButtons);
			// An empty list gives a zero pointer and a count of zero.
			config.pButtons = _customButtons.NativeArrayHandle;
			config.cButtons = _customButtons.NativeArrayLength;

			// Radio buttons
			_radioButtons = new TaskDialogNativeButtonCollection(taskDialog.RadioButtons);
			config.pRadioButtons = _radioButtons.NativeArrayHandle;
			config.cRadioButtons = _radioButtons.NativeArrayLength;

			// Config to send off to Unmanaged DLL
			Handle =
				Marshal.AllocHGlobal(
					Marshal.SizeOf(typeof(TASKDIALOGCONFIG)));
			// The callback pointer and marshaled strings go into this new block. fDeleteOld is
			// false because the block holds nothing yet.
			Marshal.StructureToPtr(config, Handle, false);
		}

		~TaskDialogNativeConfig() { Dispose(false); }

		public IntPtr Handle { get; private set; }

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Frees the config block with its marshaled strings and then both button arrays. Call
			// this only after native use of Handle has ended.
			if (Handle != System.IntPtr.Zero)
			{
				Marshal.DestroyStructure(Handle, typeof(TASKDIALOGCONFIG));
				Marshal.FreeHGlobal(Handle);
				Handle = System.IntPtr.Zero;
			}

			_customButtons?.Dispose();
			_customButtons = null;

			_radioButtons?.Dispose();
			_radioButtons = null;
		}
		#endregion
	}
}
