#nullable enable

using Newtonsoft.Json;

namespace Dalvator;

/// <summary>
/// Serializable trial progress value.
/// </summary>
[UIThread]
public sealed class TrialState
{
  /// <summary>
  /// Gets or sets the monotonic write revision used to select between round-trip storage copies.
  /// Negative values are ignored by the reader.
  /// </summary>
  [JsonProperty("revision")]
  internal long Revision { get; set; } = 0;

  /// <summary>
  /// Gets or sets the application identifier associated with this state.
  /// </summary>
  [JsonProperty("app_id")]
  public string? AppId { get; set; }

  /// <summary>
  /// Gets or sets the number of successful scrolling captures.
  /// </summary>
  [JsonProperty("scrolling_capture_success_count")]
  public int ScrollingCaptureSuccessCount { get; set; } = 0;
}
