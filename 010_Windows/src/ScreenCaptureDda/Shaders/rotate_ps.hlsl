// Pixel shader of D3D11TextureRotator (compiled with fxc /T ps_4_0 /E main).
// Each output pixel reads the source pixel that the rotation brings there.
cbuffer Params : register(b0)
{
    uint SrcX;
    uint SrcY;
    uint SrcWidth;
    uint SrcHeight;
    uint Rotation; // clockwise quarter turns, as ScreenCaptureDda.Rotation
};

Texture2D<float4> Source : register(t0);

float4 main(float4 position : SV_Position) : SV_Target
{
    uint2 d = uint2(position.xy);
    uint2 s = d;
    if (Rotation == 1)
        s = uint2(d.y, SrcHeight - 1 - d.x);
    else if (Rotation == 2)
        s = uint2(SrcWidth - 1 - d.x, SrcHeight - 1 - d.y);
    else if (Rotation == 3)
        s = uint2(SrcWidth - 1 - d.y, d.x);
    return Source.Load(int3(SrcX + s.x, SrcY + s.y, 0));
}
