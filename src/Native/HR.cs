/*
 * HRESULT codes; Callback returns S_FALSE to cancel a click or reset the timer.
 */
namespace SystemDialogs.Native
{
	internal enum HR : int
	{
		S_OK = 0,
		S_FALSE = 1
	}
}
