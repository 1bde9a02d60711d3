/*
 * Intercepts chosen key combinations system-wide and runs a callback for each, swallowing the
 * keystroke so other applications never see it. A dedicated background STA thread creates a
 * dispatcher, installs a low-level keyboard hook and then pumps messages; the hook callback runs
 * on that thread. Registration and removal are marshalled onto the same thread with
 * Dispatcher.Invoke, so the lookup table is only read and written there. Both calls block until
 * the thread has signalled that its dispatcher exists. A timer periodically swaps in a fresh hook,
 * and disposal removes the hook, stops the dispatcher and joins the thread.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.Input.KeyboardAndMouse;
using Windows.Win32.UI.WindowsAndMessaging;

using Microsoft.Extensions.Logging;

using Common;

namespace VelreTix;

public class KeyboardHotkeyMonitor : SafeDisposable
{
    /// <summary>
    /// Every 5000 ms the timer installs a new hook and removes the old one.
    /// </summary>
    private const int RestartHookIntervalMs = 5000;

    /// <summary>
    /// Only key-down messages are matched, so key-up messages always go on to the next hook.
    /// </summary>
    private const uint WM_KEYDOWN = 0x0100;
    private const uint WM_SYSKEYDOWN = 0x0104;

    private readonly ILogger logger;
    private readonly Thread thread;
    private Dispatcher dispatcher;

    /// <summary>
    /// Held in a field so the delegate stays referenced while native code holds a pointer to it; a
    /// collected delegate would crash the callback.
    /// </summary>
    private HOOKPROC hookProc;
    private HHOOK hHook;

    /// <summary>
    /// Indexed by virtual key code 0–255; a null slot means nothing is registered for that key, and
    /// the inner dictionary maps an exact modifier combination to its action.
    /// </summary>
    private readonly Dictionary<ModifierKeys, Action>[] keys = new Dictionary<ModifierKeys, Action>[256];

    private Timer timer;

    /// <summary>
    /// Completed once the dispatcher is assigned and the hook installed; register and unregister
    /// wait on it so they never use a null dispatcher.
    /// </summary>
    private readonly TaskCompletionSource<bool> threadStarted = new();
    /// <summary>
    /// Passed as the module handle that SetWindowsHookEx requires.
    /// </summary>
    private readonly FreeLibrarySafeHandle userLibrary = PInvoke.LoadLibrary("User32");

    public KeyboardHotkeyMonitor(ILogger<KeyboardHotkeyMonitor> logger)
    {
        this.logger = logger;

        // A background thread does not keep the process alive, and STA is set so a dispatcher can
        // run on it.
        thread = new Thread(ThreadProc)
        {
            Name = "Low-level keyboard hook",
            IsBackground = true,
            Priority = ThreadPriority.Highest
        };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
    }

    public void RegisterHotkey(int virtualKeyCode, ModifierKeys modifiers, Action action)
    {
        if (virtualKeyCode < 0 || virtualKeyCode > 255)
        {
            throw new ArgumentOutOfRangeException(nameof(virtualKeyCode));
        }

        if (action is null)
        {
            throw new ArgumentNullException(nameof(action));
        }

        if (!threadStarted.Task.IsCompleted)
        {
            threadStarted.Task.Wait();
        }

        // Holding the dispose lock keeps the dispatcher from being shut down between the
        // IsDisposed check and the Invoke.
        lock (InternalDisposeLockObject)
        {
            if (IsDisposed)
            {
                return;
            }

            // Invoke is synchronous, so the duplicate exception below is rethrown to the caller.
            dispatcher.Invoke(() =>
            {
                var dict = keys[virtualKeyCode];
                if (dict is null)
                {
                    dict = new Dictionary<ModifierKeys, Action>();
                    keys[virtualKeyCode] = dict;
                }

                // Registering Ctrl+F5 twice throws, while Ctrl+Shift+F5 is a separate entry under
                // the same key.
                if (dict.ContainsKey(modifiers))
                {
                    throw new InvalidOperationException("Hotkey is already registered.");
                }

                dict[modifiers] = action;
            });
        }
    }

    public void UnregisterHotkey(int virtualKeyCode, ModifierKeys modifiers)
    {
        if (virtualKeyCode < 0 || virtualKeyCode > 255)
        {
            throw new ArgumentOutOfRangeException(nameof(virtualKeyCode));
        }

        if (!threadStarted.Task.IsCompleted)
        {
            threadStarted.Task.Wait();
        }

        lock (InternalDisposeLockObject)
        {
            if (IsDisposed)
            {
                return;
            }

            dispatcher.Invoke(() =>
            {
                var dict = keys[virtualKeyCode];
                if (dict is not null)
                {
                    dict.Remove(modifiers);
                    // Clearing an emptied slot lets the hook skip the modifier checks for that
                    // key.
                    if (dict.Count == 0)
                    {
                        keys[virtualKeyCode] = null;
                    }
                }
            });
        }
    }

    private void ThreadProc()
    {
        try
        {
            dispatcher = Dispatcher.CurrentDispatcher;

            hookProc = LowLevelKeyboardProc;

            AppLogger.Logger.Info("Starting keyboard hook");
            // Thread id 0 makes the hook global, so it sees keystrokes for every application.
            hHook = PInvoke.SetWindowsHookEx(WINDOWS_HOOK_ID.WH_KEYBOARD_LL, hookProc, (HINSTANCE)userLibrary.DangerousGetHandle(), 0);
            if (hHook.IsNull)
            {
                AppLogger.Logger.Error("Failed to set up keyboard hook");
            }

            // Configure the timer to recreate the hook before Windows kills it
            timer = new Timer(TimerCallback, null, RestartHookIntervalMs, RestartHookIntervalMs);

            threadStarted.SetResult(true);

            // Pumps messages until InvokeShutdown; the hook callbacks are delivered through this
            // loop.
            Dispatcher.Run();

            AppLogger.Logger.Info("Keyboard hook thread exited normally");
        }
        catch (Exception ex)
        {
            AppLogger.Logger.Error("Keyboard hook thread exited with error", ex);
        }
    }

    /// <summary>
    /// Runs on a thread-pool thread; the lock keeps disposal from running in the middle of a hook
    /// swap.
    /// </summary>
    private void TimerCallback(object state)
    {
        lock (InternalDisposeLockObject)
        {
            try
            {
                if (IsDisposed)
                {
                    return;
                }

                dispatcher.Invoke(() =>
                {
                    // The new hook is installed before the old one is removed, so keystrokes are
                    // covered throughout the swap.
                    var newHook = PInvoke.SetWindowsHookEx(WINDOWS_HOOK_ID.WH_KEYBOARD_LL, hookProc, (HINSTANCE)userLibrary.DangerousGetHandle(), 0);
                    if (newHook.IsNull)
                    {
                        AppLogger.Logger.Error("Failed to set up keyboard hook");
                    }

                    if (!PInvoke.UnhookWindowsHookEx(hHook))
                    {
                        AppLogger.Logger.Warn("Failed to remove keyboard hook");
                    }
                    hHook = newHook;
                });
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error in timer callback");
            }
        }
    }

    private unsafe LRESULT LowLevelKeyboardProc(int code, WPARAM wParam, LPARAM lParam)
    {
        // A negative code means the message must be passed on untouched.
        if (code >= 0)
        {
            if (wParam == WM_KEYDOWN || wParam == WM_SYSKEYDOWN)
            {
                // lParam points to a KBDLLHOOKSTRUCT, whose first field is the virtual key code.
                var keyCode = Marshal.ReadInt32(lParam);
                if (keyCode >= 0 && keyCode <= 255)
                {
                    var dict = keys[keyCode];
                    if (dict is not null)
                    {
                        var modifiers = ModifierKeys.None;

                        // The high bit 0x8000 means the key is down right now. Holding Ctrl+Shift
                        // while pressing K gives Control|Shift, which matches only an entry
                        // registered with exactly Control|Shift, not one registered with Control
                        // alone.
                        if ((PInvoke.GetAsyncKeyState(((int)VIRTUAL_KEY.VK_CONTROL)) & 0x8000) != 0)
                        {
                            modifiers |= ModifierKeys.Control;
                        }

                        if ((PInvoke.GetAsyncKeyState((int)VIRTUAL_KEY.VK_MENU) & 0x8000) != 0)
                        {
                            modifiers |= ModifierKeys.Alt;
                        }

                        if ((PInvoke.GetAsyncKeyState((int)VIRTUAL_KEY.VK_SHIFT) & 0x8000) != 0)
                        {
                            modifiers |= ModifierKeys.Shift;
                        }

                        if ((PInvoke.GetAsyncKeyState((int)VIRTUAL_KEY.VK_LWIN) & 0x8000) != 0
                            || (PInvoke.GetAsyncKeyState((int)VIRTUAL_KEY.VK_RWIN) & 0x8000) != 0)
                        {
                            modifiers |= ModifierKeys.Windows;
                        }

                        if (dict.TryGetValue(modifiers, out var action))
                        {
                            // The action is queued to the thread pool so the hook returns quickly,
                            // and returning 1 keeps the keystroke from reaching the next hook or
                            // the application.
                            ThreadPool.QueueUserWorkItem(InvokeAction, action);
                            return (LRESULT)1;
                        }
                    }
                }
            }
        }

        // Keys with no matching entry continue down the hook chain.
        return PInvoke.CallNextHookEx(hHook, code, wParam, lParam);
    }

    private void InvokeAction(object state)
    {
        var action = (Action)state;
        action();
    }

    /// <summary>
    /// The timer is disposed only on explicit disposal; InvokeShutdown ends Dispatcher.Run on the
    /// hook thread, and Join waits for that thread to finish.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        AppLogger.Logger.Info("Stopping keyboard hook");

        if (disposing)
        {
            timer?.Dispose();
        }

        if (!PInvoke.UnhookWindowsHookEx(hHook))
        {
            AppLogger.Logger.Warn("Failed to remove keyboard hook");
        }

        dispatcher?.InvokeShutdown();
        thread?.Join();
    }
}
