using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// A low-level mouse hook that reports the left button's release anywhere on the desktop, so
	/// a pan-and-zoom drag ends even when the button is let go outside the window.
	/// </summary>
	public sealed class MouseController
	{
		private const int WH_MOUSE_LL = 14;

		private delegate IntPtr LowLevelMouseProc(int nCode, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", SetLastError = true)]
		private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelMouseProc lpfn, IntPtr hMod, uint dwThreadId);

		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool UnhookWindowsHookEx(IntPtr hhk);

		[DllImport("user32.dll")]
		private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr GetModuleHandle(string lpModuleName);

		private readonly LowLevelMouseProc m_proc;
		private IntPtr m_hook = IntPtr.Zero;

		public MouseController()
		{
			m_proc = HookCallback;
		}

		public event Action<MSLLHOOKSTRUCT> LeftButtonUp;

		/// <summary>
		/// Installs the hook once; further calls do nothing while it is installed.
		/// </summary>
		public void Hook()
		{
			if (m_hook != IntPtr.Zero)
				return;
			using (ProcessModule module = Process.GetCurrentProcess().MainModule)
			{
				m_hook = SetWindowsHookEx(WH_MOUSE_LL, m_proc, GetModuleHandle(module.ModuleName), 0);
			}
		}

		public void Unhook()
		{
			if (m_hook == IntPtr.Zero)
				return;
			UnhookWindowsHookEx(m_hook);
			m_hook = IntPtr.Zero;
		}

		private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
		{
			if (nCode >= 0 && (MouseMessages)wParam.ToInt32() == MouseMessages.WM_LBUTTONUP)
			{
				MSLLHOOKSTRUCT data = (MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(MSLLHOOKSTRUCT));
				LeftButtonUp?.Invoke(data);
			}
			return CallNextHookEx(m_hook, nCode, wParam, lParam);
		}
	}
}
