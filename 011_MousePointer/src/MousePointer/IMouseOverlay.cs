using AudioVideoCore;
using System;
using System.Drawing;


namespace MousePointer;

public interface IMouseOverlay : IDisposable
{
	void Draw(RawImage image, Point imagePosition, MousePointerInfo mousePointerInfo);
}
