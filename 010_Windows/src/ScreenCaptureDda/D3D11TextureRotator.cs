/*
 * Turns a texture by quarter turns on the GPU by drawing it into a render-target texture with a
 * prebuilt vertex shader, a prebuilt pixel shader and a small constant buffer. The constructor
 * creates the shaders and the buffer once. Rotate creates the output texture and its view on first
 * use, and again only when the output size changes; it then binds the pipeline, draws, unbinds and
 * returns an added reference. The device and context are borrowed and never released here, so they
 * must outlive this object. The output texture is reused, so each result is overwritten by the
 * next Rotate call.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using Common;
using Windows.Win32.Graphics.Direct3D;
using Windows.Win32.Graphics.Direct3D11;
using Windows.Win32.Graphics.Dxgi.Common;

namespace ScreenCaptureDda
{
    /// <summary>
    /// A helper class for rotating a texture.
    /// </summary>
    internal class D3D11TextureRotator : SafeDisposable
    {
        /// <summary>
        /// A constant buffer's byte size must be a multiple of 16, so the five 4-byte fields (20
        /// bytes) are padded to 32. SrcX and SrcY are never set in Rotate and stay 0.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4, Size = 32)]
        private unsafe struct Params
        {
            public uint SrcX;
            public uint SrcY;
            public uint SrcWidth;
            public uint SrcHeight;
            /// <summary>
            /// Holds the numeric value of the Rotation enum, cast in Rotate.
            /// </summary>
            public uint Rotation;
        }

        private readonly ComPtr<ID3D11Device> d3d11Device;
        private readonly ComPtr<ID3D11DeviceContext> d3d11DeviceContext;
        private readonly ComPtr<ID3D11VertexShader> vertexShader;
        private readonly ComPtr<ID3D11PixelShader> pixelShader;
        private readonly ComPtr<ID3D11Buffer> paramsBuffer;
        /// <summary>
        /// The output texture, its size and its render target view are recreated together whenever
        /// the needed output size changes.
        /// </summary>
        private ComPtr<ID3D11Texture2D> outputTexture;
        private Size outputTextureSize;
        private ComPtr<ID3D11RenderTargetView> renderTargetView;

        /// <summary>
        /// If any creation step throws, Dispose releases whatever was already made, and then the
        /// exception is rethrown.
        /// </summary>
        public unsafe D3D11TextureRotator(ComPtr<ID3D11Device> d3d11Device, ComPtr<ID3D11DeviceContext> d3d11DeviceContext)
        {
            this.d3d11Device = d3d11Device;
            this.d3d11DeviceContext = d3d11DeviceContext;

            try
            {
                // Create shaders
                fixed (byte* pVertexShaderBytecode = Resources.rotate_vs_4_0)
                {
                    ID3D11VertexShader* pVertexShader;
                    d3d11Device.Ptr->CreateVertexShader(
                            pShaderBytecode: pVertexShaderBytecode,
                            BytecodeLength: (nuint)Resources.rotate_vs_4_0.Length,
                            pClassLinkage: null,
                            &pVertexShader)
                        .ThrowOnFailure("ID3D11Device.CreateVertexShader()");
                    vertexShader = pVertexShader;
                }

                fixed (byte* pPixelShaderBytecode = Resources.rotate_ps_4_0)
                {
                    ID3D11PixelShader* pPixelShader;
                    d3d11Device.Ptr->CreatePixelShader(
                            pPixelShaderBytecode,
                            (nuint)Resources.rotate_ps_4_0.Length,
                            null,
                            &pPixelShader)
                        .ThrowOnFailure("ID3D11Device.CreatePixelShader()");
                    pixelShader = pPixelShader;
                }

                // Dynamic usage with CPU write access lets Rotate refill the buffer on each call
                // with WRITE_DISCARD.
                D3D11_BUFFER_DESC bufferDesc = new()
                {
                    ByteWidth = (uint)sizeof(Params),
                    Usage = D3D11_USAGE.D3D11_USAGE_DYNAMIC,
                    BindFlags = D3D11_BIND_FLAG.D3D11_BIND_CONSTANT_BUFFER,
                    CPUAccessFlags = D3D11_CPU_ACCESS_FLAG.D3D11_CPU_ACCESS_WRITE,
                };

                ID3D11Buffer* pParamsBuffer;
                d3d11Device.Ptr->CreateBuffer(&bufferDesc, pInitialData: null, &pParamsBuffer)
                    .ThrowOnFailure("ID3D11Device.CreateBuffer(paramsBuffer)");
                paramsBuffer = pParamsBuffer;
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Draws the texture turned by the given clockwise quarter turns into the output texture
        /// and returns a reference to it that the caller owns.
        /// </summary>
        public unsafe ComPtr<ID3D11Texture2D> Rotate(ComPtr<ID3D11Texture2D> texture, Rotation rotation)
        {
            // Example: a 1920x1080 input turned CW90 or CW270 needs a 1080x1920 output; any other
            // rotation keeps 1920x1080.
            texture.Ptr->GetDesc(out var inputDesc);
            // A quarter turn swaps width and height.
            var outputSize = rotation is Rotation.CW90 or Rotation.CW270
                ? new Size((int)inputDesc.Height, (int)inputDesc.Width)
                : new Size((int)inputDesc.Width, (int)inputDesc.Height);

            // The view is released before its texture. The new texture takes the input's format,
            // so the draw writes the same pixel layout.
            if (outputTexture.Ptr == null || outputTextureSize != outputSize)
            {
                renderTargetView.Dispose();
                outputTexture.Dispose();

                D3D11_TEXTURE2D_DESC outputDesc = new()
                {
                    Width = (uint)outputSize.Width,
                    Height = (uint)outputSize.Height,
                    MipLevels = 1,
                    ArraySize = 1,
                    Format = inputDesc.Format,
                    SampleDesc = new() { Count = 1 },
                    Usage = D3D11_USAGE.D3D11_USAGE_DEFAULT,
                    BindFlags = D3D11_BIND_FLAG.D3D11_BIND_RENDER_TARGET,
                };
                ID3D11Texture2D* pOutputTexture;
                d3d11Device.Ptr->CreateTexture2D(in outputDesc, null, &pOutputTexture)
                    .ThrowOnFailure("ID3D11Device.CreateTexture2D(outputTexture)");
                outputTexture = pOutputTexture;

                ID3D11RenderTargetView* pRenderTargetView;
                // A null view description makes the view cover the whole texture in its own
                // format.
                d3d11Device.Ptr->CreateRenderTargetView((ID3D11Resource*)pOutputTexture, null, &pRenderTargetView)
                    .ThrowOnFailure("ID3D11Device.CreateRenderTargetView()");
                renderTargetView = pRenderTargetView;
                outputTextureSize = outputSize;
            }

            // Created on each call for the given texture, and released by the using declaration on
            // return.
            ID3D11ShaderResourceView* pShaderResourceView;
            d3d11Device.Ptr->CreateShaderResourceView((ID3D11Resource*)texture.Ptr, null, &pShaderResourceView)
                .ThrowOnFailure("ID3D11Device.CreateShaderResourceView()");
            using ComPtr<ID3D11ShaderResourceView> shaderResourceView = pShaderResourceView;

            var context = d3d11DeviceContext.Ptr;
            D3D11_MAPPED_SUBRESOURCE mappedParams;
            // WRITE_DISCARD hands out fresh memory, so the whole struct is written every time.
            context->Map((ID3D11Resource*)paramsBuffer.Ptr, 0, D3D11_MAP.D3D11_MAP_WRITE_DISCARD, 0, &mappedParams)
                .ThrowOnFailure("ID3D11DeviceContext.Map(paramsBuffer)");
            *(Params*)mappedParams.pData = new Params
            {
                SrcWidth = inputDesc.Width,
                SrcHeight = inputDesc.Height,
                Rotation = (uint)rotation,
            };
            context->Unmap((ID3D11Resource*)paramsBuffer.Ptr, 0);

            // One triangle covering the viewport; the vertex shader makes it from the vertex ids.
            var pRenderTarget = renderTargetView.Ptr;
            var pParams = paramsBuffer.Ptr;
            // The viewport matches the output size; MaxDepth 1 gives a depth range of 0 to 1.
            D3D11_VIEWPORT viewport = new() { Width = outputSize.Width, Height = outputSize.Height, MaxDepth = 1 };
            context->OMSetRenderTargets(1, &pRenderTarget, null);
            context->RSSetViewports(1, &viewport);
            // No input layout or vertex buffer is bound; Draw(3, 0) runs the vertex shader three
            // times.
            context->IASetPrimitiveTopology(D3D_PRIMITIVE_TOPOLOGY.D3D_PRIMITIVE_TOPOLOGY_TRIANGLELIST);
            context->VSSetShader(vertexShader, null, 0);
            context->PSSetShader(pixelShader, null, 0);
            // The pixel stage gets Params in constant-buffer slot 0 and the input view in resource
            // slot 0.
            context->PSSetConstantBuffers(0, 1, &pParams);
            context->PSSetShaderResources(0, 1, &pShaderResourceView);
            context->Draw(3, 0);

            // Unbinds the captured texture and the output so both can be released or copied.
            pShaderResourceView = null;
            context->PSSetShaderResources(0, 1, &pShaderResourceView);
            context->OMSetRenderTargets(0, null, null);

            // The caller gets its own reference and the rotator keeps its own, so the texture
            // lives until both are released.
            outputTexture.Ptr->AddRef();
            return outputTexture;
        }

        /// <summary>
        /// Releases only the objects created here; the device and context stay with their owner.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                renderTargetView.Dispose();
                outputTexture.Dispose();

                paramsBuffer.Dispose();
                pixelShader.Dispose();
                vertexShader.Dispose();
            }
        }
    }
}
