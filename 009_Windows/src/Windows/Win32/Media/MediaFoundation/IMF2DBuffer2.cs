using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;

namespace Windows.Win32.Media.MediaFoundation;

/// <summary>
/// Represents a buffer that contains a two-dimensional surface, such as a video frame.
/// </summary>
[Guid("33ae5ea6-4316-436f-8ddd-d73d22f829ec")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct IMF2DBuffer2
{
    private void** lpVtbl;

    internal static readonly Guid IID_Guid = new Guid(0x33ae5ea6, 0x4316, 0x436f, 0x8d, 0xdd, 0xd7, 0x3d, 0x22, 0xf8, 0x29, 0xec);

    [ComImport]
    [Guid("33ae5ea6-4316-436f-8ddd-d73d22f829ec")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface : IMF2DBuffer.Interface
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT Lock2D(byte** ppbScanline0, int* plPitch);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT Unlock2D();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT GetScanline0AndPitch(byte** pbScanline0, int* plPitch);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT IsContiguousFormat(BOOL* pfIsContiguous);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT GetContiguousLength(uint* pcbLength);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT ContiguousCopyTo(byte* pbDestBuffer, uint cbDestBuffer);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT ContiguousCopyFrom(byte* pbSrcBuffer, uint cbSrcBuffer);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT Lock2DSize(MF2DBuffer_LockFlags lockFlags, byte** ppbScanline0, int* plPitch, byte** ppbBufferStart, uint* pcbBufferLength);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT Copy2DTo(IMF2DBuffer2* pDestBuffer);
    }

    /// <summary>Queries for a COM interface pointer by interface identifier.</summary>
    /// <param name="riid">The identifier of the requested interface.</param>
    /// <param name="ppvObject">Receives the interface pointer.</param>
    /// <returns>If this method succeeds, it returns <see cref="HRESULT.S_OK"/>. Otherwise, it returns an <c>HRESULT</c> error code.</returns>
    [OverloadResolutionPriority(1)]
    internal HRESULT QueryInterface(in Guid riid, out void* ppvObject)
    {
        fixed (void** _ppvObject = &ppvObject)
        fixed (Guid* _riid = &riid)
        {
            return QueryInterface(_riid, _ppvObject);
        }
    }

    /// <summary>Gives the caller access to the memory in the buffer.</summary>
    /// <param name="ppbScanline0">Receives a pointer to the start of the buffer. If the surface has a bottom-up orientation, this parameter receives a pointer to the last row of pixel data.</param>
    /// <param name="plPitch">Receives the stride, in bytes.</param>
    /// <returns>If the method succeeds, it returns <c>S_OK</c>. If it fails, it returns an <c>HRESULT</c> error code.</returns>
    [OverloadResolutionPriority(1)]
    internal HRESULT Lock2D(out byte* ppbScanline0, out int plPitch)
    {
        fixed (byte** _ppbScanline0 = &ppbScanline0)
        fixed (int* _plPitch = &plPitch)
        {
            return Lock2D(_ppbScanline0, _plPitch);
        }
    }

    /// <summary>Retrieves the scan line and stride values.</summary>
    /// <param name="pbScanline0">Receives a pointer to the start of the buffer. If the surface has a bottom-up orientation, this parameter receives a pointer to the last row of pixel data.</param>
    /// <param name="plPitch">Receives the stride, in bytes.</param>
    /// <returns>If the method succeeds, it returns <c>S_OK</c>. If it fails, it returns an <c>HRESULT</c> error code.</returns>
    [OverloadResolutionPriority(1)]
    internal HRESULT GetScanline0AndPitch(out byte* pbScanline0, out int plPitch)
    {
        fixed (byte** _pbScanline0 = &pbScanline0)
        fixed (int* _plPitch = &plPitch)
        {
            return GetScanline0AndPitch(_pbScanline0, _plPitch);
        }
    }

    /// <summary>Queries whether the buffer is contiguous in its native format.</summary>
    /// <param name="pfIsContiguous">Receives <c>TRUE</c> if the buffer is contiguous, otherwise <c>FALSE</c>.</param>
    /// <returns>If the method succeeds, it returns <c>S_OK</c>, otherwise it returns an error code.</returns>
    [OverloadResolutionPriority(1)]
    internal HRESULT IsContiguousFormat(out BOOL pfIsContiguous)
    {
        fixed (BOOL* _pfIsContiguous = &pfIsContiguous)
        {
            return IsContiguousFormat(_pfIsContiguous);
        }
    }

    /// <summary>Retrieves the number of bytes needed to store the contents of the buffer in contiguous format.</summary>
    /// <param name="pcbLength">Receives the length, in bytes.</param>
    /// <returns>If the method succeeds, it returns <c>S_OK</c>. If it fails, it returns an error code.</returns>
    [OverloadResolutionPriority(1)]
    internal HRESULT GetContiguousLength(out uint pcbLength)
    {
        fixed (uint* _pcbLength = &pcbLength)
        {
            return GetContiguousLength(_pcbLength);
        }
    }

    /// <summary>Copies the entire contents of the buffer to a contiguous buffer.</summary>
    /// <param name="pbDestBuffer">The destination buffer. Its length must be at least the contiguous length of the buffer.</param>
    /// <returns>If the method succeeds, it returns <c>S_OK</c>, otherwise it returns an error code.</returns>
    internal HRESULT ContiguousCopyTo(Span<byte> pbDestBuffer)
    {
        fixed (byte* _pbDestBuffer = &pbDestBuffer.GetPinnableReference())
        {
            return ContiguousCopyTo(_pbDestBuffer, (uint)pbDestBuffer.Length);
        }
    }

    /// <summary>Copies the contents of a contiguous buffer into this buffer.</summary>
    /// <param name="pbSrcBuffer">The source buffer.</param>
    /// <returns>If the method succeeds, it returns <c>S_OK</c>, otherwise it returns an error code.</returns>
    internal HRESULT ContiguousCopyFrom(ReadOnlySpan<byte> pbSrcBuffer)
    {
        fixed (byte* _pbSrcBuffer = &pbSrcBuffer.GetPinnableReference())
        {
            return ContiguousCopyFrom(_pbSrcBuffer, (uint)pbSrcBuffer.Length);
        }
    }

    /// <summary>Gives the caller access to the memory in the buffer.</summary>
    /// <param name="lockFlags">
    /// <para>Specifies whether to lock the buffer for reading, writing, or both.</para>
    /// </param>
    /// <param name="ppbScanline0">Receives a pointer to the start of the buffer. If the surface has a bottom-up orientation, this parameter receives a pointer to the last row of pixel data.</param>
    /// <param name="plPitch">
    /// <para>Receives the stride, in bytes. The stride can be negative, which indicates a bottom-up image. To find a pixel at position (x,y), use the following calculation:</para>
    /// <para>byte *p = pbScanline0 + (y * lStride) + x;</para>
    /// </param>
    /// <param name="ppbBufferStart">Receives a pointer to the start of the buffer.</param>
    /// <param name="pcbBufferLength">Receives the total length of the memory block, in bytes.</param>
    /// <returns>
    /// <para>If the method succeeds, it returns <c>S_OK</c>. If it fails, it returns an <c>HRESULT</c> error code.</para>
    /// </returns>
    /// <remarks>
    /// <para>If the <c>ppbBufferStart</c> address is less than <c>ppbScanline0</c>, the buffer uses a bottom-up orientation; otherwise, it uses a top-down orientation.</para>
    /// </remarks>
    [OverloadResolutionPriority(1)]
    internal HRESULT Lock2DSize(MF2DBuffer_LockFlags lockFlags, out byte* ppbScanline0, out int plPitch, out byte* ppbBufferStart, out uint pcbBufferLength)
    {
        fixed (byte** _ppbScanline0 = &ppbScanline0)
        fixed (int* _plPitch = &plPitch)
        fixed (byte** _ppbBufferStart = &ppbBufferStart)
        fixed (uint* _pcbBufferLength = &pcbBufferLength)
        {
            return Lock2DSize(lockFlags, _ppbScanline0, _plPitch, _ppbBufferStart, _pcbBufferLength);
        }
    }


    /// <summary>Queries for a COM interface pointer by interface type.</summary>
    /// <typeparam name="T">The interface type.</typeparam>
    /// <param name="ppv">A reference to the pointer that receives the interface instance. If the object does not support the interface, this reference is set to null.</param>
    /// <returns>If this method succeeds, it returns <see cref="HRESULT.S_OK"/>. Otherwise, it returns an <c>HRESULT</c> error code.</returns>
    internal HRESULT QueryInterface<T>(out T* ppv)
        where T : unmanaged
    {
        var riid = typeof(T).GUID;
        void* lppv;
        var result = QueryInterface(&riid, &lppv);
        if (result.Succeeded)
        {
            ppv = (T*)lppv;
        }
        else
        {
            ppv = null;
        }

        return result;
    }

    internal struct Vtbl
    {
        internal delegate* unmanaged[Stdcall]<IMF2DBuffer2*, Guid*, void**, HRESULT> QueryInterface_1;

        internal delegate* unmanaged[Stdcall]<IMF2DBuffer2*, uint> AddRef_2;

        internal delegate* unmanaged[Stdcall]<IMF2DBuffer2*, uint> Release_3;

        internal delegate* unmanaged[Stdcall]<IMF2DBuffer2*, byte**, int*, HRESULT> Lock2D_4;

        internal delegate* unmanaged[Stdcall]<IMF2DBuffer2*, HRESULT> Unlock2D_5;

        internal delegate* unmanaged[Stdcall]<IMF2DBuffer2*, byte**, int*, HRESULT> GetScanline0AndPitch_6;

        internal delegate* unmanaged[Stdcall]<IMF2DBuffer2*, BOOL*, HRESULT> IsContiguousFormat_7;

        internal delegate* unmanaged[Stdcall]<IMF2DBuffer2*, uint*, HRESULT> GetContiguousLength_8;

        internal delegate* unmanaged[Stdcall]<IMF2DBuffer2*, byte*, uint, HRESULT> ContiguousCopyTo_9;

        internal delegate* unmanaged[Stdcall]<IMF2DBuffer2*, byte*, uint, HRESULT> ContiguousCopyFrom_10;

        internal delegate* unmanaged[Stdcall]<IMF2DBuffer2*, MF2DBuffer_LockFlags, byte**, int*, byte**, uint*, HRESULT> Lock2DSize_11;

        internal delegate* unmanaged[Stdcall]<IMF2DBuffer2*, IMF2DBuffer2*, HRESULT> Copy2DTo_12;
    }
}
