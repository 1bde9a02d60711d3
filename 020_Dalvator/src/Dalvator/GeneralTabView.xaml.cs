/*
 * Code-behind for the General tab; it only loads its XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dalvator;

public partial class GeneralTabView : UserControl
{
    public GeneralTabView()
    {
        InitializeComponent();
    }
}
