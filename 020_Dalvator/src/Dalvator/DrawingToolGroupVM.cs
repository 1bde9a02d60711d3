/*
 * Represents one button standing for several drawing tools. It shows the group's last selected
 * tool and follows DrawingWindowVM's SelectedTool through its PropertyChanged event.
 */
using System;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Dalvator;

public partial class DrawingToolGroupVM : LocalizableObservableObject
{
    public DrawingWindowVM DrawingWindowVM { get; }

    [ObservableProperty]
    [NotifyPropertyChangedFor("IsCurrentToolSelected")]
    [NotifyPropertyChangedFor("ToolTip")]
    private DrawingTool currentTool;

    private readonly DrawingTool[] tools;

    public bool IsCurrentToolSelected => DrawingWindowVM.SelectedTool == CurrentTool;

    public string ToolTip => DrawingWindowVM.GetToolTip(CurrentTool);

    public DrawingToolGroupVM(DrawingWindowVM drawingWindowVM, params DrawingTool[] tools)
    {
        DrawingWindowVM = drawingWindowVM;
        this.tools = tools;
        // The first tool is shown until a tool in the group is selected; an empty tools array
        // throws here.
        currentTool = tools[0];
        drawingWindowVM.PropertyChanged += DrawingWindowVM_PropertyChanged;
    }

    private void DrawingWindowVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "SelectedTool")
        {
            if (tools.Contains(DrawingWindowVM.SelectedTool))
            {
                CurrentTool = DrawingWindowVM.SelectedTool;
            }
            // Raised even when the new tool is outside the group, since the group may have just
            // lost the selection.
            OnPropertyChanged("IsCurrentToolSelected");
        }
    }

    [RelayCommand]
    private void SelectCurrentTool()
    {
        // Clicking selects the shown tool through the window's hotkey command.
        DrawingWindowVM.SelectToolByHotkeyCommand.ExecuteIfCan(CurrentTool);
    }
}
