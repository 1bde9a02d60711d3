using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Dalvator;

public class BuyProTabView : UserControl, IComponentConnector
{
    internal CheckBox yearlySwitch;

    private bool _contentLoaded;

    public BuyProTabView()
    {
        InitializeComponent();
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "9.0.22.0")]
    public void InitializeComponent()
    {
        if (!_contentLoaded)
        {
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/Solvivio;component/wpf/settings/tabs/buyprotabview.xaml", UriKind.Relative));
        }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "9.0.22.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void IComponentConnector.Connect(int connectionId, object target)
    {
        if (connectionId == 1)
        {
            yearlySwitch = (CheckBox)target;
        }
        else
        {
            _contentLoaded = true;
        }
    }
}
