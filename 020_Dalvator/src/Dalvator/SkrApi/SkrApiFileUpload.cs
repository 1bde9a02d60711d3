/*
 * Sends one local file to the cloud by handing its path, the form field name and a set of metadata
 * fields to PostFileAsync on the shared client. Each progress value reported during the post is
 * forwarded through OnProgress. After the post returns, the answer is checked in order: HTTP 507
 * becomes CloudStorageQuotaExceededException, any other non-success status throws from
 * EnsureSuccessStatusCode, and a JSON body whose status is not 0 throws a plain Exception. The
 * response is disposed whatever the outcome.
 */
using Dalvator.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Dalvator.SkrApi
{
    internal class SkrApiFileUpload
    {
        public event EventHandler<int> OnProgress;

        public string FileSourcePath
        {
            get { return path; }
        }

        public string FileName
        {
            // Joins the stored name and extension exactly as given, so "shot" and ".png" give
            // "shot.png"; a dot appears only if ext carries it.
            get { return name + ext; }
        }

        private string name;
        private string path;
        private string uID;
        private int type;
        private string ext;

        private string windowTitle;
        private bool isScrollingCapture;
            
        string appId;

        public SkrApiFileUpload(string appId, string name, string path, string uID, int type, string url, string ext, string windowTitle, bool isScrollingCapture)
        {
            this.appId = appId;
            this.name = name;
            this.path = path;
            this.uID = uID;
            this.type = type;
            this.ext = ext;
            this.windowTitle = windowTitle;
            this.isScrollingCapture = isScrollingCapture;
        }

        private struct ResponseBody
        {
            [JsonProperty("status")]
            public int Status { get; set; }
        }

        /// <param name="cancellationToken">On cancel, throws <see cref="OperationCanceledException"/></param>
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            var nameToSend = name;
            // Tries to fix issue when the server outputs <?< instead of file's name that has non-ANSI symbols, for example 🍎
            if (AppInfoProvider.IsDalvator)
            {
                // The name travels as Base64 of its UTF-8 bytes, so "a" is sent as "YQ=="; when
                // IsDalvator is false, the raw name is sent instead.
                nameToSend = Convert.ToBase64String(Encoding.UTF8.GetBytes(nameToSend));
            }

            var data = new Dictionary<string, string>() {
                {"appId", appId },
                {"fileName", nameToSend},
                {"screenshotId", uID},
                {"uploadType", type.ToString() },
                {"fileExt", ext},
                {"windowTitle", windowTitle },
                {"scrollingCapture", isScrollingCapture ? "1" : "0"},
            };

            var response = await SkrApiHttpClient.HttpClient
                .PostFileAsync("/post_file2", "userfile", path, data,
                new SynchronousProgress<int>((progress) =>
                {
                    OnProgress?.Invoke(this, progress);
                }), cancellationToken);
            // Cancellation or a failed post throws before this point, so only a response that was
            // actually received reaches the disposing finally.
            try
            {
                // 507 Insufficient Storage
                if (response.StatusCode == (HttpStatusCode)507)
                {
                    throw new CloudStorageQuotaExceededException(null);
                }

                response.EnsureSuccessStatusCode();
                var responseString = await response.Content.ReadAsStringAsync();
                var responseBody = JsonConvert.DeserializeObject<ResponseBody>(responseString);
                // A body without a "status" field deserializes to the struct default of 0, and so
                // it counts as success.
                if (responseBody.Status != 0)
                {
                    throw new Exception($"Response status is not 0. {responseBody.Status}");
                }
            }
            finally
            {
                response?.Dispose();
            }
        }
    }
}
