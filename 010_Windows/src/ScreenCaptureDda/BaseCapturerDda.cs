/*
 * Captures one monitor through DXGI desktop duplication and puts each frame into a staging texture
 * that the CPU can read, sized to the capture area. CreateCaptureObjects must run first: it finds
 * the adapter and output whose device name equals monitorName, creates a Direct3D 11 device on
 * that adapter, and then creates the staging texture. TryCreateOutputDuplication duplicates the
 * output with that device and records its rotation. Each frame then passes through RotateIfNeeded
 * and CopyCapturedImageToStagingTexture. logger, monitorName and captureArea are read throughout
 * but never assigned in this class, so they must be set before CreateCaptureObjects runs.
 * DisposeCaptureObjects releases everything, the duplication first and the DXGI factory last.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Direct3D;
using Windows.Win32.Graphics.Direct3D11;
using Windows.Win32.Graphics.Dxgi;
using Windows.Win32.Graphics.Dxgi.Common;
using Common;
using Microsoft.Extensions.Logging;
using System.Drawing.Imaging;

namespace ScreenCaptureDda
{
    /// <summary>
    /// The fields are private protected, so derived classes in the same assembly can reach them.
    /// Each ComPtr field owns one reference, which DisposeCaptureObjects releases.
    /// </summary>
    public class BaseCapturerDda : SafeDisposable
    {
        /// <summary>
        /// No method here uses it; it is disposed along with the capture objects in Dispose(true).
        /// </summary>
        private protected readonly HighResolutionSleeper sleeper = new();

        private protected ILogger logger;
        private protected string monitorName;
        /// <summary>
        /// Given in pixels of the texture passed to CopyCapturedImageToStagingTexture, with the
        /// origin at that texture's top-left corner. Its size also sets the width and height of the
        /// staging texture.
        /// </summary>
        private protected Rectangle captureArea;
        private protected MousePointer mousePointer;

        private protected ComPtr<IDXGIFactory1> dxgiFactory;
        private protected ComPtr<IDXGIAdapter> dxgiAdapter;
        private protected ComPtr<IDXGIOutput1> dxgiOutput;

        private protected ComPtr<ID3D11Device> d3d11Device;
        /// <summary>
        /// The same device, held as an IUnknown reference because DuplicateOutput takes that form.
        /// It is a separate reference and is released on its own.
        /// </summary>
        private protected ComPtr<Windows.Win32.System.Com.IUnknown> d3d11DeviceAsUnknown;
        private protected ComPtr<ID3D11DeviceContext> d3d11DeviceContext;

        private protected ComPtr<IDXGIOutputDuplication> outputDuplication;
        /// <summary>
        /// Non-null while an acquired frame is held. DisposeOutputDuplication checks it to decide
        /// whether ReleaseFrame is needed.
        /// </summary>
        private protected ComPtr<IDXGIResource> desktopResource;
        private protected ComPtr<ID3D11Resource> stagingTexture;
        /// <summary>
        /// Starts as 0x0, so the first frame of any non-zero size counts as a size change and
        /// clears the staging texture before the first copy.
        /// </summary>
        private protected Size lastCapturedImageSize;

        private Rotation rotation;
        /// <summary>
        /// Non-null only while rotation is not Rotation.None; see UpdateRotation.
        /// </summary>
        private D3D11TextureRotator? rotator;

        /// <summary>
        /// The order of steps is required. The device is created on the adapter that
        /// CreateDxgiObjectsForMonitor found, and CreateStagingTexture needs that device.
        /// </summary>
        private protected virtual unsafe void CreateCaptureObjects()
        {
            CreateDxgiObjectsForMonitor();

            ID3D11Device* pD3d11Device;
            D3D_FEATURE_LEVEL featureLevel;
            ID3D11DeviceContext* pD3d11DeviceContext;
            D3D11_CREATE_DEVICE_FLAG creationFlags = 0;
            // When a specific adapter is passed, Direct3D 11 requires the UNKNOWN driver type. A
            // null feature-level list lets it choose from its default list, and the chosen level
            // is logged below.
            PInvoke.D3D11CreateDevice(
                pAdapter: dxgiAdapter, 
                DriverType: D3D_DRIVER_TYPE.D3D_DRIVER_TYPE_UNKNOWN, 
                Software: default, 
                Flags: creationFlags,
                pFeatureLevels: null,
                FeatureLevels: 0,
                SDKVersion: PInvoke.D3D11_SDK_VERSION, 
                ppDevice: &pD3d11Device, 
                pFeatureLevel: &featureLevel, 
                ppImmediateContext: &pD3d11DeviceContext)
                .ThrowOnFailure("D3D11CreateDevice()")
                ;
            // These fields take over the references that the call returned.
            d3d11Device = pD3d11Device;
            d3d11DeviceContext = pD3d11DeviceContext;
            // QueryInterface adds one more reference, which DisposeCaptureObjects releases
            // separately.
            d3d11Device.Ptr->QueryInterface(typeof(Windows.Win32.System.Com.IUnknown).GUID, out var d3d11DeviceAsUnknown)
                .ThrowOnFailure("ID3D11Device.QueryInterface(IUnknown)");
            this.d3d11DeviceAsUnknown = (Windows.Win32.System.Com.IUnknown*)d3d11DeviceAsUnknown;

            if (logger.IsEnabled(LogLevel.Debug))
                logger.LogDebug("Created Direct3D11 device: {featureLevel}", featureLevel);

            CreateStagingTexture();
        }

        /// <summary>
        /// Enumerates and logs every output of every adapter. The loop keeps going after a match,
        /// so the log lists all outputs. Only the adapter and output whose DeviceName equals
        /// monitorName are kept, each through a QueryInterface that adds its own reference.
        /// </summary>
        private protected unsafe void CreateDxgiObjectsForMonitor()
        {
            PInvoke.CreateDXGIFactory1(typeof(IDXGIFactory1).GUID, out var pFactory)
                .ThrowOnFailure("CreateDXGIFactory1()")
                ;
            dxgiFactory = (IDXGIFactory1*)pFactory;

            for (uint adapterIndex = 0; true; ++adapterIndex)
            {
                IDXGIAdapter1* pAdapter;
                // The index grows until DXGI_ERROR_NOT_FOUND ends the enumeration; any other
                // failure throws.
                var hr = dxgiFactory.Ptr->EnumAdapters1(adapterIndex, &pAdapter);
                if (hr == HRESULT.DXGI_ERROR_NOT_FOUND)
                    break;  // No more adapters enumerated.
                hr.ThrowOnFailure($"IDXGIFactory1.EnumAdapters1({adapterIndex})");
                // Releases the enumeration reference at the end of each pass. A kept adapter stays
                // alive through the reference that QueryInterface added.
                using var adapter = (ComPtr<IDXGIAdapter1>)pAdapter;
                ((IDXGIAdapter1*)adapter)->GetDesc1(out var adapterDesc).ThrowOnFailure("IDXGIAdapter1.GetDesc1()");
                logger.LogInformation("Video adapter {index}: {desc}", adapterIndex, adapterDesc.Description);

                for (uint outputIndex = 0; true; ++outputIndex)
                {
                    IDXGIOutput* pOutput;
                    hr = adapter.Ptr->EnumOutputs(outputIndex, &pOutput);
                    if (hr == HRESULT.DXGI_ERROR_NOT_FOUND)
                        break;  // No more outputs for this adapter.
                    hr.ThrowOnFailure($"IDXGIAdapter1.EnumOutputs({outputIndex})");
                    using var output = (ComPtr<IDXGIOutput>)pOutput;
                    output.Ptr->GetDesc(out var outputDesc).ThrowOnFailure("IDXGIOutput.GetDesc()");
                    logger.LogInformation(
                        "=====> Output {index}: {name}, DesktopCoordinates={x},{y},{width},{height}, AttachedToDesktop={attachedToDesktop}, Rotation={rotation}",
                        outputIndex,
                        outputDesc.DeviceName,
                        outputDesc.DesktopCoordinates.X,
                        outputDesc.DesktopCoordinates.Y,
                        outputDesc.DesktopCoordinates.Width,
                        outputDesc.DesktopCoordinates.Height,
                        (bool)outputDesc.AttachedToDesktop,
                        outputDesc.Rotation);
                    // An exact, case-sensitive string comparison.
                    if (outputDesc.DeviceName.ToString() == monitorName)
                    {
                        adapter.Ptr->QueryInterface(typeof(IDXGIAdapter).GUID, out var dxgiAdapter)
                            .ThrowOnFailure("IDXGIAdapter1.QueryInterface(IDXGIAdapter)");
                        this.dxgiAdapter = (IDXGIAdapter*)dxgiAdapter;
                        output.Ptr->QueryInterface(typeof(IDXGIOutput1).GUID, out var dxgiOutput)
                            .ThrowOnFailure("IDXGIOutput.QueryInterface(IDXGIOutput1)");
                        this.dxgiOutput = (IDXGIOutput1*)dxgiOutput;
                    }
                }
            }
            // Thrown when no adapter has an output with that device name.
            if (dxgiOutput.Ptr == null)
            {
                throw new InvalidOperationException("Monitor " + monitorName + " not found.");
            }
        }

        /// <summary>
        /// Staging usage with CPU read and write access lets the CPU map the texture: for writing
        /// in ClearStagingTexture, and for reading. BGRA 8-bit format means each pixel takes 4
        /// bytes.
        /// </summary>
        private protected unsafe void CreateStagingTexture()
        {
            D3D11_TEXTURE2D_DESC description = new()
            {
                Width = (uint)captureArea.Width,
                Height = (uint)captureArea.Height,
                MipLevels = 1,
                ArraySize = 1,
                Format = DXGI_FORMAT.DXGI_FORMAT_B8G8R8A8_UNORM,
                SampleDesc = new() { Count = 1, Quality = 0, },
                Usage = D3D11_USAGE.D3D11_USAGE_STAGING,
                BindFlags = 0,
                CPUAccessFlags = D3D11_CPU_ACCESS_FLAG.D3D11_CPU_ACCESS_WRITE | D3D11_CPU_ACCESS_FLAG.D3D11_CPU_ACCESS_READ,
                MiscFlags = 0,
            };
            ID3D11Texture2D* pStagingTexture;
            d3d11Device.Ptr->CreateTexture2D(in description, null, &pStagingTexture)
                .ThrowOnFailure("ID3D11Device.CreateTexture2D()")
                ;
            using ComPtr<ID3D11Texture2D> stagingTexture = pStagingTexture;
            // The temporary Texture2D reference is released on return. The ID3D11Resource
            // reference from this QueryInterface keeps the texture alive.
            stagingTexture.Ptr->QueryInterface(typeof(ID3D11Resource).GUID, out var pStagingResource)
                .ThrowOnFailure("ID3D11Texture2D.QueryInterface(ID3D11Resource)");
            this.stagingTexture = (ID3D11Resource*)pStagingResource;
        }

        /// <summary>
        /// Zeroes RowPitch * Height bytes rather than Width * 4 per row, because rows may be
        /// padded. For example, a 1000-pixel row holds 4000 bytes of pixels, but its RowPitch may
        /// be larger. All-zero BGRA is black with alpha 0.
        /// </summary>
        private protected unsafe void ClearStagingTexture()
        {
            D3D11_MAPPED_SUBRESOURCE mappedResource;
            d3d11DeviceContext.Ptr->Map(
                    pResource: stagingTexture,
                    Subresource: 0,
                    MapType: D3D11_MAP.D3D11_MAP_WRITE,
                    MapFlags: 0,
                    &mappedResource)
                .ThrowOnFailure("ID3D11DeviceContext.Map(stagingTexture, WRITE)");
            try
            {
                Span<byte> capturedTextureData = new(mappedResource.pData, (int)(mappedResource.RowPitch * captureArea.Height));
                capturedTextureData.Fill(0);
            }
            finally
            {
                // Unmap runs even if the fill throws, so the texture is never left mapped.
                d3d11DeviceContext.Ptr->Unmap(stagingTexture, 0);
            }
        }

        /// <summary>
        /// The argument is borrowed: no reference is added or released here. The frame is copied
        /// into the staging texture only where it overlaps captureArea.
        /// </summary>
        private protected unsafe void CopyCapturedImageToStagingTexture(ComPtr<ID3D11Texture2D> capturedImage)
        {
            capturedImage.Ptr->GetDesc(out var captureDesc);
            var capturedImageSize = new Size((int)captureDesc.Width, (int)captureDesc.Height);
            if (capturedImageSize != lastCapturedImageSize)
            {
                logger.LogInformation("Captured image size: Width={width}, Height={height}", capturedImageSize.Width, capturedImageSize.Height);
                // When the new frame is smaller, the parts of the staging texture it no longer
                // covers would otherwise keep pixels from the larger frame.
                ClearStagingTexture();
                lastCapturedImageSize = capturedImageSize;
            }

            // Example: a 1920x1080 image and a captureArea at (1800,1000) sized 400x200 give an
            // overlap of (1800,1000,120,80). That overlap is copied to (0,0) of the staging
            // texture, and the rest stays cleared.
            var overlapRegion = Rectangle.Intersect(new(Point.Empty, capturedImageSize), captureArea);
            // With no overlap nothing is copied, and the staging texture keeps its earlier
            // content.
            if (overlapRegion.IsEmpty)
                return;

            // The right and bottom edges are exclusive; front 0 and back 1 select the single slice
            // of a 2D texture.
            D3D11_BOX region = new()
                {
                    left = (uint)overlapRegion.Left,
                    top = (uint)overlapRegion.Top,
                    front = 0,
                    right = (uint)overlapRegion.Right,
                    bottom = (uint)overlapRegion.Bottom,
                    back = 1
                }
                ;
            // The overlap lands at its offset within the capture area, so a capture area that
            // starts left of or above the image keeps its cleared margin there.
            d3d11DeviceContext.Ptr->CopySubresourceRegion(
                pDstResource: stagingTexture,
                DstSubresource: 0,
                DstX: (uint)(overlapRegion.Left - captureArea.Left), DstY: (uint)(overlapRegion.Top - captureArea.Top), DstZ: 0,
                pSrcResource: (ID3D11Resource*)capturedImage.Ptr,
                SrcSubresource: 0,
                pSrcBox: &region);

        }
        
        /// <summary>
        /// Failure is returned, not thrown. On failure outputDuplication stays default and the
        /// rotation is left as it was; on success the caller owns the returned reference.
        /// </summary>
        private protected unsafe HRESULT TryCreateOutputDuplication(out ComPtr<IDXGIOutputDuplication> outputDuplication)
        {
            outputDuplication = default;
            IDXGIOutputDuplication* pOutputDuplication;
            var hr = dxgiOutput.Ptr->DuplicateOutput(d3d11DeviceAsUnknown, &pOutputDuplication);
            if (hr.Succeeded)
            {
                outputDuplication = pOutputDuplication;
                outputDuplication.Ptr->GetDesc(out var outputDuplicationDesc);
                logger.LogInformation("Desktop image description: Width={width}, Height={height}, RefreshRate={refreshRateN}/{refreshRateD}, Format={format}, ScanlineOrdering={scanlineOrdering}, Scaling={scaling}, Rotation={rotation}, DesktopImageInSystemMemory={desktopImageInSystemMemory}",
                  outputDuplicationDesc.ModeDesc.Width,
                  outputDuplicationDesc.ModeDesc.Height,
                  outputDuplicationDesc.ModeDesc.RefreshRate.Numerator,
                  outputDuplicationDesc.ModeDesc.RefreshRate.Denominator,
                  outputDuplicationDesc.ModeDesc.Format,
                  outputDuplicationDesc.ModeDesc.ScanlineOrdering,
                  outputDuplicationDesc.ModeDesc.Scaling,
                  outputDuplicationDesc.Rotation,
                  (bool)outputDuplicationDesc.DesktopImageInSystemMemory);
                // The rotation of the duplicated desktop decides whether frames need turning.
                UpdateRotation(outputDuplicationDesc.Rotation.ToRotation());
            }
            return hr;
        }

        /// <summary>
        /// Keeps one rotator across calls: it is created on first need and disposed when the output
        /// is no longer rotated. It needs d3d11Device and d3d11DeviceContext to exist already.
        /// </summary>
        private void UpdateRotation(Rotation rotation)
        {
            this.rotation = rotation;

            if (rotation == Rotation.None)
            {
                // No rotation required.
                rotator?.Dispose();
                rotator = null;
                return;
            }

            // Create rotation shader
            rotator ??= new D3D11TextureRotator(d3d11Device, d3d11DeviceContext);
        }

        /// <summary>
        /// Both branches return a reference that the caller must release. With a rotator, that
        /// reference is the rotator's shared output texture, which the next Rotate call overwrites.
        /// </summary>
        private protected unsafe ComPtr<ID3D11Texture2D> RotateIfNeeded(ComPtr<IDXGIResource> capturedImage)
        {
            capturedImage.Ptr->QueryInterface(typeof(ID3D11Texture2D).GUID, out var pCapturedTexture)
                .ThrowOnFailure("IDXGIResource.QueryInterface(ID3D11Texture2D)");
            using var capturedTexture = (ComPtr<ID3D11Texture2D>)(ID3D11Texture2D*)pCapturedTexture;

            if (rotator != null)
                return rotator.Rotate(capturedTexture, rotation);

            // Balances the release done by the using declaration, so the returned reference stays
            // valid.
            capturedTexture.Ptr->AddRef();
            return capturedTexture;
        }

        /// <summary>
        /// The duplication is released before the device it was made from, the rotator before the
        /// device and context it borrows, and the DXGI objects last.
        /// </summary>
        private protected void DisposeCaptureObjects()
        {
            DisposeOutputDuplication();
            rotator?.Dispose();
            rotator = null;
            stagingTexture.Dispose();
            d3d11DeviceContext.Dispose();
            d3d11Device.Dispose();
            d3d11DeviceAsUnknown.Dispose();
            dxgiOutput.Dispose();
            dxgiAdapter.Dispose();
            dxgiFactory.Dispose();
        }

        private protected unsafe void DisposeOutputDuplication()
        {
            // A held frame is released before the duplication that produced it.
            if (desktopResource.Ptr != null)
            {
                desktopResource.Dispose();
                outputDuplication.Ptr->ReleaseFrame();
            }
            outputDuplication.Dispose();
        }

        /// <summary>
        /// Native references are released only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeCaptureObjects();
                sleeper.Dispose();
            }
        }
    }
}
