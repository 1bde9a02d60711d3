using Common;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.Input.KeyboardAndMouse;
using Windows.Win32.UI.WindowsAndMessaging;

namespace KeyboardHook
{
    /// <summary>
    /// provides a way to monitor globally registered keyboard hotkeys
    /// </summary>
    public sealed partial class KeyboardHotkeyMonitor : SafeDisposable
    {
        /// <summary>
        /// Interval at which the low-level hook is re-installed, because the system can silently
        /// drop a hook whose callback takes too long to return.
        /// </summary>
        private static readonly TimeSpan RestartHookInterval = TimeSpan.FromSeconds(5d);
        /// <summary>
        /// The module handle passed to SetWindowsHookEx comes from this library; it stays loaded
        /// for the life of the process, so the handle remains valid for every hook and re-hook.
        /// </summary>
        private static readonly Windows.Win32.FreeLibrarySafeHandle userLibrary = PInvoke.LoadLibrary("User32");

        private readonly ILogger logger;
        private readonly Thread thread;
        private readonly TaskCompletionSource<bool> threadInitialized;
        /// <summary>
        /// The delegate is kept in a field so it is not garbage collected while native code still
        /// holds a pointer to it through the installed hook.
        /// </summary>
        private readonly HOOKPROC hookProc;
        /// <summary>
        /// Indexed by virtual key code 0..255. A slot stays null until a combination for that key
        /// is registered, and it goes back to null when its last combination is removed. Only the
        /// hook thread reads or writes this table.
        /// </summary>
        private readonly Dictionary<KeyModifiers, int>[] hotkeys = new Dictionary<KeyModifiers, int>[0x100];
        private HHOOK hHook;
        /// <summary>
        /// Volatile because callers on other threads read it to marshal work. It is null before the
        /// thread starts and after it exits.
        /// </summary>
        private volatile Dispatcher dispatcher;
        private DispatcherTimer restartTimer;
        /// <summary>
        /// At most one capture is pending at a time. It is only touched on the hook thread.
        /// </summary>
        private CaptureRequest captureRequest;
        private readonly AsyncEventInvoker<KeyboardHotkeyPressedEventArgs> hotkeyPressedEventInvoker;
        private readonly AsyncEventInvoker<KeyboardHotkeyCapturePreviewEventArgs> hotkeyCapturePreviewEventInvoker;

        /// <summary>
        /// indicates that a keyboard hotkey is pressed
        /// </summary>
        public event EventHandler<KeyboardHotkeyPressedEventArgs> HotkeyPressed
        {
            add
            {
                hotkeyPressedEventInvoker.Subscribe(value);
            }
            remove
            {
                hotkeyPressedEventInvoker.Unsubscribe(value);
            }
        }

        /// <summary>
        /// raises the <see cref="HotkeyPressed"/> event
        /// </summary>
        /// <param name="hotkeyId">the hotkey ID that is pressed</param>
        private void RaiseHotkeyPressed(int hotkeyId)
        {
            hotkeyPressedEventInvoker.InvokeAsync(this, new KeyboardHotkeyPressedEventArgs(hotkeyId));
        }

        /// <summary>
        /// indicates that the hotkey capturing process is started/is capturing/is stopped
        /// </summary>
        public event EventHandler<KeyboardHotkeyCapturePreviewEventArgs> HotkeyCapturePreview
        {
            add
            {
                hotkeyCapturePreviewEventInvoker.Subscribe(value);
            }
            remove
            {
                hotkeyCapturePreviewEventInvoker.Unsubscribe(value);
            }
        }

        /// <summary>
        /// raises the <see cref="HotkeyCapturePreview"/> event
        /// </summary>
        /// <param name="virtualKeyCode">the virtual key to be previewd, 0 means not capturing</param>
        private void RaiseHotkeyCapturePreview(int virtualKeyCode = 0)
        {
            hotkeyCapturePreviewEventInvoker.InvokeAsync(this, new KeyboardHotkeyCapturePreviewEventArgs(virtualKeyCode, GetCurrentKeyModifiers()));
        }

