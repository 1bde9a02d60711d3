using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using Common;
using MoreLinq.Extensions;
using Newtonsoft.Json;

namespace VelreTix
{
    /// <summary>
    ///  Класс, объект которого соответствует состоянию проверки на пробный период 
    /// </summary>
    [UIThread]
    public sealed class TrialState
    {
        /// <summary>
        /// Версия состояния проверки на пробный период
        /// </summary>
        [JsonProperty("revision")]
        internal long Revision { get; set; } = 0;


        /// <summary>
        /// Кол-во успешных сохранений длинного скриншота
        /// </summary>
        [JsonProperty("scrolling_capture_success_count")]
        public int ScrollingCaptureSuccessCount { get; set; } = 0;
    }
}
