using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Dalvator;

public class VideoTabView : UserControl, IComponentConnector
{
    internal RadioButton SaveToCloud;

    internal RadioButton SaveToFile;

    private bool _contentLoaded;

    public VideoTabView()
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
            Application.LoadComponent(this, new Uri("/Solvivio;component/wpf/settings/tabs/videotabview.xaml", UriKind.Relative));
        }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "9.0.22.0")]
    internal Delegate _CreateDelegate(Type delegateType, string handler)
    {
        return Delegate.CreateDelegate(delegateType, this, handler);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "9.0.22.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void IComponentConnector.Connect(int connectionId, object target)
    {
        switch (connectionId)
        {
            case 1:
                SaveToCloud = (RadioButton)target;
                break;
            case 2:
                SaveToFile = (RadioButton)target;
                break;
            default:
                _contentLoaded = true;
                break;
        }
    }
}
