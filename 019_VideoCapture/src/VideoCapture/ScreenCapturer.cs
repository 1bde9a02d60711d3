using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace VideoCapture;

using AudioVideoCore;
using Common;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using ScreenRecorderCommon;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Direct3D11;
using Windows.Win32.Graphics.Dxgi;
using static Windows.Win32.Graphics.Direct3D11.D3D11_MAP;

/// <summary>
/// Provides screen capture using Windows DXGI API.
/// </summary>
public unsafe class ScreenCapturer : DxgiCapturer
{
	/// <summary>
	/// Initializes a new instance of the <see cref="ScreenCapturer"/> class.
	/// </summary>
	/// <param name="monitorName">The name of the monitor to capture.</param>
	/// <param name="captureArea">The target area to be captured, coordinates are relative to the monitor's top-left corner.</param>
	/// <param name="mousePointer">A<see cref="MousePointer"/> instance or <b>null</b> when mouse pointer should not be captured.</param>
	/// <param name="logger"><see cref="ILogger"/> instance.</param>
	public ScreenCapturer(
		string monitorName,
		Rectangle captureArea,
		MousePointer? mousePointer,
		ILogger<ScreenCapturer>? logger = null)
	{
		this.logger = (ILogger?)logger ?? NullLogger.Instance;
		// An empty or negative area would give a zero-sized copy box and image.
		if ((captureArea.Width <= 0) || (captureArea.Height <= 0))
		{
			throw new ArgumentOutOfRangeException(nameof(captureArea));
		}
		this.monitorName = monitorName ?? throw new ArgumentNullException(nameof(monitorName));
		this.captureArea = captureArea;
		this.mousePointer = mousePointer;

		// If part of the setup fails, the objects already created are released before the error is
		// rethrown.
		try
		{
			CreateCaptureObjects();
		}
		catch
		{
			Dispose();
			throw;
		}
	}

	/// <summary>
	/// Captures a screenshot of the monitor.
	/// </summary>
	/// <returns>A <see cref="RawImage"/> which contains the screenshot.</returns>
	public RawImage TakeScreenshot()
	{
		lock (InternalDisposeLockObject)
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}

			RawImage? image;
			// Frames that carry only a mouse update have no new desktop image, so the loop keeps
			// acquiring until one does.
			while (!TryCaptureFrame(out image))
			{
				// Wait during the frame is not ready yet
			}

