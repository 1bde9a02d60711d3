/*
 * Records a keyboard shortcut in a read-only text box by listening to a KeyboardHotkeyMonitor
 * instead of typed text. A click stores the current hotkey, clears the display and starts a
 * capture: monitor previews update DisplayText while keys are held, and the awaited capture result
 * commits. A result is kept only if it passes Hotkey.IsValid and the monitor does not report it as
 * registered. Otherwise the hotkey from before the click comes back, as it does on Escape, lost
 * focus or failure. Each capture is identified by its CancellationTokenSource, and callbacks for
 * older captures are ignored. Every state change runs on the dispatcher.
 */
using KeyboardHook;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dalvator;

/// <summary>
/// Interaction logic for HotkeyBox.xaml
/// </summary>
public partial class HotkeyBox : UserControl {
    /// <summary>
    /// True from StartCaptureCleared until a commit or cancel; while set, external Hotkey changes
    /// do not redraw the display.
    /// </summary>
    bool isCapturing = false;
    /// <summary>
    /// Set by a click on an unfocused box so the following GotKeyboardFocus starts a capture.
    /// </summary>
    bool clearOnFocusFromClick = false;
    /// <summary>
    /// Hotkey at the moment of the click, restored on cancel or on a rejected capture.
    /// </summary>
    Hotkey prevHotkey = Hotkey.Empty;
    /// <summary>
    /// Latest full combination seen during capture; stays empty while only modifiers are held.
    /// </summary>
    Hotkey pendingHotkey = Hotkey.Empty;

    /// <summary>
    /// Two-way by default so a committed or cleared hotkey is written back to the bound source.
    /// </summary>
    public static readonly DependencyProperty HotkeyProperty =
        DependencyProperty.Register(nameof(Hotkey), typeof(Hotkey), typeof(HotkeyBox),
            new FrameworkPropertyMetadata(Hotkey.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnHotkeyChanged));

    public Hotkey Hotkey {
        get => (Hotkey)GetValue(HotkeyProperty);
        set => SetValue(HotkeyProperty, value);
    }

    /// <summary>
    /// Shows the committed hotkey, or the live preview while capturing.
    /// </summary>
    public static readonly DependencyProperty DisplayTextProperty =
        DependencyProperty.Register(nameof(DisplayText), typeof(string), typeof(HotkeyBox),
            new PropertyMetadata(string.Empty));

    public string DisplayText {
        get => (string)GetValue(DisplayTextProperty);

        private set => SetValue(DisplayTextProperty, value);
    }

    /// <summary>
    /// Source of captures; when it is null a capture cannot start and the box drops focus instead.
    /// </summary>
    public static readonly DependencyProperty KeyboardHotkeyMonitorProperty =
        DependencyProperty.Register(
            nameof(KeyboardHotkeyMonitor),
            typeof(KeyboardHotkeyMonitor),
            typeof(HotkeyBox),
            new PropertyMetadata(null));

    public KeyboardHotkeyMonitor KeyboardHotkeyMonitor {
        get => (KeyboardHotkeyMonitor)GetValue(KeyboardHotkeyMonitorProperty);
        set => SetValue(KeyboardHotkeyMonitorProperty, value);
    }

    /// <summary>
    /// Monitor whose preview event is attached, kept so it can be detached and previews from other
    /// senders ignored.
    /// </summary>
    private KeyboardHotkeyMonitor? subscribedMonitor = null;
    /// <summary>
    /// The current capture's token source; it is replaced per capture and nulled on cancel, so
    /// stale completions fail the reference check.
    /// </summary>
    private CancellationTokenSource? captureCancellation = null;

    public HotkeyBox() {
        InitializeComponent();

        UpdateDisplay();

        Unloaded += HotkeyBox_Unloaded;
    }

    private void HotkeyBox_Unloaded(object sender, RoutedEventArgs e) {
        // Stops any capture and detaches from the monitor's event; Hotkey is left as it is.
        CancelLowLevelCapture();

        isCapturing = false;
        pendingHotkey = Hotkey.Empty;
    }

