/*
 * Code-behind for the Buy Pro tab; it only loads its XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dalvator;

public partial class BuyProTabView : UserControl
{
    public BuyProTabView()
    {
        InitializeComponent();
    }
}
