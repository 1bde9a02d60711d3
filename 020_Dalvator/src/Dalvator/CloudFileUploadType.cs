/*
 * Enumerates the kinds of cloud upload: screenshot, file and video.
 */
namespace Dalvator;

public enum CloudFileUploadType
{
    Screenshot,
    File,
    Video
}
