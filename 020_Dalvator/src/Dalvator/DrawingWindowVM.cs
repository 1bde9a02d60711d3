/*
 * View model for the drawing toolbar: it holds the chosen tool, line thickness, color and color
 * palette, and its commands change them by mouse, hotkey or color dialog. Tool commands are
 * enabled only while the overlay state manager is in a selected or tool-selected state and the
 * tool was passed in as available. Thickness and color changes raise SelectedLineThicknessChanged
 * and SelectedColorChanged from the generated change hooks, tagged as programmatic when made
 * through the Set methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common;

namespace Dalvator;

public partial class DrawingWindowVM : LocalizableObservableObject {
	/// <summary>
	/// Every tool except None, computed once; the design factory passes it as the available set.
	/// </summary>
	public static readonly IReadOnlyCollection<DrawingTool> AllTools = Enum.GetValues(typeof(DrawingTool))
		.Cast<DrawingTool>()
		.Where(x => x != DrawingTool.None)
		.ToArray();

	private readonly OverlayWindowStateManager stateManager;

	/// <summary>
	/// Tools this instance may select; CanExecuteSelectTool disables any other.
	/// </summary>
	private readonly IReadOnlyCollection<DrawingTool> availableTools;

	[ObservableProperty]
	private DrawingTool selectedTool;

	[ObservableProperty]
	private double selectedLineThickness = 6;

	[ObservableProperty]
	private Color selectedColor = Color.FromRgb(255, 59, 48);

	[ObservableProperty]
	private ObservableCollection<Color> availableColors = new() {
		Color.FromRgb(0, 0, 0),
		Color.FromRgb(255, 255, 255),
		Color.FromRgb(255, 59, 48),
		Color.FromRgb(255, 149, 0),
		Color.FromRgb(255, 204, 0),
		Color.FromRgb(52, 199, 89),
		Color.FromRgb(90, 200, 250),
		Color.FromRgb(0, 122, 255),
		Color.FromRgb(175, 82, 222)
	};

	public UndoManager UndoManager { get; }

	public string ArrowToolTip      => GetToolTip(DrawingTool.Arrow);
	public string LineToolTip       => GetToolTip(DrawingTool.Line);
	public string PencilToolTip     => GetToolTip(DrawingTool.Pencil);
	public string MarkerToolTip     => GetToolTip(DrawingTool.Marker);
	public string RectangleToolTip  => GetToolTip(DrawingTool.Rectangle);
	public string OvalToolTip       => GetToolTip(DrawingTool.Oval);
	public string TextToolTip       => GetToolTip(DrawingTool.Text);
	public string NumberToolTip     => GetToolTip(DrawingTool.Number);
	public string BlurToolTip       => GetToolTip(DrawingTool.Blur);

	public string LineThicknessToolTip => Properties.Resources.ScreenshotEditing_LineThicknessToolTip;
	public string ColorToolTip         => Properties.Resources.ScreenshotEditing_ColorToolTip;
	public string UndoToolTip          => Properties.Resources.ScreenshotEditing_UndoToolTip;
	public string CustomColorButton    => Properties.Resources.ScreenshotEditing_CustomColorButtonText;
	
	/// <summary>
	/// Set just before a programmatic assignment and cleared in the change hook, so each flag
	/// covers exactly one change notification.
	/// </summary>
	private bool isProgrammaticSelectedLineThicknessChange;
	private bool isProgrammaticSelectedColorChange;

	public event EventHandler<PropertyChangeSourceEventArgs>? SelectedLineThicknessChanged;
	public event EventHandler<PropertyChangeSourceEventArgs>? SelectedColorChanged;
	
	public DrawingWindowVM(
		OverlayWindowStateManager stateManager,
		UndoManager undoManager,
		IReadOnlyCollection<DrawingTool> availableTools) {
		this.stateManager = stateManager;
		this.availableTools = availableTools;
		UndoManager = undoManager;
	}

	[RelayCommand(CanExecute = nameof(CanExecuteSelectTool))]
	private void SelectToolByMouse(DrawingTool tool) {
		// clicked once => select tool,
		// clicked 2nd time => deselect tool
		SelectedTool = SelectedTool == tool
			? DrawingTool.None
			: tool;
	}

	[RelayCommand(CanExecute = nameof(CanExecuteSelectTool))]
	private void SelectToolByHotkey(DrawingTool tool) {
		// Unlike the mouse command, a hotkey never toggles; pressing it for the selected tool
		// keeps it selected.
		SelectedTool = tool;
	}

	private bool CanExecuteSelectTool(DrawingTool tool) {
		var isToolSelectionEnabled = stateManager.State.In(OverlayWindowState.Selected, OverlayWindowState.DrawingToolSelected);
		var isToolAvailable = availableTools.Contains(tool);
		// A tool outside availableTools stays disabled even while a drawing state allows
		// selection.
		return isToolAvailable && isToolSelectionEnabled;
	}

	[RelayCommand]
	private void ChangeLineThicknessByMouse(MouseWheelEventArgs e) {
		int direction = e.Delta / 120; // +1 or -1
		// Example: thickness 6 with Delta 120 gives 6 + 1 * 2 = 8 before Clamp(2, 60); a Delta
		// below 120 in magnitude divides to 0 and leaves the value unchanged.
		SelectedLineThickness = (SelectedLineThickness + direction * 2).Clamp(2, 60);
	}

	[RelayCommand]
	private void SelectCustomColor() {
		// The dialog opens on the current color, built from the WPF color's red, green and blue,
		// so alpha is dropped.
		var dialog = new ColorDialog {
			FullOpen      = true,
			Color = System.Drawing.Color.FromArgb(SelectedColor.R, SelectedColor.G, SelectedColor.B)
		};

		if (dialog.ShowDialog() == DialogResult.OK) {
			// Shift existing colors forward, dropping the last one
			for (int i = AvailableColors.Count - 1; i > 0; i--) {
				AvailableColors[i] = AvailableColors[i - 1];
			}

			// Insert new color at front
			AvailableColors[0] = Color.FromRgb(dialog.Color.R, dialog.Color.G, dialog.Color.B);
			SelectedColor      = AvailableColors[0];
		}
	}

	/// <summary>
	/// Returns null for None and for any value not listed.
	/// </summary>
	public static string? GetToolTip(DrawingTool tool) {
		return tool switch {
			DrawingTool.Arrow     => Properties.Resources.ScreenshotEditing_ArrowToolTip,
			DrawingTool.Line      => Properties.Resources.ScreenshotEditing_LineToolTip,
			DrawingTool.Pencil    => Properties.Resources.ScreenshotEditing_PencilToolTip,
			DrawingTool.Marker    => Properties.Resources.ScreenshotEditing_MarkerToolTip,
			DrawingTool.Rectangle => Properties.Resources.ScreenshotEditing_RectangleToolTip,
			DrawingTool.Oval      => Properties.Resources.ScreenshotEditing_OvalToolTip,
			DrawingTool.Text      => Properties.Resources.ScreenshotEditing_TextToolTip,
			DrawingTool.Number    => Properties.Resources.ScreenshotEditing_NumberToolTip,
			DrawingTool.Blur      => Properties.Resources.ScreenshotEditing_BlurToolTip,
			_ => null
		};
	}

	public void SetSelectedLineThickness(double value) {
		// The check matters: the generated setter skips equal values, so the hook would not run
		// and the flag would stay set, marking the next user change as programmatic.
		if (SelectedLineThickness != value) {
			isProgrammaticSelectedLineThicknessChange = true;
			SelectedLineThickness                     = value;
		}
	}
	
	public void SetSelectedColor(Color value) {
		if (SelectedColor != value) {
			isProgrammaticSelectedColorChange = true;
			SelectedColor                     = value;
		}
	}

	/// <summary>
	/// Raises PropertyChanged for SelectedColor without changing it, so bindings refresh; the
	/// change hook and SelectedColorChanged do not run.
	/// </summary>
	public void RaiseSelectedColorChanged() {
		OnPropertyChanged(nameof(SelectedColor));
	}

	partial void OnSelectedLineThicknessChanged(double value) {
		// The flag is read before it is reset, so handlers learn whether this change came from
		// SetSelectedLineThickness.
		SelectedLineThicknessChanged?.Invoke(this, new PropertyChangeSourceEventArgs(isProgrammaticSelectedLineThicknessChange));
		isProgrammaticSelectedLineThicknessChange = false;
	}

	partial void OnSelectedColorChanged(Color value) {
		SelectedColorChanged?.Invoke(this, new PropertyChangeSourceEventArgs(isProgrammaticSelectedColorChange));
		isProgrammaticSelectedColorChange = false;
	}
}

/// <summary>
/// Lets handlers tell a change made through a Set method from one made through the bound property
/// setter.
/// </summary>
public class PropertyChangeSourceEventArgs : EventArgs {
	public bool IsProgrammaticChange { get; }

	public PropertyChangeSourceEventArgs(bool isProgrammaticChange) {
		IsProgrammaticChange = isProgrammaticChange;
	}
}
