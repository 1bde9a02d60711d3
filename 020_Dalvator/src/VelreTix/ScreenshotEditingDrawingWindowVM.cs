/*
 * Backs a screenshot drawing toolbar by holding the selected tool, line thickness, color and a
 * nine-entry color palette, and exposing commands that change them. Tool selection is allowed only
 * while the shared overlay state manager reports a selection or an active drawing tool. Thickness
 * and color changes go through generated property setters whose change hooks raise events carrying
 * whether the change came from code. SetSelectedLineThickness and SetSelectedColor raise a flag
 * before assigning, and the hook reads and clears it, so bound UI changes report false.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Common;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MethodDecorator.Fody.Interfaces;
using VelreTix.Properties;
using ColorDialog = System.Windows.Forms.ColorDialog;
using DialogResult = System.Windows.Forms.DialogResult;

namespace VelreTix;

public partial class ScreenshotEditingDrawingWindowVM : ObservableObject
{
	private readonly OverlayWindowStateManager stateManager;

	public UndoManager UndoManager { get; }

	public string ArrowToolTip => Resources.ScreenshotEditing_ArrowToolTip;
	public string LineToolTip => Resources.ScreenshotEditing_LineToolTip;
	public string PensilToolTip => Resources.ScreenshotEditing_PensilToolTip;
	public string MarkerToolTip => Resources.ScreenshotEditing_MarkerToolTip;
	public string RectangleToolTip => Resources.ScreenshotEditing_RectangleToolTip;
	public string OvalToolTip => Resources.ScreenshotEditing_OvalToolTip;
	public string TextToolTip => Resources.ScreenshotEditing_TextToolTip;
	public string NumberToolTip => Resources.ScreenshotEditing_NumberToolTip;
	public string BlurToolTip => Resources.ScreenshotEditing_BlurToolTip;
	public string LineThicknessToolTip => Resources.ScreenshotEditing_LineThicknessToolTip;
	public string ColorToolTip => Resources.ScreenshotEditing_ColorToolTip;
	public string UndoToolTip => Resources.ScreenshotEditing_UndoToolTip;
	public string CustomColorButton => Resources.ScreenshotEditing_CustomColorButton;

	public event EventHandler<PropertyChangeSourceEventArgs> SelectedLineThicknessChanged;
	public event EventHandler<PropertyChangeSourceEventArgs> SelectedColorChanged;

	/// <summary>
	/// Stays true only between a Set call and the change hook it triggers; the Set methods skip
	/// equal values because the hook would not run and the flag would mislabel the next user
	/// change.
	/// </summary>
	private bool isProgrammaticSelectedLineThicknessChange;
	private bool isProgrammaticSelectedColorChange;

	public ScreenshotEditingDrawingWindowVM(OverlayWindowStateManager stateManager, UndoManager undoManager)
	{
		this.stateManager = stateManager;
		UndoManager = undoManager;
	}

	[ObservableProperty]
	private DrawingTool selectedTool;

	[ObservableProperty]
	private double selectedLineThickness = 6;

	[ObservableProperty]
	private Color selectedColor = Color.FromRgb(255, 59, 48);

	[ObservableProperty]
	private ObservableCollection<Color> availableColors = new()
	{
		Color.FromRgb(0, 0, 0),
		Color.FromRgb(255, 255, 255),
		Color.FromRgb(255, 59, 48),
		Color.FromRgb(255, 149, 0),
		Color.FromRgb(255, 204, 0),
		Color.FromRgb(52, 199, 89),
		Color.FromRgb(90, 200, 250),
		Color.FromRgb(0, 122, 255),
		Color.FromRgb(175, 82, 222),
	};

	[RelayCommand(CanExecute = nameof(CanExecuteSelectTool))]
	private void SelectToolByMouse(DrawingTool tool)
	{
		// Clicking the already active tool toggles it off to None.
		SelectedTool = SelectedTool == tool ? DrawingTool.None : tool;
	}

	[RelayCommand(CanExecute = nameof(CanExecuteSelectTool))]
	private void SelectToolByHotkey(DrawingTool tool)
	{
		SelectedTool = tool;
	}

	private bool CanExecuteSelectTool()
	{
		// Blocks tool selection in every other overlay state.
		return stateManager.State.In
		(
			OverlayWindowState.Selected,
			OverlayWindowState.DrawingToolSelected
		);
	}

	[RelayCommand]
	private void ChangeLineThicknessByMouse(MouseWheelEventArgs e)
	{
		// A wheel notch reports 120, so Delta 240 gives 2 steps and adds 4; 58 plus 4 clamps to
		// 60. Integer division turns any Delta below 120 into zero steps.
		int numberOfSteps = e.Delta / 120;
		SelectedLineThickness = (SelectedLineThickness + numberOfSteps * 2).Clamp(2, 60);
	}

    [RelayCommand]
	private void SelectCustomColor()
	{
		var dialog = new ColorDialog
		{
			Color = System.Drawing.Color.FromArgb(SelectedColor.R, SelectedColor.G, SelectedColor.B),
			FullOpen = true,
		};

		if (dialog.ShowDialog() == DialogResult.OK)
		{
			// Shifts every color one slot right, dropping the last one, so the chosen color
			// becomes entry 0 and the palette keeps its size.
			for (int i = AvailableColors.Count - 1; i > 0; i--)
			{
				AvailableColors[i] = AvailableColors[i - 1];
			}

			AvailableColors[0] = Color.FromRgb(dialog.Color.R, dialog.Color.G, dialog.Color.B);
			SelectedColor = AvailableColors[0];
		}
	}

	public void SetSelectedLineThickness(double value)
	{
		if (SelectedLineThickness != value)
		{
			isProgrammaticSelectedLineThicknessChange = true;
			SelectedLineThickness = value;
		}
	}

	public void SetSelectedColor(Color value)
	{
		if (SelectedColor != value)
		{
			isProgrammaticSelectedColorChange = true;
			SelectedColor = value;
		}
	}

	/// <summary>
	/// Notifies bindings without assigning, so the generated hook and the SelectedColorChanged
	/// event do not fire.
	/// </summary>
	public void RaiseSelectedColorChanged()
	{
		OnPropertyChanged(nameof(SelectedColor));
	}

	partial void OnSelectedLineThicknessChanged(double value)
	{
		// Reports the flag first, then clears it so later binding-driven changes count as user
		// changes.
		SelectedLineThicknessChanged?.Invoke(this, new(isProgrammaticSelectedLineThicknessChange));
		isProgrammaticSelectedLineThicknessChange = false;
	}

	partial void OnSelectedColorChanged(Color value)
	{
		SelectedColorChanged?.Invoke(this, new(isProgrammaticSelectedColorChange));
		isProgrammaticSelectedColorChange = false;
	}
}

/// <summary>
/// Tells event listeners whether a property change came from the Set methods or from the UI.
/// </summary>
public class PropertyChangeSourceEventArgs(bool isProgrammaticChange) : EventArgs
{
	public bool IsProgrammaticChange { get; } = isProgrammaticChange;
}
