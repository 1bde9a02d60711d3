/*
 * Code-behind for the Video tab; it only loads its XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dalvator;

public partial class VideoTabView : UserControl
{
    public VideoTabView()
    {
        InitializeComponent();
    }
}
