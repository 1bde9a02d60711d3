using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace Dalvator
{
	// There WILL be bugs with wrapping the input especially while it is being edited. There doesnt seem to be a good way to do this in WPF
	public sealed class HardWrapTextBoxBehavior : Behavior<TextBox>
	{
		private TextBox textBox = null!;
		private ScrollViewer? contentHost;								// getsthe viewport width that textboxes eventually end up wrapping at.
		private string originalText = string.Empty;						// stores the un-wrapped text since .Text is dynKamically modified 
		private int[] caretMap = Array.Empty<int>();					// maps visible caret to original index for editing
		private bool updatingView;										// prevents recursion when modifying .Text
		private int columns = 80;										// how many chars fits per visual row
		private double charWidth = 8.0;									// measured average width of a single char

		protected override void OnAttached()
		{
			base.OnAttached();
			textBox = AssociatedObject;

			textBox.AcceptsReturn = true;
			textBox.TextWrapping = TextWrapping.NoWrap;
			ScrollViewer.SetHorizontalScrollBarVisibility(textBox, ScrollBarVisibility.Disabled);
			ScrollViewer.SetVerticalScrollBarVisibility(textBox, ScrollBarVisibility.Hidden);
			// Every edit replaces the whole Text, so native undo would step through wrapped
			// snapshots out of step with originalText.
			textBox.IsUndoEnabled = false;

			textBox.Loaded += OnLoaded;
			textBox.PreviewTextInput += OnPreviewTextInput;
			textBox.PreviewKeyDown += OnPreviewKeyDown;
			DataObject.AddPastingHandler(textBox, OnPaste);
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			// Clean up the event handlers
			DataObject.RemovePastingHandler(textBox, OnPaste);
			textBox.Loaded -= OnLoaded;
			textBox.PreviewTextInput -= OnPreviewTextInput;
			textBox.PreviewKeyDown -= OnPreviewKeyDown;
		}

		private void OnLoaded(object? sender, RoutedEventArgs e)
		{
			contentHost = FindContentHost(textBox);
			charWidth = MeasureMonoCharWidth(textBox);

			// The view this behavior last wrote, at the columns it was wrapped with
			string lastWrapped = HardWrapToColumns(originalText, columns, out _);

			// Compute how many columns from the current viewport
			double w = GetWrapWidth();
			// The +0.01 keeps an exact fit from rounding down: 400 / 8 gives 50 columns, not 49.
			// There is at least one column even at zero width, and columns is set only here.
			columns = Math.Max(1, (int)Math.Floor((w + 0.01) / charWidth));

			// Initialize reflow from current content, unless it is still the wrapped view of originalText
			if (textBox.Text != lastWrapped)
			{
				originalText = Normalize(textBox.Text);
				caretMap = Array.Empty<int>();
			}
			// With new content caretMap is empty here, so the caret is only clamped to the text length.
			ReflowSetCaret(OriginalIndexFromVisible(textBox.CaretIndex));
		}

		// normally theres a ScrollViewer with "PART_ContentHost" but it async loads iirc so we search the vis tree and break as soon as we find it 
		private static ScrollViewer? FindContentHost(TextBox tb)
		{
			// Uses the named template part first, else the first ScrollViewer found in the visual
			// tree.
			return tb.Template?.FindName("PART_ContentHost", tb) as ScrollViewer
				?? FindDescendant<ScrollViewer>(tb);
		}

		private static T? FindDescendant<T>(DependencyObject root) where T : DependencyObject
		{
			if (root == null) return null;

			int count = VisualTreeHelper.GetChildrenCount(root);
			for (int i = 0; i < count; i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(root, i);
				if (child is T t) return t;

				T? sub = FindDescendant<T>(child);
				if (sub != null) return sub;
			}
			return null;
		}

		private static string Normalize(string? s)
		{
			if (string.IsNullOrEmpty(s))
			{
				return string.Empty;
			}
			// Order matters: replacing lone \r first would turn each \r\n into two newlines.
			s = s.Replace("\r\n", "\n");
			s = s.Replace("\r", "\n");
			return s;
		}

		private static double MeasureMonoCharWidth(TextBox tb)
		{
			// Averages 'M' over 100 chars. Columns assume every char is this wide, so rows only
			// fill evenly with fixed-width fonts.
			int n = 100;
			string sample = new string('M', n);
			double dpi = VisualTreeHelper.GetDpi(tb).PixelsPerDip;

			var ft = new FormattedText(
				sample,
				CultureInfo.CurrentUICulture,
				FlowDirection.LeftToRight,
				new Typeface(tb.FontFamily, tb.FontStyle, tb.FontWeight, tb.FontStretch),
				tb.FontSize,
				Brushes.Black,
				dpi);

			// Use width including trailing whitespace to match how WPF lays out lines
			return ft.WidthIncludingTrailingWhitespace / n;
		}

		// width that we wrap at
		private double GetWrapWidth()
		{
			// Prefer the real viewport width
			if (contentHost != null)
			{
				double vw = contentHost.ViewportWidth;
				// When ViewportWidth is 0 or NaN, ActualWidth is used instead.
				if (!double.IsNaN(vw) && vw > 0)
				{
					return vw;
				}
				return Math.Max(0, contentHost.ActualWidth);
			}

			// Fallback if we couldn't find the host
			var pad = textBox.Padding;
			var bt = textBox.BorderThickness;
			return Math.Max(0, textBox.ActualWidth - pad.Left - pad.Right - bt.Left - bt.Right);
		}

		private void OnPreviewTextInput(object? sender, TextCompositionEventArgs e)
		{
			if (updatingView)
			{
				return;
			}

			// Selection ends are mapped to original indices, so soft breaks inside a selection are
			// never edited themselves.
			var (origSel0, origSel1) = CurrentOriginalSelection();
			var insert = e.Text;

			// replaces selection and goes from there
			originalText = originalText.Remove(origSel0, origSel1 - origSel0).Insert(origSel0, insert);

			// The TextBox never edits the wrapped text directly; the reflow rewrites Text.
			e.Handled = true; // prevent native insert into wrapped content
			ReflowSetCaret(origSel0 + insert.Length);
		}

		private void OnPreviewKeyDown(object? sender, KeyEventArgs e)
		{
			if (updatingView)
			{
				return;
			}

			if (e.Key == Key.Return)
			{
				var (origSel0, origSel1) = CurrentOriginalSelection();
				originalText = originalText.Remove(origSel0, origSel1 - origSel0).Insert(origSel0, "\n");
				e.Handled = true;
				ReflowSetCaret(origSel0 + 1);
				return;
			}

			if (e.Key == Key.Space)
			{
				// treats it as  actual text input
				var (origSel0, origSel1) = CurrentOriginalSelection();
				originalText = originalText.Remove(origSel0, origSel1 - origSel0).Insert(origSel0, " ");
				e.Handled = true;
				ReflowSetCaret(origSel0 + 1);
				return;
			}

			// Both keys delete a selection. Backspace right after a soft break removes the last
			// char of the row above, since that caret maps to the next char. At the start or end
			// the key passes through.
			if (e.Key == Key.Back || e.Key == Key.Delete)
			{
				var (origSel0, origSel1) = CurrentOriginalSelection();

				if (origSel1 > origSel0)
				{
					originalText = originalText.Remove(origSel0, origSel1 - origSel0);
					e.Handled = true;
					ReflowSetCaret(origSel0);
					return;
				}
				if (e.Key == Key.Back && origSel0 > 0)
				{
					originalText = originalText.Remove(origSel0 - 1, 1);
					e.Handled = true;
					ReflowSetCaret(origSel0 - 1);
					return;
				}
				if (e.Key == Key.Delete && origSel0 < originalText.Length)
				{
					originalText = originalText.Remove(origSel0, 1);
					e.Handled = true;
					ReflowSetCaret(origSel0);
					return;
				}
			}
		}

		private void OnPaste(object? sender, DataObjectPastingEventArgs e)
		{
			if (updatingView)
			{
				return;
			}

			string? text = null;
			// Unicode text is preferred. With no text format the paste is not cancelled and the
			// TextBox handles it.
			if (e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText))
			{
				text = (string?)e.SourceDataObject.GetData(DataFormats.UnicodeText);
			}
			else if (e.SourceDataObject.GetDataPresent(DataFormats.Text))
			{
				text = (string?)e.SourceDataObject.GetData(DataFormats.Text);
			}
			if (text == null)
			{
				return;
			}

			text = Normalize(text);

			var (origSel0, origSel1) = CurrentOriginalSelection();

			// replace selection with clipboard text
			originalText = originalText.Remove(origSel0, origSel1 - origSel0).Insert(origSel0, text);
			e.CancelCommand();
			ReflowSetCaret(origSel0 + text.Length);
		}

		private (int origSel0, int origSel1) CurrentOriginalSelection()
		{
			int selStart = textBox.SelectionStart;
			int selEnd = selStart + textBox.SelectionLength;

			int origSel0 = OriginalIndexFromVisible(selStart);
			int origSel1 = OriginalIndexFromVisible(selEnd);
			return (origSel0, origSel1);
		}

		private void ReflowSetCaret(int origCaretIndex)
		{
			var wrapped = HardWrapToColumns(originalText, columns, out int[] map);

			// Setting Text re-enters this box's handlers; the flag makes them ignore it, and
			// finally clears it even if an assignment throws.
			updatingView = true;
			try
			{
				// The map is replaced first because the caret conversion below must index the new
				// text.
				caretMap = map;
				textBox.Text = wrapped;

				int visibleCaret = VisibleIndexFromOriginal(origCaretIndex);
				visibleCaret = Math.Max(0, Math.Min(visibleCaret, textBox.Text.Length));
				textBox.CaretIndex = visibleCaret;
				textBox.SelectionLength = 0;
			}
			finally
			{
				updatingView = false;
			}
		}

		/// <summary>
		/// map[v] is the original index for visible caret v, with wrapped.Length + 1 entries.
		/// Example: "abcde" at 2 columns gives "ab\r\ncd\r\ne" and map [0,1,2,2,2,3,4,4,4,5].
		/// </summary>
		private static string HardWrapToColumns(string original, int columns, out int[] caretMapOut)
		{
			// probably not necessary but whatever
			var sb = new StringBuilder(original.Length + 64);
			var map = new List<int>(original.Length + 64);

			int orig = 0;       // index in original
			int col = 0;        // current column

			void AppendChar(char c, int origIndexAfterChar)
			{
				sb.Append(c);
				map.Add(origIndexAfterChar);
				col++;
			}

			map.Add(orig); // caret before any chars

			// A soft break is emitted only when a char follows a full row, so the text never ends
			// in an empty row; real newlines reset the column.
			while (orig < original.Length)
			{
				char ch = original[orig];

				if (ch == '\n')
				{
					// Emit the real line break and advance past the '\n' in original
					sb.Append('\r');
					map.Add(orig);
					sb.Append('\n');
					orig++;
					map.Add(orig);
					col = 0;
					continue;
				}

				// default: normal char from original
				if (col == columns)
				{
					// Wrap visually first; then emit the real char
					sb.Append('\r');
					map.Add(orig);
					sb.Append('\n');
					// caret still maps to same original index (do NOT advance orig)
					map.Add(orig);
					col = 0;
				}

				AppendChar(ch, orig + 1);
				orig++;
			}

			caretMapOut = map.ToArray();
			return sb.ToString();
		}

		private int OriginalIndexFromVisible(int visibleCaretIndex)
		{
			if (caretMap == null || caretMap.Length == 0)
			{
				return Math.Min(visibleCaretIndex, originalText.Length);
			}
			int i = Math.Max(0, Math.Min(visibleCaretIndex, caretMap.Length - 1));
			return caretMap[i];
		}

		private int VisibleIndexFromOriginal(int originalCaretIndex)
		{
			if (caretMap == null || caretMap.Length == 0)
			{
				return originalCaretIndex;
			}
			// Positions around a soft break share an original index and the first match wins:
			// original 2 in the "abcde" example lands at visible 2, the end of row one.
			int oi = Math.Max(0, Math.Min(originalCaretIndex, originalText.Length));

			// Linear scan for the first visible index mapping to the original index
			for (int vi = 0; vi < caretMap.Length; vi++)
			{
				if (caretMap[vi] == oi)
				{
					return vi;
				}
			}

			return caretMap.Length - 1;
		}
	}
}
