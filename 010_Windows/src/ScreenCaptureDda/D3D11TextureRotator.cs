using System.Drawing;
using System.Runtime.InteropServices;
using Common;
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
        /// The size is padded to 32 bytes because constant buffer sizes must be multiples of 16.
        /// The five uints fill only 20 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4, Size = 32)]
        private unsafe struct Params
        {
            public uint SrcX;
            public uint SrcY;
            public uint SrcWidth;
            public uint SrcHeight;
            /// <summary>
            /// Passed straight to the shader as the rotation selector.
            /// </summary>
            public uint Rotation;
        }

        private readonly ComPtr<ID3D11Device> d3d11Device;
        private readonly ComPtr<ID3D11DeviceContext> d3d11DeviceContext;
        private readonly ComPtr<ID3D11VertexShader> vertexShader;
        private readonly ComPtr<ID3D11PixelShader> pixelShader;
        private readonly ComPtr<ID3D11Buffer> paramsBuffer;
        private ComPtr<ID3D11Texture2D> outputTexture;
        private Size outputTextureSize;
        private ComPtr<ID3D11RenderTargetView> renderTargetView;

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
                    vertexShader = (ID3D11VertexShader*)pVertexShader;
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
                    pixelShader = (ID3D11PixelShader*)pPixelShader;
                }

                // Dynamic with CPU write access, so the parameters can be updated every frame
                // through Map with discard.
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
                paramsBuffer = (ID3D11Buffer*)pParamsBuffer;
            }
            catch
            {
                // Releases whatever was created before the failure. Dispose tolerates members
                // still holding null pointers.
                Dispose();
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The device and context are borrowed from the caller and are not released here.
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
