/*
 * Groups five attached settings for each element: an IconRenderMode plus stroke thickness, line
 * cap, line join and miter limit, typed like WPF Pen options. Each setting has a static getter and
 * setter. Unlike IconBox and IconBrush, none is registered with the Inherits flag, so a value set
 * on a container does not reach its children and must be set on the element that reads it.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace Dalvator
{
	public static class IconMeta
	{
		/// <summary>
		/// Elements that never set this read IconRenderMode.Fill.
		/// </summary>
		public static readonly DependencyProperty RenderModeProperty =
			DependencyProperty.RegisterAttached("RenderMode", typeof(IconRenderMode), typeof(IconMeta),
				new FrameworkPropertyMetadata(IconRenderMode.Fill));
		public static void SetRenderMode(DependencyObject obj, IconRenderMode value) => obj.SetValue(RenderModeProperty, value);
		public static IconRenderMode GetRenderMode(DependencyObject obj) => (IconRenderMode)obj.GetValue(RenderModeProperty);

		/// <summary>
		/// Defaults to 1 when unset.
		/// </summary>
		public static readonly DependencyProperty StrokeThicknessProperty =
			DependencyProperty.RegisterAttached("StrokeThickness", typeof(double), typeof(IconMeta),
				new FrameworkPropertyMetadata(1d));
		public static void SetStrokeThickness(DependencyObject obj, double value) => obj.SetValue(StrokeThicknessProperty, value);
		public static double GetStrokeThickness(DependencyObject obj) => (double)obj.GetValue(StrokeThicknessProperty);

		/// <summary>
		/// Defaults to Round caps.
		/// </summary>
		public static readonly DependencyProperty LineCapProperty =
			DependencyProperty.RegisterAttached("LineCap", typeof(PenLineCap), typeof(IconMeta),
				new FrameworkPropertyMetadata(PenLineCap.Round));
		public static void SetLineCap(DependencyObject obj, PenLineCap value) => obj.SetValue(LineCapProperty, value);
		public static PenLineCap GetLineCap(DependencyObject obj) => (PenLineCap)obj.GetValue(LineCapProperty);

		public static readonly DependencyProperty LineJoinProperty =
			DependencyProperty.RegisterAttached("LineJoin", typeof(PenLineJoin), typeof(IconMeta),
				new FrameworkPropertyMetadata(PenLineJoin.Round));
		public static void SetLineJoin(DependencyObject obj, PenLineJoin value) => obj.SetValue(LineJoinProperty, value);
		public static PenLineJoin GetLineJoin(DependencyObject obj) => (PenLineJoin)obj.GetValue(LineJoinProperty);

		/// <summary>
		/// The default of 10 equals a WPF Pen's own default. In a Pen the limit only counts for
		/// Miter joins, so with the Round default join it has no effect until LineJoin changes.
		/// </summary>
		public static readonly DependencyProperty MiterLimitProperty =
			DependencyProperty.RegisterAttached("MiterLimit", typeof(double), typeof(IconMeta),
				new FrameworkPropertyMetadata(10d));
		public static void SetMiterLimit(DependencyObject obj, double value) => obj.SetValue(MiterLimitProperty, value);
		public static double GetMiterLimit(DependencyObject obj) => (double)obj.GetValue(MiterLimitProperty);
	}
}
