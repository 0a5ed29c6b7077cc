/*
 * Copies a sequence of custom or radio buttons into one unmanaged array of TASKDIALOG_BUTTON
 * structs and frees that array on disposal. TaskDialogNativeConfig stores NativeArrayHandle and
 * NativeArrayLength in the config, so this memory must outlive the native dialog call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using SystemDialogs.Native;

namespace SystemDialogs
{
	internal class TaskDialogNativeButtonCollection : System.IDisposable
	{
		private List<System.IntPtr> _nativePtrs = new List<System.IntPtr>();

		public TaskDialogNativeButtonCollection(IEnumerable<TaskDialogCustomButtonBase> managedButtons)
		{
			// Empty input allocates nothing: the handle stays zero, the length stays 0, and
			// Dispose has nothing to free.
			if (managedButtons.Count() == 0)
			{
				return;
			}

			// Create array of buttons
			var arrayHandle =
				Marshal.AllocHGlobal(
					managedButtons.Count() * Marshal.SizeOf(typeof(TASKDIALOG_BUTTON)));

			try
			{
				// Marshal managed buttons to native
				var elementHandle = arrayHandle;
				foreach (var managedButton in managedButtons)
				{
					var nativeButton = new TASKDIALOG_BUTTON()
					{
						pszButtonText = managedButton.Text,
						nButtonID = (int)managedButton.ID
					};
					// fDeleteOld is false because the block is fresh; each button's text is
					// marshaled into a new native string.
					Marshal.StructureToPtr(nativeButton, elementHandle, false);
					// Advances by one element size; with a size of 12 bytes, the third button
					// starts at offset 24.
					elementHandle =
						System.IntPtr.Add(
							elementHandle,
							Marshal.SizeOf(typeof(TASKDIALOG_BUTTON)));
				}

				// Store the native buttons
				_nativePtrs.Add(arrayHandle);

				// Public properties
				this.NativeArrayHandle = arrayHandle;
				this.NativeArrayLength = managedButtons.Count();
			}
			catch
			{
				Marshal.FreeHGlobal(arrayHandle);
				throw;
			}
		}

		public System.IntPtr NativeArrayHandle { get; }

		public int NativeArrayLength { get; }

		~TaskDialogNativeButtonCollection() { Dispose(false); }

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			foreach (var ptr in _nativePtrs)
			{
				// Walks with the same stride used when writing, destroying each element's
				// marshaled text before the block is freed.
				for (var i = 0; i < NativeArrayLength; i++)
				{
					Marshal.DestroyStructure(
						System.IntPtr.Add(ptr, i * Marshal.SizeOf(typeof(TASKDIALOG_BUTTON))),
						typeof(TASKDIALOG_BUTTON));
				}
				Marshal.FreeHGlobal(ptr);
			}
			_nativePtrs.Clear();
		}

		#endregion
	}
}