        /// <summary>
        /// creates a new instance of the <see cref="KeyboardHotkeyMonitor"/> class
        /// </summary>
        /// <param name="logger">the logger for logging, or null to disable logging</param>
        public KeyboardHotkeyMonitor(ILogger<KeyboardHotkeyMonitor> logger)
        {
            this.logger = (ILogger?)logger ?? NullLogger.Instance;
            hookProc = LowLevelKeyboardProc;
            // Both invokers get the same arguments: 30 and a zero TimeSpan.
            hotkeyPressedEventInvoker = new AsyncEventInvoker<KeyboardHotkeyPressedEventArgs>(this.logger, nameof(HotkeyPressed), 30, default(TimeSpan));
            hotkeyCapturePreviewEventInvoker = new AsyncEventInvoker<KeyboardHotkeyCapturePreviewEventArgs>(this.logger, nameof(HotkeyCapturePreview), 30, default(TimeSpan));

            // Continuations run asynchronously, so public callers waiting on this task never
            // resume inline on the hook thread.
            threadInitialized = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            thread = new Thread(ThreadProc)
            {
                Name = "Low-level keyboard hook",
                IsBackground = true,
                Priority = ThreadPriority.Highest
            };
            // The thread is STA so it can run a Dispatcher message loop, which low-level hook
            // callbacks need in order to be delivered.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// registers a global hotkey
        /// </summary>
        /// <param name="virtualKeyCode">the virtual key of the hotkey</param>
        /// <param name="modifiers">the modifiers of the hotkey</param>
        /// <param name="hotkeyId">the hotkey ID to be raised when the hotkey is pressed</param>
        public void RegisterHotkey(int virtualKeyCode, KeyModifiers modifiers, int hotkeyId)
        {
            if (virtualKeyCode < 0 || virtualKeyCode > 255)
            {
                throw new ArgumentOutOfRangeException(nameof(virtualKeyCode));
            }

            // Blocks until the hook thread has published its dispatcher. Without this wait,
            // ExecuteOnHookThread could find it still null and throw.
            if (!threadInitialized.Task.IsCompleted)
            {
                // ensure dispatcher is initialized
                threadInitialized.Task.Wait();
            }

            // Holding the dispose lock keeps Dispose from shutting the dispatcher down between the
            // IsDisposed check and the synchronous Invoke.
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed) return;

                // Runs synchronously on the hook thread. The exception for a duplicate
                // registration propagates back to the caller.
                ExecuteOnHookThread(delegate
                {
                    Dictionary<KeyModifiers, int> v = hotkeys[virtualKeyCode];
                    if (v == null)
                    {
                        v = new Dictionary<KeyModifiers, int>();
                        hotkeys[virtualKeyCode] = v;
                    }
                    // Registering the same key and modifier combination twice is rejected rather
                    // than overwriting the existing id. Different ids may still share a
                    // combination only if their modifiers differ.
                    if (v.ContainsKey(modifiers))
                    {
                        throw new InvalidOperationException("Hotkey is already registered.");
                    }
                    v[modifiers] = hotkeyId;
                });
            }
        }

