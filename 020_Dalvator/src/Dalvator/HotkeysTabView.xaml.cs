/*
 * Code-behind for the Hotkeys tab; it only loads its XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dalvator;

public partial class HotkeysTabView : UserControl
{
    public HotkeysTabView()
    {
        InitializeComponent();
    }
}
