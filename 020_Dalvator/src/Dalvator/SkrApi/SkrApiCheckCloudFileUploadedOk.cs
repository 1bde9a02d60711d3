/*
 * Asks the server whether the file with the given id has finished uploading, and reports true only
 * for an HTTP 200 answer.
 */
using System.Net;
using System.Threading.Tasks;

namespace Dalvator.SkrApi
{
    internal class SkrApiCheckCloudFileUploadedOk
    {
        private string uID;

        public SkrApiCheckCloudFileUploadedOk(string uID)
        {
            this.uID = uID;
        }

        /// <returns>HTTP 200, otherwise returns false</returns>
        internal async Task<bool> StartAsync()
        {
            var url = "/api/app/v1/check-file-uploaded-ok?fileId=" + uID;
            var response = await SkrApiHttpClient.HttpClient.GetAsync(url);
            // Any other status, even another 2xx code, gives false; transport errors surface as
            // exceptions instead.
            return response.StatusCode == HttpStatusCode.OK;
        }
    }
}
