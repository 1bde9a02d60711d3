/*
 * Code-behind for the auto-clear control; it only loads its XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dalvator;

public partial class AutoClearUserControl : UserControl
{
    public AutoClearUserControl()
    {
        InitializeComponent();
    }
}
