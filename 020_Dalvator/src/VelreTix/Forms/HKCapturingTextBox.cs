/*
 * Captures a keyboard shortcut in a read-only text box. WndProc intercepts window messages:
 * key-downs collect keys into pressedKeys and show them live. A key-up, a focus loss, Escape or
 * Delete, or any message once more than two keys are held ends the capture through
 * FinalizeHotkeys. originalKeys holds the accepted combination and pressedKeys the one in
 * progress, and InputFinished handlers decide through Confirmed whether the new set replaces it.
 * Focusing or clicking clears the display and raises InputInitiated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VelreTix.Properties;

namespace VelreTix.Forms
{
    class HKCapturingTextBox : TextBox
    {
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;
        private const int WM_SETFOCUS = 0x0007;
        private const int VK_SNAPSHOT = 0x2C;

        private const int WM_SETCURSOR = 0x0020;
        private const int IDC_HAND = 32649;

        /// <summary>
        /// Set while FinalizeHotkeys runs, so nested calls made during InputFinished handlers
        /// return at once instead of finalizing twice.
        /// </summary>
        private bool finalizing;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern bool HideCaret(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern IntPtr LoadCursor(IntPtr hInstance, int lpCursorName);

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr SetCursor(IntPtr hCursor);

        public event EventHandler<HKCapturingTextBoxEventArgs> InputFinished;
        public event EventHandler InputInitiated;

        /// <summary>
        /// Keys held in the current capture; it is empty between captures, when the display falls
        /// back to originalKeys.
        /// </summary>
        private HashSet<System.Windows.Forms.Keys> pressedKeys = new HashSet<System.Windows.Forms.Keys>();
        /// <summary>
        /// The accepted combination, replaced by SetCombination or by a confirmed InputFinished.
        /// </summary>
        private HashSet<System.Windows.Forms.Keys> originalKeys = new HashSet<System.Windows.Forms.Keys>();
        /// <summary>
        /// Guards ProcessKeyDownEvents against re-entry while it finalizes or updates Text.
        /// </summary>
        private bool _processKeyInProgress = false;
        public HKCapturingTextBox()
        {
            // Read-only so that pressed keys are not inserted as characters.
            ReadOnly = true;
            Text = string.Empty;
            TextAlign = HorizontalAlignment.Center;
        }

        /// <summary>
        /// Replaces the accepted combination and discards any capture in progress. An empty
        /// sequence shows the NoHotkeyCombination resource text instead of key names.
        /// </summary>
        public void SetCombination(IEnumerable<System.Windows.Forms.Keys> value)
        {
            originalKeys.Clear();
            pressedKeys.Clear();

            originalKeys = new HashSet<System.Windows.Forms.Keys>(value);
            if (originalKeys.Count == 0)
            {
                Text = VelreTix.Properties.Resources.NoHotkeyCombination;
                return;
            }

            var readableKeys = GetReadableKeys(originalKeys);
            Text = string.Join(" + ", readableKeys);
        }

        /// <summary>
        /// Left, right and generic forms of Ctrl, Alt and Shift collapse to one label, so
        /// {LControlKey, ControlKey} yields "Ctrl" twice. Digit keys 48–57 (D0–D9) lose their D
        /// prefix: Keys.D5 gives "D5", then "5". The output order follows the set's enumeration.
        /// </summary>
        public static List<string> GetReadableKeys(HashSet<System.Windows.Forms.Keys> originalKeys)
        {
            List<string> readableKeys = new List<string>();
            foreach (System.Windows.Forms.Keys combo in originalKeys)
            {

                switch (combo)
                {
                    case System.Windows.Forms.Keys.ControlKey:
                    case System.Windows.Forms.Keys.LControlKey:
                    case System.Windows.Forms.Keys.RControlKey:
                    case System.Windows.Forms.Keys.Control:
                        readableKeys.Add("Ctrl");
                        break;
                    case System.Windows.Forms.Keys.Menu:
                    case System.Windows.Forms.Keys.LMenu:
                    case System.Windows.Forms.Keys.RMenu:
                    case System.Windows.Forms.Keys.Alt:
                        readableKeys.Add("Alt");
                        break;
                    case System.Windows.Forms.Keys.Snapshot:
                        readableKeys.Add("PrtScr");
                        break;
                    case System.Windows.Forms.Keys.ShiftKey:
                    case System.Windows.Forms.Keys.LShiftKey:
                    case System.Windows.Forms.Keys.RShiftKey:
                    case System.Windows.Forms.Keys.Shift:
                        readableKeys.Add("Shift");
                        break;
                    default:
                        if ((int)combo >= 48 && (int)combo <= 57)
                        {
                            readableKeys.Add(combo.ToString().TrimStart('D'));
                        }
                        else
                        {
                            readableKeys.Add(combo.ToString());
                        }

                        break;
                }


            }

            return readableKeys;
        }

        /// <summary>
        /// WM_SETFOCUS hides the caret before default handling. WM_SETCURSOR sets the hand cursor
        /// and skips base, so the default handler does not replace it. Every other message goes
        /// through both key processors and then base.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_SETFOCUS)
            {
                HideCaret(Handle);
                base.WndProc(ref m);
                return;
            }
            else if (m.Msg == WM_SETCURSOR)
            {
                SetCursor(LoadCursor(IntPtr.Zero, IDC_HAND));
                m.Result = IntPtr.Zero;
                return;
            }

            ProcessKeyDownEvents(ref m);
            ProcessKeyUpEvents(ref m);
            base.WndProc(ref m);
        }

        /// <summary>
        /// When nothing is held this shows the accepted combination. Unlike SetCombination, an
        /// empty originalKeys shows an empty string here rather than the resource text.
        /// </summary>
        private void UpdateText()
        {
            if (pressedKeys.Count == 0)
            {
                Text = string.Join(" + ", GetReadableKeys(originalKeys));
            }
            else
            {
                Text = string.Join(" + ", GetReadableKeys(pressedKeys));
            }
        }

        /// <summary>
        /// A fourth key-down finds three keys held and finalizes instead of adding, so a capture
        /// holds at most three keys, e.g. Ctrl+Shift+A. Auto-repeated key-downs are no-ops on the
        /// HashSet.
        /// </summary>
        private void ProcessKeyDownEvents(ref Message m)
        {
            if (_processKeyInProgress) return;
            if (pressedKeys.Count > 2)
            {
                _processKeyInProgress = true;
                FinalizeHotkeys();
            }
            else if (m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN)
            {
                _processKeyInProgress = true;
                // For plain keys, WParam carries the virtual-key code, which matches the Keys enum
                // value.
                var key = (System.Windows.Forms.Keys)(int)m.WParam;
                if (key == System.Windows.Forms.Keys.Escape || key == System.Windows.Forms.Keys.Delete)
                {
                    FinalizeHotkeys(cancel: true);
                }
                else
                {
                    pressedKeys.Add(key);
                    UpdateText();
                }
            }
            _processKeyInProgress = false;
        }
        /// <summary>
        /// Any key-up ends the capture, so releasing the first key finalizes whatever is held.
        /// VK_SNAPSHOT is added on release so that PrtScr counts in the combination.
        /// </summary>
        private void ProcessKeyUpEvents(ref Message m)
        {
            if (m.Msg != WM_KEYUP && m.Msg != WM_SYSKEYUP)
            {
                return;
            }

            int key = (int)m.WParam;
            if (key == VK_SNAPSHOT)
            {
                pressedKeys.Add((System.Windows.Forms.Keys)key);
            }

            FinalizeHotkeys();
        }

        private void FinalizeHotkeys(bool cancel = false)
        {
            if (finalizing)
            {
                return;
            }

            finalizing = true;

            // Revert to the accepted keys when cancelled, empty, or a single key other than
            // PrtScr. Pressing only A and releasing it restores originalKeys, while a lone PrtScr
            // is kept.
            if (cancel || pressedKeys.Count == 0 || (pressedKeys.Count < 2 && pressedKeys.ToList()[0] != System.Windows.Forms.Keys.Snapshot))
            {
                pressedKeys.Clear();
                pressedKeys.UnionWith(originalKeys);
            }

            // Changed is cleared when the result equals the accepted set, which includes every
            // revert.
            var eventArgs = new HKCapturingTextBoxEventArgs(pressedKeys);
            if (pressedKeys.SetEquals(originalKeys))
            {
                eventArgs.Changed = false;
            }

            InputFinished?.Invoke(this, eventArgs);
            // Confirmed is read after the handlers run, and only then do the new keys become
            // originalKeys. Either way pressedKeys is emptied, so UpdateText shows the accepted
            // combination.
            if (eventArgs.Confirmed)
            {
                originalKeys.Clear();
                originalKeys.UnionWith(pressedKeys);
                pressedKeys.Clear();
            }
            else
            {
                pressedKeys.Clear();
            }

            UpdateText();
            finalizing = false;
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            // Starts the capture with a blank display before telling listeners that input began.
            this.Text = "";
            InputInitiated?.Invoke(this, e);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.Text = "";
            InputInitiated?.Invoke(this, e);
        }
        protected override void OnLeave(EventArgs e)
        {
            // Losing focus finalizes like a key release. With no keys held, this reverts and
            // raises InputFinished with Changed false.
            base.OnLeave(e);
            FinalizeHotkeys();
        }
    }
}
