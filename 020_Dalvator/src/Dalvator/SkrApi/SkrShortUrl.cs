using Dalvator.Properties;

namespace Dalvator.SkrApi
{
    /// <summary>
    /// The short link of an uploaded file: the short-link base followed by the file's id. It is
    /// the same for every file type and setting.
    /// </summary>
    public sealed class SkrShortUrl
    {
        private readonly string uid;

        public SkrShortUrl(string uid, CloudFileUploadType fileType, Settings settings) => this.uid = uid;

        public string Generate() => ProductUrl.Resolve(ProductResources.BaseUrl_ShortLink) + uid;
    }
}
