// Vertex shader of D3D11TextureRotator (compiled with fxc /T vs_4_0 /E main).
// Draw(3, 0) with no vertex buffer: the vertex ids make one triangle that covers the viewport.
float4 main(uint id : SV_VertexID) : SV_Position
{
    float2 uv = float2((id << 1) & 2, id & 2);
    return float4(uv * float2(2, -2) + float2(-1, 1), 0, 1);
}
