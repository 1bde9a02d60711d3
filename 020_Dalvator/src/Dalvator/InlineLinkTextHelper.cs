/*
 * Turns the attached Text of a TextBlock into inlines. Each span between <link> and </link>
 * becomes a Hyperlink that carries the attached LinkStyle and LinkCommand, and every other span
 * becomes a plain Run. All three properties share one change callback, so a change to any of them
 * clears and rebuilds the whole inline list.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Input;

namespace Dalvator
{
	public static class InlineLinkTextHelper
	{
		private const string LinkStartMarker = "<link>";
		private const string LinkEndMarker = "</link>";

		public static readonly DependencyProperty TextProperty =
			DependencyProperty.RegisterAttached("Text", typeof(string), typeof(InlineLinkTextHelper), new PropertyMetadata(null, OnPropertyChanged));

		public static readonly DependencyProperty LinkCommandProperty =
			DependencyProperty.RegisterAttached("LinkCommand", typeof(ICommand), typeof(InlineLinkTextHelper), new PropertyMetadata(null, OnPropertyChanged));

		public static readonly DependencyProperty LinkStyleProperty =
			DependencyProperty.RegisterAttached("LinkStyle", typeof(Style), typeof(InlineLinkTextHelper), new PropertyMetadata(null, OnPropertyChanged));

		public static string GetText(DependencyObject obj) => (string)obj.GetValue(TextProperty);
		public static void SetText(DependencyObject obj, string value) => obj.SetValue(TextProperty, value);
		public static ICommand GetLinkCommand(DependencyObject obj) => (ICommand)obj.GetValue(LinkCommandProperty);
		public static void SetLinkCommand(DependencyObject obj, ICommand value) => obj.SetValue(LinkCommandProperty, value);
		public static Style GetLinkStyle(DependencyObject obj) => (Style)obj.GetValue(LinkStyleProperty);
		public static void SetLinkStyle(DependencyObject obj, Style value) => obj.SetValue(LinkStyleProperty, value);

		private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not TextBlock textBlock)
			{
				// This runs on any value change, so setting any of the three properties on an
				// element that is not a TextBlock throws.
				throw new InvalidOperationException("Attached properties of InlineLinkTextHelper can only be applied to a TextBlock.");
			}

			RebuildInlines(textBlock);
		}

		private static void RebuildInlines(TextBlock textBlock)
		{
			// The list is cleared first so that a rebuild replaces the inlines and does not append
			// to them. Null or empty text leaves the list empty.
			textBlock.Inlines.Clear();

			string text = GetText(textBlock);
			if (string.IsNullOrEmpty(text))
			{
				return;
			}

			int currentPos = 0;

			while (true)
			{
				// For example, "Read <link>terms</link> now" becomes the Run "Read ", a Hyperlink
				// "terms" and the Run " now". Markers are matched ordinally and do not nest, so an
				// inner <link> becomes part of the link text.
				int startIndex = text.IndexOf(LinkStartMarker, currentPos, StringComparison.Ordinal);
				if (startIndex < 0)
				{
					break;
				}

				int linkContentStart = startIndex + LinkStartMarker.Length;
				int endIndex = text.IndexOf(LinkEndMarker, linkContentStart, StringComparison.Ordinal);

				if (endIndex < 0)
				{
					// Runs and links added before this point stay in the TextBlock when this
					// exception is thrown.
					throw new FormatException("Unclosed link marker in text: " + text);
				}

				// When a link starts the text or directly follows another link, no empty Run is
				// added.
				if (startIndex > currentPos)
				{
					string preLinkText = text.Substring(currentPos, startIndex - currentPos);
					textBlock.Inlines.Add(new Run(preLinkText));
				}

				string linkText = text.Substring(linkContentStart, endIndex - linkContentStart);

				var hyperlink = new Hyperlink(new Run(linkText))
				{
					Style = GetLinkStyle(textBlock),
					Command = GetLinkCommand(textBlock)
				};
				textBlock.Inlines.Add(hyperlink);

				// Only opening markers are searched for, so a stray </link> outside a link stays
				// in the plain text.
				currentPos = endIndex + LinkEndMarker.Length;
			}

			if (currentPos < text.Length)
			{
				string remainingText = text.Substring(currentPos);
				textBlock.Inlines.Add(new Run(remainingText));
			}
		}
	}
}
