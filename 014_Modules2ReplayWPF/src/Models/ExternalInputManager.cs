namespace Modules2.Replay.WPF
{
	/// <summary>
	/// The external inputs of the window.
	/// </summary>
	public class ExternalInputManager
	{
		/// <summary>
		/// No view here shows an input's macro state, so there is nothing to refresh.
		/// </summary>
		public void ForceUpdateOnInputsMacroState()
		{
		}
	}
}
