/*
 * Lists the supported video quality levels with HD as the default. It gives each level a localized
 * display name from Resources and tells whether a level may be used under the current license.
 */
using Dalvator.Properties;

namespace Dalvator;

public class VideoQualityLevelsProvider(ILicenseStatusProvider licenseStatusProvider)
{
    public const VideoQualityLevel Default = VideoQualityLevel.HD;

    public static IReadOnlyList<VideoQualityLevel> SupportedLevels =>
    [
        VideoQualityLevel.SD,
        VideoQualityLevel.HD,
        VideoQualityLevel.FullHD,
        VideoQualityLevel.FullHD60fps,
        VideoQualityLevel.UHD4K,
    ];

    /// <summary>
    /// Levels outside the five listed throw InvalidOperationException, both here and in
    /// IsAccessible.
    /// </summary>
    public string GetDisplayName(VideoQualityLevel level) =>
        level switch
        {
            VideoQualityLevel.SD => Resources.VideoQuality_SD,
            VideoQualityLevel.HD => Resources.VideoQuality_HD,
            VideoQualityLevel.FullHD => Resources.VideoQuality_FullHD,
            VideoQualityLevel.FullHD60fps => Resources.VideoQuality_FullHD60fps,
            VideoQualityLevel.UHD4K => Resources.VideoQuality_UHD4K,
            _ => throw new InvalidOperationException($"Unknown video quality level: {level}."),
        };

    /// <summary>
    /// SD and HD are always available. FullHD, FullHD60fps and UHD4K follow
    /// licenseStatusProvider.IsPro, which is read on each call.
    /// </summary>
    public bool IsAccessible(VideoQualityLevel level) =>
        level switch
        {
            VideoQualityLevel.SD => true,
            VideoQualityLevel.HD => true,
            VideoQualityLevel.FullHD => licenseStatusProvider.IsPro,
            VideoQualityLevel.FullHD60fps => licenseStatusProvider.IsPro,
            VideoQualityLevel.UHD4K => licenseStatusProvider.IsPro,
            _ => throw new InvalidOperationException($"Unknown video quality level: {level}."),
        };
}
