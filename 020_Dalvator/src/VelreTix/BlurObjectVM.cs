/*
 * View model for a rectangle that carries a blurred image. The image is fetched asynchronously
 * from a BlurredImageProvider for the overlay window, ScaledRect follows Rect multiplied by the
 * monitor scale factor, and new blur objects are inserted after the run of blur objects at the
 * front of the overlay's object list.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;

namespace VelreTix
{
    public partial class BlurObjectVM : RectangleObjectVM
    {
        private readonly BlurredImageProvider blurredImageProvider;

        [ObservableProperty]
        private BitmapSource blurredImage;

        [ObservableProperty]
        private Rect scaledRect;

        public BlurObjectVM(OverlayWindowVM overlayWindowVM, OverlayWindowStateManager stateManager,
            SelectionManager selectionManager, UndoManager undoManager, double lineThickness, Color color,
            BlurredImageProvider blurredImageProvider)
            : base(overlayWindowVM, stateManager, selectionManager, undoManager, lineThickness, color)
        {
            this.blurredImageProvider = blurredImageProvider;
            FloatingCursor = Cursors.Cross;
            PropertyChanged += OnPropertyChanged;
            // Not awaited: BlurredImage stays null until the provider's task completes.
            SetBlurredImageAsync(overlayWindowVM);
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Rect))
            {
                double scaleFactor = OverlayWindowVM.MonitorScaleFactor;
                // Example: scale factor 1.5 turns Rect (10,10,200,100) into (15,15,300,150).
                ScaledRect = new Rect(Rect.X * scaleFactor, Rect.Y * scaleFactor,
                    Rect.Width * scaleFactor, Rect.Height * scaleFactor);
            }
        }

        public override int GetInsertZIndex()
        {
            // Counts leading blur objects only: for [Blur, Blur, Line, Blur] the insert index is
            // 2.
            return OverlayWindowVM.VisualObjects.TakeWhile(x => x is BlurObjectVM).Count();
        }

        private async Task SetBlurredImageAsync(OverlayWindowVM overlayWindowVM)
        {
            BlurredImage = await blurredImageProvider.GetBlurredImageAsync(overlayWindowVM);
        }
    }
}
