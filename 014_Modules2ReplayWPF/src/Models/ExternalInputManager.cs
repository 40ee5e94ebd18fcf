using System;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// Tells the external inputs' views to show their macro state again.
	/// </summary>
	public class ExternalInputManager
	{
		public event EventHandler InputsMacroStateChanged;

		public void ForceUpdateOnInputsMacroState()
		{
			InputsMacroStateChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
