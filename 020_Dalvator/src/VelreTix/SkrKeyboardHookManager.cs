/*
 * Runs one process-wide low-level keyboard hook on a dedicated STA thread with its own Dispatcher,
 * and maps key-down events to registered actions. RegisterHotkey and UnregisterHotkey wait for
 * that thread to start, then change the lookup table through the dispatcher, so writes happen on
 * the hook thread. On a key-down, the hook reads the virtual-key code, builds the current
 * Ctrl/Alt/Shift state and, on a match, queues the action to the thread pool and swallows the key.
 * A timer reinstalls the hook every five seconds, and Dispose stops the timer, removes the hook
 * and ends the thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;

using Common;

using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.Input.KeyboardAndMouse;
using Windows.Win32.UI.WindowsAndMessaging;

namespace VelreTix;

public class SkrKeyboardHookManager: SafeDisposable
{
	/// <summary>
	/// Used as both the first delay and the repeat period of the reinstall timer.
	/// </summary>
	private const int RestartHookIntervalMs = 5000;
	/// <summary>
	/// Alt combinations arrive as WM_SYSKEYDOWN rather than WM_KEYDOWN, so both are checked.
	/// </summary>
	private const uint WM_KEYDOWN = 0x0100;
	private const uint WM_SYSKEYDOWN = 0x0104;
	private readonly Thread thread;
	private Dispatcher? dispatcher;
	/// <summary>
	/// The delegate is held in a field so it stays reachable while native code holds the hook.
	/// </summary>
	private HOOKPROC? hookProc;
	private HHOOK hHook;
	private Timer? timer;

	/// <summary>
	/// The lookup table for key handling.
	/// </summary>
	private readonly Dictionary<ModifierKeys, Action>?[] keys = new Dictionary<ModifierKeys, Action>[Byte.MaxValue + 1];

	/// <summary>
	/// The hook thread completes this once the dispatcher and hook are set up, and callers wait on
	/// it before using the dispatcher.
	/// </summary>
	private readonly TaskCompletionSource<bool> threadStarted = new(); // To handle the key interception properly we need to spawn dedicated thread:
	// https://devblogs.microsoft.com/oldnewthing/20050117-14/?p=36573

	private readonly FreeLibrarySafeHandle userLibrary = PInvoke.LoadLibrary("User32");

	/// <summary>
	/// Creating the instance at type initialisation starts the hook thread.
	/// </summary>
	public static SkrKeyboardHookManager Instance { get; } = new SkrKeyboardHookManager();

	private SkrKeyboardHookManager()
	{
		// A background thread does not keep the process alive, and the dispatcher loop gives the
		// hook the message pump it needs.
		this.thread = new(this.ThreadProc) {
			Name = "Low-level keyboard hook",
			IsBackground = true,
			Priority = ThreadPriority.Highest
		};
		this.thread.SetApartmentState(ApartmentState.STA);
		this.thread.Start(); // Let's spin hookThread for hooking
	}

	public void RegisterHotkey(int virtualKeyCode, ModifierKeys modifiers, Action action)
	{
		// Codes index the 256-slot lookup array, so only 0 to 255 are accepted.
		if (virtualKeyCode < 0 || virtualKeyCode > Byte.MaxValue) {
			throw new ArgumentOutOfRangeException(nameof(virtualKeyCode));
		}
		if (action == null) {
			throw new ArgumentNullException(nameof(action));
		}

		// This blocks until ThreadProc has assigned the dispatcher.
		if (!this.threadStarted.Task.IsCompleted) { // Invokes this method are required after the thread start
			this.threadStarted.Task.Wait();
		}

		lock (InternalDisposeLockObject) {
			if (this.IsDisposed) {
				return;
			}

			// Invoke runs the delegate on the hook thread and rethrows its exceptions here, so a
			// duplicate reaches the caller.
			this.dispatcher!.Invoke(delegate {
				Dictionary<ModifierKeys, Action>? actions = this.keys[virtualKeyCode];
				if (actions == null) {
					actions = new();
					keys[virtualKeyCode] = actions;
				}
				// Each key-and-modifier pair holds one action: registering S with Control twice
				// throws, while S with Control and S with Alt can coexist.
				if (actions.ContainsKey(modifiers)) {
					throw new InvalidOperationException("Hotkey is already registered.");
				}
				actions[modifiers] = action;
			});
		}
	}

	public void UnregisterHotkey(int virtualKeyCode, ModifierKeys modifiers)
	{
		if (virtualKeyCode < 0 || virtualKeyCode > Byte.MaxValue) {
			throw new ArgumentOutOfRangeException(nameof(virtualKeyCode));
		}

		if (!this.threadStarted.Task.IsCompleted) { // Invokes this method are required after the thread start
			this.threadStarted.Task.Wait();
		}

		lock (InternalDisposeLockObject) {
			if (this.IsDisposed) {
				return;
			}

			this.dispatcher!.Invoke(delegate {
				Dictionary<ModifierKeys, Action>? actions = this.keys[virtualKeyCode];
				if (actions != null) {
					actions.Remove(modifiers);
					// An emptied slot goes back to null, so the hook skips that key.
					if (actions.Count == 0) {
						this.keys[virtualKeyCode] = null;
					}
				}
			});
		}
	}

	private void ThreadProc()
	{
		try {
			// CurrentDispatcher creates the dispatcher bound to this thread.
			this.dispatcher = Dispatcher.CurrentDispatcher;

			// Set up a native Windows hook, for hooking low level keyboard events
			this.hookProc = this.LowLevelKeyboardProc;

			AppLogger.Logger.Info("Starting keyboard hook");
			// A thread id of 0 makes the hook global to the desktop.
			this.hHook = PInvoke.SetWindowsHookEx(WINDOWS_HOOK_ID.WH_KEYBOARD_LL, this.hookProc, (HINSTANCE)this.userLibrary.DangerousGetHandle(), 0); // SetWindowsHookEx - installs an application-defined hook procedure into a hook chain.
			if (this.hHook.IsNull) {
				AppLogger.Logger.Error("Failed to set up keyboard hook");
			}

			// Interval required due to a link:
			// https://stackoverflow.com/questions/40606762/installing-low-level-hooks-globally-after-a-system-such-as-antivirus-hooked-the
			this.timer = new(this.TimerCallback, null, RestartHookIntervalMs, RestartHookIntervalMs);

			// This is signalled after setup whether or not the hook was installed.
			this.threadStarted.SetResult(true);

			// Runs the message loop that delivers hook calls and Invoke requests until
			// InvokeShutdown.
			Dispatcher.Run();
			AppLogger.Logger.Info("Keyboard hook thread exited normally");
		}
		catch (Exception ex)
		{
			AppLogger.Logger.Error("Keyboard hook thread exited with error", ex);
		}
	}

	/// <summary>
	/// Timer callback to support the link below:
	/// https://stackoverflow.com/questions/40606762/installing-low-level-hooks-globally-after-a-system-such-as-antivirus-hooked-the
	/// </summary>
	private void TimerCallback(object? state)
	{
		// The callback runs on a timer thread, so the swap is sent to the hook thread.
		lock (InternalDisposeLockObject) {
			if (this.IsDisposed) {
				return;
			}

			// Need to update thread which runs dispatcher
			// https://stackoverflow.com/questions/49891982/updating-a-windows-hook-within-a-non-ui-thread
			this.dispatcher!.Invoke(delegate {
				// Must install new hook before removing the old to support the link below:
				// https://source.dot.net/#System.Drawing.Common/Interop/User32/WindowHooks.cs
				HHOOK newHook = PInvoke.SetWindowsHookEx(WINDOWS_HOOK_ID.WH_KEYBOARD_LL, this.hookProc!, (HINSTANCE)this.userLibrary.DangerousGetHandle(), 0);
				if (newHook.IsNull) {
					AppLogger.Logger.Error("Failed to set up keyboard hook");
				}

				if (!PInvoke.UnhookWindowsHookEx(this.hHook)) {
					AppLogger.Logger.Warn("Failed to remove keyboard hook");
				}

				this.hHook = newHook;
			});
		}
	}

	private LRESULT LowLevelKeyboardProc(int code, WPARAM wParam, LPARAM lParam)
	{
		// Negative codes go straight to CallNextHookEx without processing.
		if (code >= 0) {
			if (wParam == (WPARAM)WM_KEYDOWN || wParam == (WPARAM)WM_SYSKEYDOWN) {
				// lParam points to a KBDLLHOOKSTRUCT whose first 32-bit field is vkCode.
				int vkCode = Marshal.ReadInt32((IntPtr)lParam);
				if (vkCode >= 0 && vkCode <= Byte.MaxValue) {
					Dictionary<ModifierKeys, Action>? actions = this.keys[vkCode];
					if (actions != null) {
						ModifierKeys modifiers = ModifierKeys.None;
						// Bit 0x8000 is set while the key is down, and VK_CONTROL, VK_MENU and
						// VK_SHIFT cover both sides. The match must be exact: Ctrl+Shift+S does
						// not fire an S registered with Control only.
						if ((PInvoke.GetAsyncKeyState((int)VIRTUAL_KEY.VK_CONTROL) & 0x8000) != 0) {
							modifiers |= ModifierKeys.Control;
						}
						if ((PInvoke.GetAsyncKeyState((int)VIRTUAL_KEY.VK_MENU) & 0x8000) != 0) {
							modifiers |= ModifierKeys.Alt;
						}
						if ((PInvoke.GetAsyncKeyState((int)VIRTUAL_KEY.VK_SHIFT) & 0x8000) != 0) {
							modifiers |= ModifierKeys.Shift;
						}
						if (actions.TryGetValue(modifiers, out Action? action)) {
							// The action is queued so the hook returns quickly. Returning 1
							// swallows the key, so the next hooks and the target window do not see
							// it.
							ThreadPool.QueueUserWorkItem(this.InvokeAction, action);
							return (LRESULT)1;
						}
					}
				}
			}
		}
		// Every other event is passed on to the next hook.
		return PInvoke.CallNextHookEx(this.hHook, code, wParam, lParam);
	}

	private void InvokeAction(object? state)
	{
		((Action)state!)();
	}

	protected override void Dispose(bool disposing)
	{
		AppLogger.Logger.Info("Stopping keyboard hook");

		if (disposing) {
			// The reinstall timer is stopped before the hook is removed.
			this.timer?.Dispose(); // https://stackoverflow.com/questions/40606762/installing-low-level-hooks-globally-after-a-system-such-as-antivirus-hooked-the
		}

		if (!PInvoke.UnhookWindowsHookEx(this.hHook)) { // Removes a hook procedure installed in a hook chain by the SetWindowsHookEx function.
			AppLogger.Logger.Warn("Failed to remove keyboard hook");
		}

		// This ends Dispatcher.Run so ThreadProc returns, and Join waits for that.
		this.dispatcher?.InvokeShutdown();
		this.thread?.Join();
	}
}
