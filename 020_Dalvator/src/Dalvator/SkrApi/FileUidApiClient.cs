using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Dalvator.SkrApi;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System.Net.Http;

namespace Dalvator.SkrApi;

/// <summary>
/// Высокоуровневая обертка для работы с файлами на сервере
/// </summary>
public class FileUidApiClient
{
    /// <summary>
    /// Шаблонный класс для десериализации ответа сервера со списком UID файлов
    /// </summary>
    private class FileUidsResponseDto
    {
        /// <summary>
        /// Required.Always makes deserialization throw when "uids" is absent, so Uids is never null
        /// after success.
        /// </summary>
        [JsonProperty("uids", Required = Required.Always)]
        public List<string> Uids { get; set; } = null!;
    }

    private readonly IHttpClientFactory httpClientFactory;

    /// <summary>
    /// Инициализирует экземпляр высокоуровневой обертки для работы с файлами
    /// </summary>
    /// <param name="httpClientFactory">HTTP клиент для дальнейшей работы</param>
    public FileUidApiClient(IHttpClientFactory httpClientFactory)
    {
        this.httpClientFactory = httpClientFactory;
    }

    /// <summary>
    /// Выполняет запрос к серверу для получения UID файлов
    /// </summary>
    /// <param name="cancellationToken">Позволяет отменить асинхронный процесс</param>
    public async Task<List<string>> GetFileUids(CancellationToken cancellationToken)
    {
        // The named client "MainWithRetry" supplies the base address for the relative path below.
        using var httpClient = httpClientFactory.CreateClient("MainWithRetry");
        using var response = await httpClient.GetAsync("api/app/v1/uids.php", cancellationToken);
        // Throws on any non-success status before the body is read.
        response.EnsureSuccessStatusCode();

        // A literal "null" body yields a null DTO, which would throw here on the Uids access.
        return JsonConvert
          .DeserializeObject<FileUidsResponseDto>(await response.Content.ReadAsStringAsync())
         !.Uids;
    }
}