        /// <summary>
        /// unregisters a global hotkey
        /// </summary>
        /// <param name="virtualKeyCode">the virtual key of the hotkey</param>
        /// <param name="modifiers">the modifiers of the hotkey</param>
        public void UnregisterHotkey(int virtualKeyCode, KeyModifiers modifiers)
        {
            if (virtualKeyCode < 0 || virtualKeyCode > 255)
            {
                throw new ArgumentOutOfRangeException(nameof(virtualKeyCode));
            }

            if (!threadInitialized.Task.IsCompleted)
            {
                // ensure dispatcher is initialized
                threadInitialized.Task.Wait();
            }

            lock (InternalDisposeLockObject)
            {
                if (IsDisposed) return;

                ExecuteOnHookThread(delegate
                {
                    Dictionary<KeyModifiers, int> v = hotkeys[virtualKeyCode];
                    if (v != null)
                    {
                        v.Remove(modifiers);
                        // The slot is dropped when empty, so the table keeps null for every key
                        // without registrations.
                        if (v.Count == 0)
                        {
                            hotkeys[virtualKeyCode] = null;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// indicates that if the hotkey is registered
        /// </summary>
        /// <param name="virtualKeyCode">the virtual key code of the hotkey</param>
        /// <param name="modifiers">the modifiers of the hotkey</param>
        public bool IsHotkeyRegistered(int virtualKeyCode, KeyModifiers modifiers)
        {
            if (virtualKeyCode < 0 || virtualKeyCode > 255)
            {
                throw new ArgumentOutOfRangeException(nameof(virtualKeyCode));
            }

            if (!threadInitialized.Task.IsCompleted)
            {
                // ensure dispatcher is initialized
                threadInitialized.Task.Wait();
            }

            lock (InternalDisposeLockObject)
            {
                if (IsDisposed) return false;

                return ExecuteOnHookThread(delegate
                {
                    Dictionary<KeyModifiers, int> v = hotkeys[virtualKeyCode];
                    return v?.ContainsKey(modifiers) ?? false;
                });
            }
        }

        /// <summary>
        /// waits for hotkey to be pressed
        /// </summary>
        /// <param name="cancellationToken">the cancellation token that can be used to cancel the task</param>
        /// <returns>a task that contains the captured hotkey, or a canceled task when the capture is canceled</returns>
        public Task<KeyboardHotkey> CaptureHotkeyAsync(CancellationToken cancellationToken)
        {
            CaptureRequest request;

            if (!threadInitialized.Task.IsCompleted)
            {
                // ensure dispatcher is initialized
                threadInitialized.Task.Wait();
            }

            // A token that is already cancelled returns immediately, without displacing a capture
            // that is in progress.
            if (cancellationToken.IsCancellationRequested)
            {
                return Task.FromCanceled<KeyboardHotkey>(cancellationToken);
            }

            lock (InternalDisposeLockObject)
            {
                // After disposal the caller gets a cancelled task rather than an exception.
                if (IsDisposed) return Task.FromCanceled<KeyboardHotkey>(new CancellationToken(true));

                request = new CaptureRequest();

                ExecuteOnHookThread(delegate
                {
                    // Starting a new capture cancels the previous one, so its awaiter sees
                    // cancellation and is never left waiting.
                    captureRequest?.Cancel();
                    captureRequest = request;
                    RaiseHotkeyCapturePreview();
                    if (cancellationToken.CanBeCanceled)
                    {
                        // The callback may fire on any thread, so it marshals back to the hook
                        // thread. The identity check makes sure it only cancels this request, not
                        // a newer capture that replaced it.
                        request.CancellationRegistration = cancellationToken.Register(delegate
                        {
                            try
                            {
                                dispatcher?.BeginInvoke(new Action(delegate
                                {
                                    if (captureRequest == request)
                                    {
                                        captureRequest.Cancel();
                                        captureRequest = null;
                                    }
                                }));
                            }
                            catch { }
                        });
                    }
                });

                return request.Completion.Task;
            }
        }

        private void ThreadProc()
        {
            try
            {
                try
                {
                    // initializes the dispatcher
                    dispatcher = Dispatcher.CurrentDispatcher;

                    // sets the keyboard hook
                    unsafe
                    {
                        hHook = PInvoke.SetWindowsHookEx(WINDOWS_HOOK_ID.WH_KEYBOARD_LL, hookProc, (HINSTANCE)userLibrary.DangerousGetHandle(), 0u);
                    }
                    if (hHook.IsNull)
                    {
                        throw new WinApiException("SetWindowsHookEx(WH_KEYBOARD_LL)", new Win32Exception());
                    }

                    // since windows will silently remove the keyboard hook if the hook takes 
                    // too long to return, we create a timer to restart the hook periodically
                    // but never gurantees the event stream to be consistent.
                    restartTimer = new DispatcherTimer()
                    {
                        Interval = RestartHookInterval,
                    };
                    restartTimer.Tick += RestartTimerTick;
                    restartTimer.Start();

                    logger.LogInformation("Keyboard hook started");

                    // inform that we have successfully started the thread
                    threadInitialized.TrySetResult(true);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to start keyboard hook");
                    // The task is completed even on failure so waiting callers do not hang. In
                    // that case the dispatcher is reset to null by the finally block, and later
                    // calls throw InvalidOperationException.
                    threadInitialized.TrySetResult(true);
                    return;
                }

                // enter the event loop
                try
                {
                    Dispatcher.Run();
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Error in keyboard hook thread event loop");
                    return;
                }
            }
            finally
            {
                // The finally block runs on both normal shutdown and failure. It unhooks, stops
                // the timer and cancels any pending capture, so capture awaiters never hang once
                // the thread ends.
                if (!hHook.IsNull)
                {
                    // remove the keyboard hook
                    unsafe
                    {
                        if (PInvoke.UnhookWindowsHookEx(hHook))
                        {
                            logger.LogInformation("Keyboard hook stopped");
                        }
                        else
                        {
                            logger.LogError(new WinApiException("UnhookWindowsHookEx()", new Win32Exception()), "Failed to stop keyboard hook");
                        }
                        hHook = HHOOK.Null;
                    }
                }
                if (restartTimer != null)
                {
                    restartTimer.Stop();
                    restartTimer.Tick -= RestartTimerTick;
                    restartTimer = null;
                }
                captureRequest?.Cancel();
                captureRequest = null;
                dispatcher = null;
            }
        }

        private void RestartTimerTick(object sender, EventArgs e)
        {
            // The timer keeps firing until the dispatcher shuts down, so ticks after disposal are
            // ignored.
            if (IsDisposed) return;

            // A null handle means there is nothing to replace.
            if (hHook.IsNull) return;

            unsafe
            {
                // we need a new hook every time we remove the old one
                HHOOK newHook = PInvoke.SetWindowsHookEx(WINDOWS_HOOK_ID.WH_KEYBOARD_LL, hookProc, (HINSTANCE)userLibrary.DangerousGetHandle(), 0u);
                // The new hook is installed before the old one is removed, so no gap is left
                // without a hook. If installing fails, the current hook is kept.
                if (newHook.IsNull)
                {
                    // we cannot reset the hook, but it's fine
                    logger.LogWarning("Failed to restart keyboard hook");
                    return;
                }

                if (!PInvoke.UnhookWindowsHookEx(hHook))
                {
                    logger.LogWarning("Failed to remove old keyboard hook");
                }

                hHook = newHook;
            }
        }

        private static KeyModifiers GetCurrentKeyModifiers()
        {
            KeyModifiers modifiers = KeyModifiers.None;

            // Bit 0x8000 of GetAsyncKeyState is set while the key is physically down right now,
            // independent of this thread's message queue.
            if ((PInvoke.GetAsyncKeyState((int)VIRTUAL_KEY.VK_CONTROL) & 0x8000) != 0)
            {
                modifiers |= KeyModifiers.Control;
            }

            if ((PInvoke.GetAsyncKeyState((int)VIRTUAL_KEY.VK_MENU) & 0x8000) != 0)
            {
                // Alt key is named VK_MENU
                modifiers |= KeyModifiers.Alt;
            }

            if ((PInvoke.GetAsyncKeyState((int)VIRTUAL_KEY.VK_SHIFT) & 0x8000) != 0)
            {
                modifiers |= KeyModifiers.Shift;
            }

            // Either Windows key counts as the single Windows modifier.
            if ((PInvoke.GetAsyncKeyState((int)VIRTUAL_KEY.VK_LWIN) & 0x8000) != 0 ||
                (PInvoke.GetAsyncKeyState((int)VIRTUAL_KEY.VK_RWIN) & 0x8000) != 0)
            {
                modifiers |= KeyModifiers.Windows;
            }

            return modifiers;
        }

        /// <summary>
        /// Includes both the generic and the left/right codes, because low-level hooks report the
        /// sided codes while other sources may report the generic ones.
        /// </summary>
        private static bool IsModifierKey(int virtualKeyCode)
        {
            VIRTUAL_KEY vkey = (VIRTUAL_KEY)virtualKeyCode;
            return vkey == VIRTUAL_KEY.VK_SHIFT || vkey == VIRTUAL_KEY.VK_CONTROL || vkey == VIRTUAL_KEY.VK_MENU  || // Alt key
                   vkey == VIRTUAL_KEY.VK_LWIN || vkey == VIRTUAL_KEY.VK_RWIN ||
                   vkey == VIRTUAL_KEY.VK_LSHIFT || vkey == VIRTUAL_KEY.VK_RSHIFT ||
                   vkey == VIRTUAL_KEY.VK_LCONTROL || vkey == VIRTUAL_KEY.VK_RCONTROL ||
                   vkey == VIRTUAL_KEY.VK_LMENU || vkey == VIRTUAL_KEY.VK_RMENU;  // Alt keys
        }

        /// <summary>
        /// Invoke blocks the caller until the action has run on the hook thread. Exceptions thrown
        /// by the action surface in the caller.
        /// </summary>
        private void ExecuteOnHookThread(Action action)
        {
            (dispatcher ?? throw new InvalidOperationException("Keyboard hook thread dispatcher is null.")).Invoke(action);
        }

        private T ExecuteOnHookThread<T>(Func<T> func)
        {
            return (dispatcher ?? throw new InvalidOperationException("Keyboard hook thread dispatcher is null.")).Invoke(func);
        }

        /// <summary>
        /// raises the <see cref="HotkeyCapturePreview"/> event with no key while a capture is pending
        /// </summary>
        private void RefreshCapturePreview()
        {
            if (captureRequest != null)
            {
                RaiseHotkeyCapturePreview();
            }
        }

        /// <summary>
        /// releases the resources used by the <see cref="KeyboardHotkeyMonitor"/> instance
        /// </summary>
        /// <param name="disposing"><see langword="true"/> if the instance is being disposed, 
        /// or <see langword="false"/> if the instance is being finalized</param>
        protected override void Dispose(bool disposing)
        {
            // Only the managed path stops the thread. Finalization leaves it alone, since it is a
            // background thread and does not keep the process alive.
            if (disposing)
            {
                if (!threadInitialized.Task.IsCompleted)
                {
                    // ensure dispatcher is initialized
                    threadInitialized.Task.Wait();
                }

                // stop the thread by requesting the event loop to exit.
                try
                {
                    // Shutting down the dispatcher makes Dispatcher.Run return, so ThreadProc's
                    // finally block unhooks on its own thread.
                    dispatcher?.InvokeShutdown();
                }
                catch { }

                // wait for the thread to stop
                if (!thread.Join(TimeSpan.FromSeconds(5)))
                {
                    // we cannot wait for the thread anymore, just give it up.
                    logger.LogWarning("Keyboard hook thread did not stop in time");
                }
            }
        }

        /// <summary>
        /// Wraps a pending capture. Complete and Cancel both use TrySet, so whichever comes first
        /// wins and a later call does nothing apart from disposing the registration again.
        /// </summary>
        private sealed class CaptureRequest
        {
            public TaskCompletionSource<KeyboardHotkey> Completion { get; } = new TaskCompletionSource<KeyboardHotkey>(TaskCreationOptions.RunContinuationsAsynchronously);
            public CancellationTokenRegistration CancellationRegistration { get; set; }

            public void Complete(KeyboardHotkey hotkey)
            {
                Completion.TrySetResult(hotkey);
                // Releases the token registration so a completed capture no longer holds the
                // token's callback.
                CancellationRegistration.Dispose();
            }

            public void Cancel()
            {
                Completion.TrySetCanceled();
                CancellationRegistration.Dispose();
            }
        }
    }
}
