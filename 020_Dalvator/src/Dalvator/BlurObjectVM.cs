/*
 * A rectangle object whose view shows a blurred image, fetched asynchronously from the
 * BlurredImageProvider when the object is created. It also keeps ScaledRect, a copy of its Rect
 * multiplied by the overlay's monitor scale factor.
 */
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Dalvator;

public partial class BlurObjectVM : RectangleObjectVM {
  private readonly BlurredImageProvider blurredImageProvider;

  [ObservableProperty]
  private BitmapSource? blurredImage;

  [ObservableProperty]
  private Rect scaledRect;

  public BlurObjectVM(OverlayWindowVM overlayWindowVM, OverlayWindowStateManager stateManager, SelectionManager selectionManager, UndoManager undoManager, double lineThickness, Color color, BlurredImageProvider blurredImageProvider) : base(overlayWindowVM, stateManager, selectionManager, undoManager, lineThickness, color)
  {
    this.blurredImageProvider = blurredImageProvider;
    FloatingCursor = Cursors.Cross;

    PropertyChanged += OnPropertyChanged;
    // This call is not awaited, so the constructor returns at once and BlurredImage stays null
    // until the provider's task finishes.
    SetBlurredImageAsync(overlayWindowVM);
  }

  private void OnPropertyChanged(object sender, PropertyChangedEventArgs e) {
    // Recomputed only when Rect changes. Example: factor 1.5 turns Rect(10, 10, 200, 100) into
    // (15, 15, 300, 150).
    if (e.PropertyName == "Rect")
      ScaledRect = new Rect(Rect.X * OverlayWindowVM.MonitorScaleFactor, Rect.Y * OverlayWindowVM.MonitorScaleFactor, Rect.Width * OverlayWindowVM.MonitorScaleFactor, Rect.Height * OverlayWindowVM.MonitorScaleFactor);
  }

  /// <summary>
  /// Counts the leading run of blur objects, so a new blur is inserted right after the existing
  /// ones at the front; [Blur, Blur, Line, Blur] gives 2.
  /// </summary>
  public override int GetInsertZIndex() {
    return OverlayWindowVM.VisualObjects.TakeWhile(x => x is BlurObjectVM).Count();
  }

  private async Task SetBlurredImageAsync(OverlayWindowVM overlayWindowVM) {
    BlurredImage = await this.blurredImageProvider.GetBlurredImageAsync(overlayWindowVM);
  }
}
