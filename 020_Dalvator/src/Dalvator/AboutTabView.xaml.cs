using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;

namespace Dalvator;

public class AboutTabView : UserControl, IComponentConnector
{
    private readonly DispatcherTimer toolTipTimer = new DispatcherTimer
    {
        Interval = TimeSpan.FromSeconds(2.0)
    };

    internal TextBlock AppId;

    private bool _contentLoaded;

    public AboutTabView()
    {
        InitializeComponent();
        toolTipTimer.Tick += delegate
        {
            toolTipTimer.Stop();
            if (AppId.ToolTip is ToolTip toolTip)
            {
                toolTip.IsOpen = false;
            }
        };
    }

    private void CopyToClipboardButton_Click(object sender, RoutedEventArgs e)
    {
        if (AppId.ToolTip is ToolTip toolTip)
        {
            toolTip.PlacementTarget = AppId;
            if (!toolTip.IsOpen)
            {
                toolTip.IsOpen = true;
            }

            toolTipTimer.Stop();
            toolTipTimer.Start();
        }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "9.0.22.0")]
    public void InitializeComponent()
    {
        if (_contentLoaded)
        {
            return;
        }

        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("/Solvivio;component/wpf/settings/tabs/abouttabview.xaml", UriKind.Relative));
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "9.0.22.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void IComponentConnector.Connect(int connectionId, object target)
    {
        switch (connectionId)
        {
            case 1:
                AppId = (TextBlock)target;
                break;
            case 2:
                ((Button)target).Click += CopyToClipboardButton_Click;
                break;
            default:
                _contentLoaded = true;
                break;
        }
    }
}
