/*
 * Pairs a display name with a VideoQuality value in one immutable object.
 */
namespace VelreTix.Forms;

public class VideoQualityItem
{
    public string Name { get; }
    public VideoQuality Value { get; }

    public VideoQualityItem(string name, VideoQuality value)
    {
        Name = name;
        Value = value;
    }
}
