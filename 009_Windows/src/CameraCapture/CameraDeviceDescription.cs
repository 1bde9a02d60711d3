/*
 * Immutable pair of a camera's identifier and display name, both set once in the constructor.
 */
using Common;
using Windows.Win32;
using Windows.Win32.Media.MediaFoundation;

namespace CameraCapture
{
	public class CameraDeviceDescription
	{
		public string Id { get; }

		public string Name { get; }

		public CameraDeviceDescription(string id, string name)
		{
			this.Id = id;
			this.Name = name;
		}
	}
}
