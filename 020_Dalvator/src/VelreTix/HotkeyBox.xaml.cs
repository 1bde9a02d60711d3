using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelreTix;

/// <summary>
/// A custom control that allows users to capture keyboard combinations for global hotkeys.
/// </summary>
/// <remarks>
/// This control provides a simple interface for capturing keyboard key combinations.
/// It supports modifier keys such as Ctrl, Alt, Shift, and Windows keys, along with a primary key.
/// The control displays the current hotkey value and provides visual feedback during capture.
/// </remarks>
public partial class HotkeyBox : UserControl
{
    #region Static properties and events
    /// <summary>
    /// Identifies the <see cref="Hotkey"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty HotkeyProperty =
        DependencyProperty.Register(
            nameof(Hotkey),
            typeof(Hotkey),
            typeof(HotkeyBox),
            new FrameworkPropertyMetadata(
                Hotkey.Empty,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnHotkeyChanged));

    /// <summary>
    /// Identifies the <see cref="DisplayText"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty DisplayTextProperty =
        DependencyProperty.Register(
            nameof(DisplayText),
            typeof(string),
            typeof(HotkeyBox),
            new PropertyMetadata(string.Empty));

    /// <summary>
    /// Called for every Hotkey change, including the ones capture makes itself; during capture the
    /// live preview text must not be replaced.
    /// </summary>
    private static void OnHotkeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var hotkeyBox = (HotkeyBox)d;
        // Don't override display text while capturing
        if (!hotkeyBox.isCapturing)
            hotkeyBox.UpdateDisplay();
    }
    #endregion

    /// <summary>
    /// Gets or sets the captured hotkey.
    /// </summary>
    /// <remarks>
    /// This dependency property contains the <see cref="Hotkey"/> that was captured from user input.
    /// It supports two-way binding and will be empty if no hotkey has been captured.
    /// </remarks>
    public Hotkey Hotkey
    {
        get => (Hotkey)GetValue(HotkeyProperty);
        set => SetValue(HotkeyProperty, value);
    }

    /// <summary>
    /// Gets the current display text showing either a live preview during capture or the final captured hotkey.
    /// </summary>
    /// <remarks>
    /// This property only supports reading and cannot be set from XAML or code.
    /// </remarks>
    public string DisplayText
    {
        get => (string)GetValue(DisplayTextProperty);
        private set => SetValue(DisplayTextProperty, value);
    }

    /// <summary>
    /// State for one capture session: the keys currently held, the first non-modifier key pressed,
    /// and the hotkey restored on cancel or when the result is invalid.
    /// </summary>
    private bool isCapturing = false;
    private bool clearOnFocusFromClick = false;
    private readonly HashSet<Key> downKeys = [];
    private Hotkey prevHotkey;
    private Hotkey pendingHotkey = Hotkey.Empty;
    private Key primaryKey = Key.None;

    /// <summary>
    /// Initializes a new instance of the <see cref="HotkeyBox"/> class.
    /// </summary>
    public HotkeyBox()
    {
        InitializeComponent();
        UpdateDisplay();
    }

    #region Display
    /// <summary>
    /// Updates the appropriate display text based on the current state
    /// </summary>
    private void UpdateDisplay()
    {
        // When not capturing, display the hotkey and don't allow editing
        DisplayText = Hotkey.IsEmpty
            ? string.Empty
            : Hotkey.ToString();
        MoveCaretToEnd();
    }

    /// <summary>
    /// Moves the caret to the end of the text.
    /// </summary>
    /// <remarks>
    /// This method is used to ensure we are not viewing beginning of hotkeys that are longer than the textbox can show.
    /// </remarks>
    private void MoveCaretToEnd()
    {
        if (PART_TextBox.IsKeyboardFocused)
            PART_TextBox.CaretIndex = PART_TextBox.Text.Length;
    }

    /// <summary>
    /// Raises the <see cref="AutoSaveOnInputBehavior.AutoSaveRequestEvent"/> to trigger settings auto-save.
    /// </summary>
    /// <remarks>
    /// This method is called when the hotkey value changes to ensure immediate persistence of the change.
    /// </remarks>
    private void RaiseAutoSaveRequest()
    {
        RaiseEvent(new RoutedEventArgs(AutoSaveOnInputBehavior.AutoSaveRequestEvent, this));
    }
    #endregion

    #region Input handling
    /// <summary>
    /// Handles mouse button down events on the text box.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The mouse button event arguments.</param>
    /// <remarks>
    /// This method clears the current hotkey when the user clicks on the textbox to initiate capture.
    /// It also handles focus management and triggers auto-save.
    /// </remarks>
    private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Marked handled so the TextBox does not place the caret or select text; focus is then set
        // manually below.
        e.Handled = true;

        clearOnFocusFromClick = true;
        if (!isCapturing)
            prevHotkey = Hotkey;
        // Clicking clears the stored hotkey immediately and saves it; prevHotkey keeps the old
        // value so cancelling or an invalid combination can restore it.
        Hotkey = Hotkey.Empty;
        RaiseAutoSaveRequest();

        PART_TextBox.Focus();
    }

    /// <summary>
    /// Handles focus acquisition that occurs as a direct result of a user click.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The keyboard focus change event arguments.</param>
    /// <remarks>
    /// This method prevents new input until after the click and focus operations complete.
    /// </remarks>
    private void OnPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // Cancel new input until after click and focus are both done
        if (!clearOnFocusFromClick)
            e.Handled = true;
    }

    /// <summary>
    /// Handles when a text box gains keyboard focus.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The keyboard focus change event arguments.</param>
    /// <remarks>
    /// This method starts the input capture process when the textbox receives focus.
    /// </remarks>
    private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (clearOnFocusFromClick)
        {
            // A hard clear keeps the prevHotkey saved by the click handler instead of overwriting
            // it with the now-empty Hotkey.
            StartCaptureCleared(false);

            clearOnFocusFromClick = false;
            MoveCaretToEnd();
        }
    }

    /// <summary>
    /// Handles when a text box loses keyboard focus.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The keyboard focus change event arguments.</param>
    /// <remarks>
    /// This method terminates the input capture process when the textbox looses focus.
    /// </remarks>
    private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (isCapturing)
            CancelCaptureInternal();
    }

    /// <summary>
    /// Handles the clear button click event.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The routed event arguments.</param>
    /// <remarks>
    /// This method clears the current hotkey value and terminates any current editing.
    /// </remarks>
    private void OnClearClick(object sender, RoutedEventArgs e)
    {
        Hotkey = Hotkey.Empty;
        RaiseAutoSaveRequest();
        UpdateDisplay();
        prevHotkey = Hotkey.Empty;
    }

    /// <summary>
    /// Handles preview text input events to prevent normal text entry into the textbox.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The text composition event arguments.</param>
    /// <remarks>
    /// This method prevents actual text input into the textbox while allowing key capture for hotkey detection.
    /// </remarks>
    private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Prevent actual text input but allow key capture
        e.Handled = true;
    }

    /// <summary>
    /// Handles preview key down events to capture key combinations.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The key event arguments.</param>
    /// <remarks>
    /// This method processes key down events to build the pending hotkey combination.
    /// </remarks>
    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Start capture automatically when user begins typing
        StartCaptureIfNeeded();

        // With Alt held, WPF reports Key.System and puts the real key in SystemKey; both key
        // handlers unwrap it the same way.
        var key = e.Key == Key.System ? e.SystemKey : e.Key;

        if (key == Key.Escape)
        {
            e.Handled = true;
            if (isCapturing)
                CancelCaptureAndDefocus();
            else
                Keyboard.ClearFocus();
            return;
        }

        // Every key is marked handled so Tab, arrows and other keys neither move focus nor edit
        // the text while a hotkey is recorded.
        e.Handled = true; // swallow all other input

        // Track key down state
        if (!downKeys.Contains(key))
            downKeys.Add(key);

        // Live preview: modifiers + optional primary (if currently down)
        if (IsModifierKey(key))
        {
            // If a primary key is already known and still down, lock in primary + current modifiers.
            if (primaryKey != Key.None && downKeys.Contains(primaryKey))
            {
                pendingHotkey = new Hotkey(GetCurrentModifiers(), primaryKey);
                DisplayText = pendingHotkey.ToString();
                MoveCaretToEnd();
            }
            else
                ShowLiveModifiers();
        }
        else
        {
            // Only the first non-modifier key becomes the primary key; later non-modifiers do not
            // replace it while capture continues.
            if (primaryKey == Key.None)
                primaryKey = key;

            pendingHotkey = new Hotkey(GetCurrentModifiers(), primaryKey);
            DisplayText = pendingHotkey.ToString();
            MoveCaretToEnd();
        }
    }

    /// <summary>
    /// Handles preview key up events to detect when the hotkey combination is complete.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The key event arguments.</param>
    /// <remarks>
    /// This method detects when all keys are released, indicating the hotkey capture is complete.
    /// It handles the special case of the Print Screen key, which uses a different key release pattern.
    /// </remarks>
    private void OnPreviewKeyUp(object sender, KeyEventArgs e)
    {
        var key = e.Key == Key.System ? e.SystemKey : e.Key;
        e.Handled = true; // swallow all other input

        // Print Screen doesn't appear to reliably send a normal key down, but we still want to catch it here
        if (isCapturing && key == Key.Snapshot)
        {
            if (primaryKey == Key.None)
            {
                primaryKey = Key.Snapshot;
                pendingHotkey = new Hotkey(GetCurrentModifiers(), primaryKey);
                DisplayText = pendingHotkey.ToString();
                MoveCaretToEnd();
            }

            // Print Screen commits on its release alone, even without a matching key down.
            FinishCaptureCommit();
            Keyboard.ClearFocus();
        }
        // No other key compensation needed
        else if (downKeys.Contains(key))
        {
            // Commits on the first release of any tracked key, so releasing a modifier before the
            // primary key still ends capture with the combination shown.
            downKeys.Remove(key);
            FinishCaptureCommit();
            Keyboard.ClearFocus();
        }
        else if (isCapturing && primaryKey == Key.None)
        {
            // Still between initial modifiers
            ShowLiveModifiers();
        }
    }
    #endregion

    #region Capture
    /// <summary>
    /// Starts capture if not already capturing.
    /// </summary>
    /// <remarks>
    /// This method initializes the input capture mode and clears any existing state.
    /// </remarks>
    private void StartCaptureIfNeeded()
    {
        // Entered on every key down; only the first key of a session resets the capture state.
        if (isCapturing)
            return;

        isCapturing = true;

        pendingHotkey = Hotkey.Empty;
        primaryKey = Key.None;
        downKeys.Clear();

        ShowLiveModifiers();
    }

    /// <summary>
    /// Starts capture mode and clears the current state.
    /// </summary>
    /// <param name="softClear">True to perform a soft clear keeping the previous hotkey as backup; false to perform a hard clear.</param>
    /// <remarks>
    /// This method initializes the input capture mode and clears existing state.
    /// </remarks>
    private void StartCaptureCleared(bool softClear)
    {
        isCapturing = true;

        if (softClear)
            prevHotkey = Hotkey;

        pendingHotkey = Hotkey.Empty;
        primaryKey = Key.None;
        downKeys.Clear();

        DisplayText = string.Empty;
        MoveCaretToEnd();
    }

    /// <summary>
    /// Finishes capture and commits the hotkey if valid.
    /// </summary>
    /// <remarks>
    /// This method completes the hotkey capture process and either accepts the new hotkey or restores the previous one
    /// if the new combination is invalid.
    /// </remarks>
    private void FinishCaptureCommit()
    {
        if (!isCapturing)
            return;

        // With no primary key, or a combination Hotkey.IsValid rejects, the hotkey captured before
        // this session is kept. Example: Ctrl alone restores the previous value.
        Hotkey final = prevHotkey;
        if (primaryKey != Key.None && !pendingHotkey.IsEmpty)
            final = Hotkey.IsValid(pendingHotkey) ? pendingHotkey : prevHotkey;

        Hotkey = final;
        RaiseAutoSaveRequest();
        isCapturing = false;

        downKeys.Clear();
        primaryKey = Key.None;

        DisplayText = Hotkey.IsEmpty ? string.Empty : Hotkey.ToString();
    }

    /// <summary>
    /// Cancels capture, restores value, and clears focus.
    /// </summary>
    /// <remarks>
    /// This method is called when the user presses Escape, reverting any changes made.
    /// </remarks>
    private void CancelCaptureAndDefocus()
    {
        CancelCaptureInternal();
        Keyboard.ClearFocus();
    }

    /// <summary>
    /// Cancels capture, restoring the previous hotkey value without changing the input focus.
    /// </summary>
    /// <remarks>
    /// This method is called when the textbox loses focus.
    /// </remarks>
    private void CancelCaptureInternal()
    {
        isCapturing = false;

        downKeys.Clear();
        primaryKey = Key.None;
        Hotkey = prevHotkey;
        RaiseAutoSaveRequest();

        // Shows prevHotkey directly, because OnHotkeyChanged may not refresh the display when the
        // restored value equals the current one.
        DisplayText = prevHotkey.IsEmpty ? string.Empty : prevHotkey.ToString();
    }

    /// <summary>
    /// Updates live preview to show currently-down modifier keys only.
    /// </summary>
    /// <remarks>
    /// This method shows the current modifier keys while waiting for a primary key to be pressed.
    /// </remarks>
    private void ShowLiveModifiers()
    {
        ModifierKeys live = GetCurrentModifiers();

        // Special case: primary already down → live preview is primary + current modifiers
        if (primaryKey != Key.None && downKeys.Contains(primaryKey))
        {
            pendingHotkey = new Hotkey(live, primaryKey);
            DisplayText = pendingHotkey.ToString();
        }
        else
        {
            // Before a primary key is pressed and no modifier is held, the previous hotkey stays
            // visible as a hint of what cancelling restores.
            DisplayText = live == ModifierKeys.None
                ? (prevHotkey.IsEmpty ? string.Empty : prevHotkey.ToString())
                : ModifiersToString(live);
        }

        MoveCaretToEnd();
    }

    /// <summary>
    /// Converts modifier keys to a string representation.
    /// </summary>
    /// <param name="mods">The modifier keys to convert.</param>
    /// <returns>A string representation of the modifier keys.</returns>
    /// <remarks>
    /// This method converts combinations of modifier keys into a human-readable string format.
    /// </remarks>
    private string ModifiersToString(ModifierKeys mods)
    {
        if (mods == ModifierKeys.None) return string.Empty;
        var parts = new List<string>();
        if (mods.HasFlag(ModifierKeys.Control)) parts.Add("Ctrl");
        if (mods.HasFlag(ModifierKeys.Alt)) parts.Add("Alt");
        if (mods.HasFlag(ModifierKeys.Shift)) parts.Add("Shift");
        if (mods.HasFlag(ModifierKeys.Windows)) parts.Add("Win");
        return string.Join("+", parts);
    }

    /// <summary>
    /// Determines if a key is a modifier key.
    /// </summary>
    /// <param name="key">The key to check.</param>
    /// <returns>True if the key is a modifier key; otherwise, false.</returns>
    /// <remarks>
    /// This method identifies whether a key is a modifier key (Ctrl, Alt, Shift, Windows) rather than a primary key.
    /// </remarks>
    private static bool IsModifierKey(Key key) =>
        key is Key.LeftCtrl or Key.RightCtrl or
               Key.LeftAlt or Key.RightAlt or
               Key.LeftShift or Key.RightShift or
               Key.LWin or Key.RWin;

    /// <summary>
    /// Gets the current modifier keys.
    /// </summary>
    /// <returns>The currently held modifier keys including Windows key handling.</returns>
    /// <remarks>
    /// This method gets the current state of modifier keys and handles Windows key special cases.
    /// </remarks>
    private ModifierKeys GetCurrentModifiers()
    {
        var modifiers = Keyboard.Modifiers;

        // WPF attributes Windows modifiers only if the Windows key was pressed first
        // Possibly because OS-level keyboard focus changes cause WPF to lose track of input state
        if (Keyboard.IsKeyDown(Key.LWin) || Keyboard.IsKeyDown(Key.RWin))
            modifiers |= ModifierKeys.Windows;

        return modifiers;
    }
    #endregion
}
