/*
 * Code-behind for the Screenshots tab; it only loads its XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dalvator;

public partial class ScreenshotsTabView : UserControl
{
    public ScreenshotsTabView()
    {
        InitializeComponent();
    }
}
