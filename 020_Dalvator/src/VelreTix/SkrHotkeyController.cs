/*
 * Binds a hotkey combination edited in an HKCapturingTextBox to the shared keyboard hook manager,
 * and raises OnHotkey with Name when the combination is pressed. Editing fires InputInitiated,
 * which unregisters the current combination. InputFinished then validates the new keys and
 * registers them, restoring the previous set if registration fails. Register folds the key set
 * into one Keys value, and RegisterHotkey splits that value into a virtual-key code and
 * ModifierKeys for the manager. A lone Print Screen that fails to register is retried after
 * offering to turn off the snipping setting in the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Input;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;

using VelreTix.Forms;

using KeyModifiers = System.Windows.Input.ModifierKeys;
using Keys = System.Windows.Forms.Keys;

#nullable enable
namespace VelreTix
{
	/// <summary>
	/// Low-level keyboard hooking based on SO:
	/// https://stackoverflow.com/questions/57639/how-to-detect-global-presses-of-the-c-sharp-windows-key-even-if-it-is-suppresse/41777104#41777104
	/// </summary>
	internal class SkrHotkeyController
	{
		/// <summary>
		/// One manager is shared by all controllers, so two controllers with the same combination
		/// collide: the manager throws and RegisterHotkey returns false.
		/// </summary>
		private static SkrKeyboardHookManager _keyboardHookManager = SkrKeyboardHookManager.Instance;

		/// <summary>
		/// This is the caller's set, changed in place, and Combination exposes the same object.
		/// </summary>
		private HashSet<Keys> _keys;
		/// <summary>
		/// This flag makes Register and UnRegister return early when there is nothing to do.
		/// </summary>
		private bool _isRegistered = false;
		private HKCapturingTextBox _capturingTextBox;
		private Form _parentForm;

		/// <summary>
		/// These are kept so UnRegister passes the manager the same pair that was registered.
		/// </summary>
		private int _virtualKeyCode = 0;
		private KeyModifiers _modifiers;

		public string Name { get; set; }

		public event EventHandler<string>? OnHotkey;
		
		public IEnumerable<Keys> Combination { get => _keys; }
		
		public event EventHandler? OnNewHotkeyCombinationApplied;
		
		
		public SkrHotkeyController(string name, HashSet<Keys> keys, HKCapturingTextBox textBox,
		                           Form parentForm)
		{
			_keys = keys;

			// An invalid stored combination is emptied, and an empty set registers as a no-op.
			if (!IsValidWindowsHotkey(_keys)) {
				_keys.Clear();
			}

			Name = name;
			_capturingTextBox = textBox;
			_capturingTextBox.InputFinished += _capturingTextBox_InputFinished;
			_capturingTextBox.InputInitiated += _capturingTextBox_InputInitiated;
			_capturingTextBox.SetCombination(_keys);

			_parentForm = parentForm;
		}

		private void _capturingTextBox_InputFinished(object? sender, HKCapturingTextBoxEventArgs e)
		{
			_parentForm.ActiveControl = null;

			// Unchanged input is confirmed, and the check at the end registers it again, because
			// InputInitiated unregistered it.
			if (!e.Changed) {
				e.Confirmed = true;
			}
			else if (IsValidWindowsHotkey(e.Keys)) {
				// The old keys are copied because _keys is cleared and refilled in place.
				var prevKeys = new HashSet<Keys>();
				prevKeys.UnionWith(_keys);

				_keys.Clear();
				_keys.UnionWith(e.Keys);

				// On failure the old keys are restored but not registered again here, and the
				// input is rejected.
				if (!Register()) {
					_keys.Clear();
					_keys.UnionWith(prevKeys);
					e.Confirmed = false;
					return;
				}

				AppLogger.Logger.Info($"New hotkey for {Name} is {_capturingTextBox.Text}");
				// This needs at least one subscriber; with none, this line throws
				// NullReferenceException.
				OnNewHotkeyCombinationApplied!(this, new EventArgs());
				e.Confirmed = true;
			}
			else {
				e.Confirmed = false;
			}

			// After a successful new registration, Register returns true at once; this call does
			// real work only in the unchanged case.
			if (e.Confirmed && !Register()) {
				AppLogger.Logger.Error("Failed to register Original hotkey combination");
				e.Confirmed = false;
			}
		}

		private void _capturingTextBox_InputInitiated(object? sender, EventArgs e)
		{
			// Unregistering here keeps the hook from catching, as this hotkey, the keys typed into
			// the box.
			UnRegister();
		}

		/// <summary>
		/// Register the hotkey combination with the keyboard hook manager
		/// </summary>
		internal bool Register()
		{
			if (_isRegistered) {
				return true;
			}

			// For example, {LControlKey, LWin, S} drops LWin and maps LControlKey to Control,
			// giving Control|S. The Win key comes back as a modifier in RegisterHotkey, read from
			// _keys.
			Keys keys = _keys
			            .Where(key => key != Keys.LWin && key != Keys.RWin)
			            .Select(key => ConvertToNonSuffixModifier(key))
			            .Aggregate(Keys.None, (current, key) => current | key);

			_isRegistered = RegisterHotkey(keys);
			if (!_isRegistered) {
				// This is the Print Screen fallback; only a lone Snapshot value gets past its
				// first check.
				_isRegistered = TrySetPrintScreenKey(keys);
			}

			return _isRegistered;
		}
		
		/// <summary>
		/// This works like Register but has no Print Screen fallback, so it never shows a dialog or
		/// writes the registry.
		/// </summary>
		internal bool RegisterLight()
        {
			if (_isRegistered) {
				return true;
			}

			Keys keys = _keys
			            .Where(key => key != Keys.LWin && key != Keys.RWin)
			            .Select(key => ConvertToNonSuffixModifier(key))
			            .Aggregate(Keys.None, (current, key) => current | key);

			_isRegistered = RegisterHotkey(keys);

			return _isRegistered;
        }

		private bool RegisterHotkey(Keys keys)
		{
			try
			{
				// An empty combination reports success without contacting the manager.
				if (keys == Keys.None) { // Invalid hotkey
					return true;
				}

				KeyModifiers modifiers = KeyModifiers.None;
				if (keys.HasFlag(Keys.Control))
					modifiers |= KeyModifiers.Control;

				if (keys.HasFlag(Keys.Alt))
					modifiers |= KeyModifiers.Alt;

				if (keys.HasFlag(Keys.Shift))
					modifiers |= KeyModifiers.Shift;

				if (_keys.Contains(Keys.LWin) || _keys.Contains(Keys.RWin))
					modifiers |= KeyModifiers.Windows;

				// The low 16 bits of Keys hold the key code and the high bits hold the modifier
				// flags; Control|S gives 0x53. The manager throws for codes above 255, and that
				// exception is caught below.
				_virtualKeyCode = (int)keys & 0xFFFF;
				_modifiers = modifiers;

				_keyboardHookManager.RegisterHotkey(_virtualKeyCode, _modifiers, HotkeyHandler);

				return true;
			}
			catch (Exception ex)
			{
				AppLogger.Logger.Error(ex);
				// On failure the box shows an empty combination while _keys keeps its contents.
				_capturingTextBox.SetCombination(new List<Keys>());
			}

			return false;
		}
		
		private bool TrySetPrintScreenKey(Keys keys)
		{
			// Only a lone Print Screen with no modifier bits qualifies.
			if (keys != Keys.Snapshot) {
				return false;
			}

			var isSuccessfull = false;
			try {
				using RegistryKey? key = Registry.CurrentUser.OpenSubKey(@"Control Panel\Keyboard", true);
				if (key == null) {
					AppLogger.Logger.Warn(@"Registry Key not found: Control Panel\Keyboard");
					return false;
				}

				object? value = key.GetValue("PrintScreenKeyForSnippingEnabled");
				if (value == null) {
					AppLogger.Logger.Warn(@"Registry Key Value not found: Control Panel\Keyboard");
					return false;
				}

				// The user is asked only when the value is 1; any other value returns false with
				// no prompt.
				if (Convert.ToInt32(value) == 1) {
					var messageResult =
						MessageBox.Show(Properties.Resources.MessageBoxAskForPrtScrRewriting, "", MessageBoxButtons.YesNo);
					if (messageResult == DialogResult.Yes) {
						key.SetValue("PrintScreenKeyForSnippingEnabled", 0, RegistryValueKind.DWord);
						// A modal progress form covers a 3-second wait before the retry.
						ProgressForm.ShowModal(_parentForm,
							() => Task.Delay(3000).Wait()
						);

						isSuccessfull = RegisterHotkey(keys);
					}
				}
			}
			catch (Exception ex) {
				AppLogger.Logger.Error(ex);
				var genericErrorMessageTitle = Properties.Resources.BalloonFailedToSetPrtScr;
				// Any registry or registration error is logged and reported through the optional
				// NotifyUser callback, and the result stays false.
				CommonActions.NotifyUser?.Invoke(true, genericErrorMessageTitle, null);
			}

			return isSuccessfull;
		}

		public void UnRegister()
		{
			if (!_isRegistered) {
				return;
			}

			try {
				// If the manager throws, the flag stays true, so a later call tries again.
				_keyboardHookManager.UnregisterHotkey(_virtualKeyCode, _modifiers);
				_isRegistered = false;
			}
			catch (Exception ex)
			{
				AppLogger.Logger.Error(ex);
			}
		}
		
		private void HotkeyHandler()
        {
			// The manager calls this on a thread-pool thread; Invoke moves it to the form's UI
			// thread before OnHotkey is raised.
			if (_parentForm.InvokeRequired) { // Cross-thread operation management
				_parentForm.Invoke(new Action(HotkeyHandler));
				return;
			}

			OnHotkey!(this, Name);
		}
		
		private static Keys ConvertToNonSuffixModifier(Keys key) // Prevents ctrl + right ctrl, etc.
		{
			// For example, RControlKey becomes Control, so Ctrl plus right Ctrl collapses into one
			// set entry.
			return key switch
            {
				Keys.ShiftKey or Keys.LShiftKey or Keys.RShiftKey => Keys.Shift,
				Keys.ControlKey or Keys.LControlKey or Keys.RControlKey => Keys.Control,
				Keys.Menu or Keys.LMenu or Keys.RMenu => Keys.Alt,

				_ => key
			};
		}

		public static bool IsValidWindowsHotkey(HashSet<Keys> hotkeyKeys) // Hotkey combination validation
		{
			// Folding left and right variants turns {LShiftKey, RShiftKey, A} into {Shift, A}.
			HashSet<Keys> keys = new(hotkeyKeys.Select(key => ConvertToNonSuffixModifier(key))); // Removes duplicates
			bool hasOnlyPrintScreen = keys.Count == 1 && keys.First() == Keys.Snapshot;

			var validModifiers = new HashSet<Keys> { Keys.Alt, Keys.Control, Keys.Shift, Keys.LWin, Keys.RWin };
			bool hasValidModifier = keys.Any(k => validModifiers.Contains(k));
			int nonModifierKeysCount = keys.Count(k => !validModifiers.Contains(k));

			// {Control, Alt, S} passes, while {Control} and {Control, A, B} fail. A lone Print
			// Screen is the only combination accepted without a modifier.
			return (hasValidModifier && nonModifierKeysCount == 1) || hasOnlyPrintScreen;
		}

		internal void Clear()
		{
			// The manager entry is removed before the keys are emptied and subscribers are told.
			UnRegister();
			_keys.Clear();
			_capturingTextBox.SetCombination(_keys);
			OnNewHotkeyCombinationApplied!(this, new EventArgs());
		}

        public void SetFocus()
        {
			_capturingTextBox.Focus();
        }
	}
}