    private static void OnHotkeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        var ctrl = (HotkeyBox)d;
        // During capture the preview owns DisplayText, so hotkey changes must not overwrite it.
        if (!ctrl.isCapturing) ctrl.UpdateDisplay();
    }

    void UpdateDisplay() {
        DisplayText = Hotkey.IsEmpty ? string.Empty : Hotkey.ToString();
        MoveCaretToEnd();
    }

    void MoveCaretToEnd() {
        if (PART_TextBox.IsKeyboardFocused) PART_TextBox.CaretIndex = PART_TextBox.Text.Length;
    }

    void RaiseAutoSaveRequest() {
        RaiseEvent(new RoutedEventArgs(AutoSaveOnInputBehavior.AutoSaveRequestEvent, this));
    }

    /// <summary>
    /// Handling the click keeps the TextBox from placing a caret or selecting text; the previous
    /// hotkey is saved before anything changes.
    /// </summary>
    private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
        e.Handled = true;
        prevHotkey = Hotkey;

        if (PART_TextBox.IsKeyboardFocused) {
            // Already focused: start capture immediately
            StartCaptureCleared();
            MoveCaretToEnd();
        } else {
            // Must be set before Focus() so the focus handlers see it; it is reset if focus was
            // refused.
            clearOnFocusFromClick = true;
            // No need to clear selection because preview handled
            if (!PART_TextBox.Focus()) clearOnFocusFromClick = false;
        }
    }

    private void OnPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
        if (!clearOnFocusFromClick) {
            // Focus arriving without a click, for example by Tab, is refused by handling the
            // preview event.
            e.Handled = true;
        }
    }

    private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
        if (!clearOnFocusFromClick) return;

        StartCaptureCleared();
        // cleanup
        clearOnFocusFromClick = false;

        // Put caret to end without selecting
        MoveCaretToEnd();
    }

    private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
        // Leaving mid-capture restores the previous hotkey.
        if (isCapturing) CancelCaptureInternal();
    }

    private void OnClearClick(object sender, RoutedEventArgs e) {
        // Clear also stops a running capture.
        CancelLowLevelCapture();
        isCapturing = false;
        pendingHotkey = Hotkey.Empty;

        Hotkey = Hotkey.Empty;

        RaiseAutoSaveRequest();

        UpdateDisplay();
        // Prevents a later cancel from bringing the cleared combination back.
        prevHotkey = Hotkey.Empty;
    }

    private void OnPreviewTextInput(object sender, TextCompositionEventArgs e) {
        e.Handled = true; // block typing into textbox
    }

    private void OnPreviewKeyDown(object sender, KeyEventArgs e) {
        // Alt combinations arrive as Key.System with the real key in SystemKey.
        Key key = e.Key == Key.System ? e.SystemKey : e.Key;
        if (key == Key.Escape) {
            e.Handled = true;
            if (isCapturing) {
                CancelCaptureAndDefocus();
            } else {
                Keyboard.ClearFocus();
            }
        } else {
            // Every other key is swallowed; the actual combination comes from the monitor, not
            // from these events.
            e.Handled = true;
        }
    }

    void StartCaptureCleared() {
        isCapturing = true;
        pendingHotkey = Hotkey.Empty;
        DisplayText = string.Empty;
        MoveCaretToEnd();
        StartLowLevelCapture();
    }

    void FinishCaptureCommit() {
        if (!isCapturing) return;

        CancelLowLevelCapture();

        // Example: previous Ctrl+F1 and pending Ctrl+Alt+S already registered with the monitor, so
        // Hotkey stays Ctrl+F1.
        Hotkey finalHotkey = prevHotkey;
        if (!pendingHotkey.IsEmpty && Hotkey.IsValid(pendingHotkey) && IsHotkeyAvailable(pendingHotkey)) {
            finalHotkey = pendingHotkey;
        }

        // isCapturing is still true here, so OnHotkeyChanged skips its redraw and the display is
        // set explicitly below.
        Hotkey = finalHotkey;
        isCapturing = false;
        pendingHotkey = Hotkey.Empty;

        DisplayText = Hotkey.IsEmpty ? string.Empty : Hotkey.ToString();
    }

    void CancelCaptureAndDefocus() {
        CancelCaptureInternal();
        Keyboard.ClearFocus();
    }

    void CancelCaptureInternal() {
        CancelLowLevelCapture();

        isCapturing = false;
        pendingHotkey = Hotkey.Empty;
        // isCapturing is already false, so this assignment redraws through OnHotkeyChanged as
        // well.
        Hotkey = prevHotkey;
        DisplayText = prevHotkey.IsEmpty ? string.Empty : prevHotkey.ToString();
    }

    void StartLowLevelCapture() {
        var monitor = KeyboardHotkeyMonitor;
        if (monitor == null) {
            // Fallback if binding wasn't set
            CancelCaptureAndDefocus();
            return;
        }

        // Ends any earlier capture, which also detaches its preview handler, before subscribing
        // again.
        CancelLowLevelCapture();

        SubscribeCapturePreview(monitor);

        captureCancellation = new CancellationTokenSource();
        var task = monitor.CaptureHotkeyAsync(captureCancellation.Token);
        // Fire-and-forget; passing this token source lets the continuation check that its capture
        // is still current.
        _ = AwaitCapturedHotkeyAsync(task, captureCancellation);
    }

    async System.Threading.Tasks.Task AwaitCapturedHotkeyAsync(System.Threading.Tasks.Task<KeyboardHotkey> task, CancellationTokenSource cts) {
        try {
            // The continuation may run off the UI thread, so all field and UI access below goes
            // through the dispatcher.
            var captured = await task.ConfigureAwait(false);

            await Dispatcher.InvokeAsync(() => {
                if (!isCapturing) return;
                // A newer capture or a cancel has replaced the token source, so this result is
                // stale.
                if (!ReferenceEquals(captureCancellation, cts)) return;

                var key = KeyInterop.KeyFromVirtualKey(captured.VirtualKeyCode);
                // Escape reported by the monitor cancels the capture instead of becoming the
                // hotkey.
                if (key == Key.Escape) {
                    CancelCaptureAndDefocus();
                    return;
                }

                var wpfMods = ConvertModifiersFromMonitor(captured.Modifiers);
                pendingHotkey = new Hotkey(wpfMods, key);

                DisplayText = pendingHotkey.ToString();
                MoveCaretToEnd();

                // The commit clears isCapturing first, so the focus loss caused by ClearFocus does
                // not cancel anything.
                FinishCaptureCommit();
                Keyboard.ClearFocus();
            });
        } catch (System.Threading.Tasks.TaskCanceledException) {
            // CancelLowLevelCapture nulls the token source before this runs, so only a
            // cancellation it did not start gets past the checks.
            _ = Dispatcher.BeginInvoke(() => {
                if (!isCapturing) return;
                if (!ReferenceEquals(captureCancellation, cts)) return;
                CancelCaptureInternal();
            });
        } catch {
            await Dispatcher.InvokeAsync(() => {
                // Other failures revert only if this capture is still current.
                if (ReferenceEquals(captureCancellation, cts))
                    CancelCaptureInternal();
            });
        }
    }

    void CancelLowLevelCapture() {
        if (captureCancellation != null) {
            // Cancelling makes CaptureHotkeyAsync end, and nulling marks no capture as current.
            captureCancellation.Cancel();
            captureCancellation.Dispose();
            captureCancellation = null;
        }

        UnsubscribeCapturePreview();
    }

    void SubscribeCapturePreview(KeyboardHotkeyMonitor monitor) {
        // Skips resubscribing to the same monitor so the handler is never attached twice.
        if (ReferenceEquals(subscribedMonitor, monitor)) return;

        if (subscribedMonitor != null) {
            subscribedMonitor.HotkeyCapturePreview -= OnCapturePreviewChanged;
        }

        subscribedMonitor = monitor;
        subscribedMonitor.HotkeyCapturePreview += OnCapturePreviewChanged;
    }

    void UnsubscribeCapturePreview() {
        if (subscribedMonitor == null) return;

        subscribedMonitor.HotkeyCapturePreview -= OnCapturePreviewChanged;
        subscribedMonitor = null;
    }

    void OnCapturePreviewChanged(object? sender, KeyboardHotkeyCapturePreviewEventArgs e) {
        // The checks are repeated inside the dispatched callback because the capture can end
        // before it runs.
        if (!isCapturing) return;
        if (!ReferenceEquals(sender, subscribedMonitor)) return;

        _ = Dispatcher.BeginInvoke(() => {
            if (!isCapturing) return;
            if (!ReferenceEquals(sender, subscribedMonitor)) return;

            var wpfMods = ConvertModifiersFromMonitor(e.Modifiers);

            // A zero key code is treated as modifiers only: holding Ctrl and Shift shows
            // "Ctrl+Shift" and leaves pendingHotkey unchanged.
            if (e.VirtualKeyCode != 0) {
                var key = KeyInterop.KeyFromVirtualKey(e.VirtualKeyCode);
                pendingHotkey = new Hotkey(wpfMods, key);

                DisplayText = pendingHotkey.ToString();
                MoveCaretToEnd();
            } else {
                DisplayText = wpfMods == ModifierKeys.None ? string.Empty : ModifiersToString(wpfMods);
                MoveCaretToEnd();
            }
        });
    }

    bool IsHotkeyAvailable(Hotkey hotkey) {
        // An empty hotkey and a missing monitor both count as available.
        if (hotkey.IsEmpty) return true;

        var monitor = KeyboardHotkeyMonitor;
        if (monitor == null) return true;

        // The monitor is queried in its own terms, a virtual key and KeyModifiers.
        var vk = KeyInterop.VirtualKeyFromKey(hotkey.Key);
        var mods = ConvertModifiersToMonitor(hotkey.Modifiers);
        return !monitor.IsHotkeyRegistered(vk, mods);
    }

    /// <summary>
    /// Maps the four modifiers flag by flag; any other monitor flags are dropped.
    /// </summary>
    static ModifierKeys ConvertModifiersFromMonitor(KeyModifiers mods) {
        ModifierKeys result = ModifierKeys.None;
        if (mods.HasFlag(KeyModifiers.Control)) result |= ModifierKeys.Control;
        if (mods.HasFlag(KeyModifiers.Alt)) result |= ModifierKeys.Alt;
        if (mods.HasFlag(KeyModifiers.Shift)) result |= ModifierKeys.Shift;
        if (mods.HasFlag(KeyModifiers.Windows)) result |= ModifierKeys.Windows;
        return result;
    }

    static KeyModifiers ConvertModifiersToMonitor(ModifierKeys mods) {
        KeyModifiers result = KeyModifiers.None;
        if (mods.HasFlag(ModifierKeys.Control)) result |= KeyModifiers.Control;
        if (mods.HasFlag(ModifierKeys.Alt)) result |= KeyModifiers.Alt;
        if (mods.HasFlag(ModifierKeys.Shift)) result |= KeyModifiers.Shift;
        if (mods.HasFlag(ModifierKeys.Windows)) result |= KeyModifiers.Windows;
        return result;
    }

    /// <summary>
    /// Joins names in a fixed order, so Shift|Control gives "Ctrl+Shift"; used for the
    /// modifiers-only preview.
    /// </summary>
    string ModifiersToString(ModifierKeys mods) {
        if (mods == ModifierKeys.None) return string.Empty;
        List<string> parts = [];
        if (mods.HasFlag(ModifierKeys.Control)) parts.Add("Ctrl");
        if (mods.HasFlag(ModifierKeys.Alt)) parts.Add("Alt");
        if (mods.HasFlag(ModifierKeys.Shift)) parts.Add("Shift");
        if (mods.HasFlag(ModifierKeys.Windows)) parts.Add("Win");

        return string.Join("+", parts);
    }
}