			return image!;
		}
	}

	private protected override void CreateCaptureObjects()
	{
		base.CreateCaptureObjects();

		CreateOutputDuplication();
	}

	private void CreateOutputDuplication()
	{
		var hr = TryCreateOutputDuplication(out outputDuplication);
		// Unsupported duplication is turned into a distinct error code so that callers can choose
		// another capture method.
		if (hr == HRESULT.DXGI_ERROR_UNSUPPORTED)
		{
			logger.LogWarning("IDXGIOutput1.DuplicateOutput(): Unsupported");
			throw new ErrorCodeException(ErrorCode.UnsupportedScreenCaptureMethod,
				new DirectXException("IDXGIOutput1.DuplicateOutput()", Marshal.GetExceptionForHR((int)hr)));
		}

		hr.ThrowOnFailure("IDXGIOutput1.DuplicateOutput()");
	}

	private void CopyCapturedImageToStagingTexture(ComPtr<IDXGIResource> capturedImage)
	{
		// Get a ID3D11Texture2D object.
		capturedImage.Ptr->QueryInterface(typeof(ID3D11Texture2D).GUID, out var pTexture)
			.ThrowOnFailure("IDXGIResource.QueryInterface(ID3D11Texture2D)");
		using var desktopTexture = new ComPtr<ID3D11Texture2D>((ID3D11Texture2D*)pTexture);
		desktopTexture.Ptr->GetDesc(out var textureDesc);
		var monitorSize = new Size((int)textureDesc.Width, (int)textureDesc.Height);
		var monitorRect = new Rectangle(Point.Empty, monitorSize);
		// The copy box must lie inside the texture; a box outside it would make the copy fail
		// without any error.
		if (!monitorRect.Contains(captureArea))
		{
			throw new InvalidOperationException("Screenshot capture area extends beyond monitor screen.");
		}

		// Copy capture area of the image to the staging texture, so that the CPU can read the capture result.
		var captureBox = new D3D11_BOX
		{
			left = (uint)captureArea.Left,
			top = (uint)captureArea.Top,
			front = 0,
			right = (uint)captureArea.Right,
			bottom = (uint)captureArea.Bottom,
			back = 1,
		};
		capturedImage.Ptr->QueryInterface(typeof(ID3D11Resource).GUID, out var pCapturedImageResource)
			.ThrowOnFailure("IDXGIResource.QueryInterface(ID3D11Resource)");
		using var capturedImageResource = new ComPtr<ID3D11Resource>((ID3D11Resource*)pCapturedImageResource);
		// The captured area lands at the staging texture's origin, so the image starts at
		// captureArea's top-left corner.
		d3d11DeviceContext.Ptr->CopySubresourceRegion(
			(ID3D11Resource*)stagingTexture, 0, 0, 0, 0, (ID3D11Resource*)capturedImageResource, 0, captureBox);
	}

	private RawImage CreateImage()
	{
		D3D11_MAPPED_SUBRESOURCE mappedSubresource;
		d3d11DeviceContext.Ptr->Map((ID3D11Resource*)stagingTexture, 0, D3D11_MAP_READ, 0, &mappedSubresource)
			.ThrowOnFailure("ID3D11DeviceContext.Map(stagingTexture, READ)");

		try
		{
			// The mapped data is copied before Unmap, so the image stays valid after the staging
			// texture is reused.
			var image = new UnmanagedRawImage(new(captureArea.Size, AudioVideoCore.PixelFormat.Format32bppRgb),
				mappedSubresource.pData, (int)mappedSubresource.RowPitch);
			mousePointer?.Draw(image);
			return image;
		}
		finally
		{
			d3d11DeviceContext.Ptr->Unmap((ID3D11Resource*)stagingTexture, 0);
		}
	}

	private bool TryCaptureFrame(out RawImage? image)
	{
		image = null;

		// Only one frame may be held at a time; the earlier frame is released just before the next
		// acquire, not after it is copied.
		if (desktopResource.Ptr != null)
		{
			// Release previous frame because AcquireNextFrame doesn't automatically release the previous frame.
			desktopResource.Dispose();
			outputDuplication.Ptr->ReleaseFrame().ThrowOnFailure("IDXGIOutputDuplication.ReleaseFrame()");
		}

		IDXGIResource* pDesktopResource;
		// An infinite timeout blocks until the desktop or the pointer changes.
		outputDuplication.Ptr->AcquireNextFrame(uint.MaxValue, out var frameInfo, &pDesktopResource)
			.ThrowOnFailure("IDXGIOutputDuplication.AcquireNextFrame()");
		desktopResource = new(pDesktopResource);

		if (logger.IsEnabled(LogLevel.Trace))
		{
			logger.LogTrace(
				"AcquireNextFrame: AccumulatedFrames={accumulatedFrames}, LastPresentTime={lastPresentTime}, LastMouseUpdateTime={lastMouseUpdateTime}, PointerPosition={visible},{x},{y}, PointerShapeBufferSize={pointerShapeBufferSize}, TotalMetadataBufferSize={totalMetadataBufferSize}, RectsCoalesced={rectsCoalesced}, ProtectedContentMaskedOut={protectedContentMaskedOut}",
				frameInfo.AccumulatedFrames,
				frameInfo.LastPresentTime,
				frameInfo.LastMouseUpdateTime,
				(bool)frameInfo.PointerPosition.Visible,
				frameInfo.PointerPosition.Position.X,
				frameInfo.PointerPosition.Position.Y,
				frameInfo.PointerShapeBufferSize,
				frameInfo.TotalMetadataBufferSize,
				(bool)frameInfo.RectsCoalesced,
				(bool)frameInfo.ProtectedContentMaskedOut);
		}

		// The pointer is updated even for frames without a desktop update, so position changes
		// alone are not lost.
		mousePointer?.UpdatePositionAndShape(outputDuplication, frameInfo);

		if (frameInfo.LastPresentTime == 0)
		{
			// The desktop screen hasn't been updated; the prior frame still represents the current desktop.
			// Return false so that the frame is acquired again.
			return false;
		}

		// Copy captured image to staging texture, so that CPU can access the image data.
		CopyCapturedImageToStagingTexture(desktopResource);

		// Make a RawImage object, mouse pointer will be drawn into image at the same time.
		image = CreateImage();
		return true;
	}

	/// <summary>
	/// Releases the unmanaged resources used by the <see cref="ScreenCapturer"/>
	/// and optionally releases the managed resources.
	/// </summary>
	/// <param name="disposing">
	/// <b>true</b> to release both managed and unmanaged resources; false to release only unmanaged resources.
	/// </param>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			DisposeCaptureObjects();
		}
	}
}
