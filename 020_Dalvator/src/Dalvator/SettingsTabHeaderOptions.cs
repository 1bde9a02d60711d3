/*
 * Mutable display settings for a settings tab header's icon and text. IconTransform builds a new
 * horizontal shift by IconShiftX each time it is read.
 */
using System.Windows;
using System.Windows.Media;

#nullable enable

namespace Dalvator
{
    public sealed class SettingsTabHeaderOptions
    {
        public Geometry? IconGeometry { get; set; }

        public Brush? IconBrush { get; set; }

        public double IconWidth { get; set; }

        public double IconShiftX { get; set; } = 0;

        public Transform IconTransform => new TranslateTransform(IconShiftX, 0);

        public Brush? TextBrush { get; set; }

        public FontWeight TextFontWeight { get; set; }
    }
}
