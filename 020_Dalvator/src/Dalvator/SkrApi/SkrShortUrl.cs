using Dalvator.Properties;

namespace Dalvator.SkrApi
{
    /// <summary>
    /// The short link of an uploaded file: the short-link base followed by the file's id. With
    /// UseDirectLinkForScreenshot on, a screenshot's link ends in its file extension, the direct
    /// link, as a video's ends in ".mp4" with UseDirectLinkForVideo.
    /// </summary>
    public sealed class SkrShortUrl
    {
        private readonly string uid;
        private readonly CloudFileUploadType fileType;
        private readonly Settings settings;

        public SkrShortUrl(string uid, CloudFileUploadType fileType, Settings settings)
        {
            this.uid = uid;
            this.fileType = fileType;
            this.settings = settings;
        }

        public string Generate()
        {
            var url = ProductUrl.Resolve(ProductResources.BaseUrl_ShortLink) + uid;
            if (fileType == CloudFileUploadType.Screenshot && settings.UseDirectLinkForScreenshot)
                url += new ScreenshotFileFormatsProvider().GetFileExtension(settings.ScreenshotFileFormat);
            return url;
        }
    }
}
