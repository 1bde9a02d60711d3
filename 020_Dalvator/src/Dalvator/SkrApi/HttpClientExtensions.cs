/*
 * Uploads a local file as a multipart/form-data POST, with optional extra text fields and
 * percentage progress reporting. The file is streamed from disk through ProgressableStreamContent,
 * whose byte counts are turned into percentages. The content and the file stream are disposed only
 * after the awaited request completes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Dalvator.Common;

namespace Dalvator.SkrApi;

public static class HttpClientExtensions
{
    public static async Task<HttpResponseMessage> PostFileAsync(this HttpClient httpClient,
                                                                string requestUri,
                                                                string fileFieldName,
                                                                string filePath,
                                                                IReadOnlyDictionary<string, string> fields = null,
                                                                IProgress<int> progress = null,
                                                                CancellationToken cancellationToken = default)
    {
        using var content = new MultipartFormDataContent();
        if (fields != null)
        {
            foreach (var field in fields)
            {
                // Each dictionary entry becomes its own text part, named by its key.
                content.Add(new StringContent(field.Value), field.Key);
            }
        }

        // FileShare.Read lets other processes read the file during the upload but not write to it.
        using var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);

        var fileLength = fileStream.Length;
        var fileStreamContent = new ProgressableStreamContent(fileStream, new SynchronousProgress<long>(bytes =>
        {
            // Bytes sent become a whole percentage. For example, 512 of 2048 bytes gives 51200 /
            // 2048 = 25. No report is made when progress is null.
            progress?.Report((int)(bytes * 100 / fileLength));
        }));
        fileStreamContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        // The file part takes its name from the last segment of the path, so "C:\data\a.bin" is
        // sent as "a.bin".
        content.Add(fileStreamContent, fileFieldName, Path.GetFileName(filePath));

        // This must be awaited here, because returning the bare task would dispose the content and
        // the stream before sending.
        return await httpClient.PostAsync(requestUri, content, cancellationToken);
    }
}
