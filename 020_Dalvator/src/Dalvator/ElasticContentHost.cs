/*
 * A panel that places its first child inside an optionally fixed host size, sliding it between a
 * start rectangle and a target rectangle according to the child's current desired size.
 * SetContentPath records both rectangles, measuring reports FixedSize or the child's natural size,
 * and arranging computes the offset, which ContentRect exposes afterwards. With layout rounding,
 * the offset is snapped to device pixels at whichever edge moves less.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dalvator {
	public class ElasticContentHost : System.Windows.Controls.Panel {
		private Rect startRect;
		private Rect targetRect;
		private Point arrangedOffset;
		private Size? fixedSize;

		public Size? FixedSize {
			get => fixedSize;
			set {
				fixedSize = value;
				InvalidateMeasure();
			}
		}

		public Rect ContentRect => new Rect(arrangedOffset, ContentSize);

		public Size ContentSize => InternalChildren.Count > 0 ? InternalChildren[0].DesiredSize : default;

		public void SetContentPath(Rect startRect, Rect targetRect) {
			var dpi = VisualTreeHelper.GetDpi(this);
			this.startRect = startRect;
			// An edge within one device pixel of the start is pinned: start X 10, target X 10.4 at
			// scale 1 keeps X at 10; if only the far edges nearly match, the far edge is kept.
			this.targetRect = new Rect(new Point(
				PinEdge(startRect.X, startRect.Width, targetRect.X, targetRect.Width, dpi.DpiScaleX),
				PinEdge(startRect.Y, startRect.Height, targetRect.Y, targetRect.Height, dpi.DpiScaleY)
			), targetRect.Size);
			InvalidateMeasure();
		}

		protected override Size MeasureOverride(Size availableSize) {
			if (InternalChildren.Count == 0) {
				return default;
			}

			// Infinite space lets the child report its unconstrained natural size.
			InternalChildren[0].Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			return fixedSize ?? InternalChildren[0].DesiredSize;
		}

		protected override Size ArrangeOverride(Size finalSize) {
			if (InternalChildren.Count > 0) {
				var child = InternalChildren[0];
				var size = child.DesiredSize;
				// Without FixedSize the child sits at the origin.
				var offset = fixedSize == null
					? default
					: new Point(
						Interpolate(startRect.X, startRect.Width, targetRect.X, targetRect.Width, size.Width, fixedSize.Value.Width),
						Interpolate(startRect.Y, startRect.Height, targetRect.Y, targetRect.Height, size.Height, fixedSize.Value.Height)
					);
				if (UseLayoutRounding) {
					var dpi = VisualTreeHelper.GetDpi(this);
					offset = new Point(
						Snap(offset.X, size.Width, startRect.X, startRect.Width, targetRect.X, targetRect.Width, dpi.DpiScaleX),
						Snap(offset.Y, size.Height, startRect.Y, startRect.Height, targetRect.Y, targetRect.Height, dpi.DpiScaleY)
					);
				}
				arrangedOffset = offset;
				child.Arrange(new Rect(offset, size));
			}
			return finalSize;
		}

		private static double PinEdge(double start, double startSize, double target, double targetSize, double scale) {
			if (Math.Abs(target - start) * scale < 1) {
				return start;
			}
			if (Math.Abs(target + targetSize - start - startSize) * scale < 1) {
				return start + startSize - targetSize;
			}
			return target;
		}

		private static double Interpolate(double start, double startSize, double target, double targetSize, double size, double hostSize) {
			// Linear in child size: start 0 width 100, target 50 width 200 and child width 150
			// give 25. Equal sizes use the start to avoid dividing by zero, and the result is
			// clamped so the child stays inside the host, falling back to 0 when it is larger.
			double offset = targetSize == startSize ? start : start + (target - start) * (size - startSize) / (targetSize - startSize);
			return Math.Max(0, Math.Min(hostSize - size, offset));
		}

		private static double Snap(double offset, double size, double start, double startSize, double target, double targetSize, double scale) {
			// Rounds the far edge when the far edges move less than the near ones, keeping the
			// steadier edge on a pixel boundary.
			return Math.Abs(target + targetSize - start - startSize) < Math.Abs(target - start)
				? Round(offset + size, scale) - size
				: Round(offset, scale);
		}

		private static double Round(double value, double scale) {
			// Rounds in device pixels: 10.3 at scale 1.5 becomes 15.45, rounds to 15, and returns
			// 10.
			return Math.Round(value * scale) / scale;
		}
	}
}
