/*
 * Content control that clips the ContentGrid of its template to a rounded rectangle. The grid's
 * ActualWidth and ActualHeight feed a MultiBinding through RectConverter into the clip's Rect, so
 * the clip follows resizes.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Dalvator
{
	public class Panel : ContentControl
	{
		public const double ShadowWidth = 3;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If either named part is missing or has another type, no clip is set.
            if (GetTemplateChild("MaskBorder") is Border border && GetTemplateChild("ContentGrid") is Grid contentGrid)
            {
                // Only the top-left radius is used, and it is copied once and not bound.
                RectangleGeometry geometry = new RectangleGeometry
                {
                    RadiusX = border.CornerRadius.TopLeft,
                    RadiusY = border.CornerRadius.TopLeft
                };

                MultiBinding multiBinding = new MultiBinding
                {
                    Converter = new RectConverter()
                };
                multiBinding.Bindings.Add(new Binding("ActualWidth") { Source = contentGrid });
                multiBinding.Bindings.Add(new Binding("ActualHeight") { Source = contentGrid });

                BindingOperations.SetBinding(geometry, RectangleGeometry.RectProperty, multiBinding);
                contentGrid.Clip = geometry;
            }
        }
    }
}
