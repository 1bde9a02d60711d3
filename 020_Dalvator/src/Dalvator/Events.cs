/*
 * Event-argument types that each parse a list of protocol string values through
 * VideoModuleProtocolReader. Fields are read in a fixed order that must match the sender's value
 * order. The reader checks how many values it received against the expected count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AudioDevices;

using VideoModuleContract;

namespace Dalvator;

public sealed class AudioDeviceFailedEventArgs : System.EventArgs
{
  private const int FixedValueCount = 3;

  public AudioDataFlow DataFlow { get; }
  public string DeviceId { get; }
  public ErrorCode ErrorCode { get; }

  internal AudioDeviceFailedEventArgs(IReadOnlyList<string> values)
  {
    // Only the first three values are passed on, so extra trailing values are dropped before the
    // count check. For example, four values become three.
    var reader = new VideoModuleProtocolReader(values.Take(FixedValueCount).ToArray(), expectedCount: FixedValueCount);
    DataFlow = reader.ReadEnum(AudioDataFlow.Capture, AudioDataFlow.Render);
    DeviceId = reader.ReadNonEmptyString("device id");
    ErrorCode = reader.ReadEnum<ErrorCode>();
  }
}

public sealed class AudioLevelEventArgs : System.EventArgs
{
  public AudioDataFlow DataFlow { get; }
  public float Level { get; }

  internal AudioLevelEventArgs(IReadOnlyList<string> values)
  {
    // The whole list is passed, so any list that does not hold exactly the expected two values
    // reaches the reader's count check.
    var reader = new VideoModuleProtocolReader(values, expectedCount: 2);
    DataFlow = reader.ReadEnum(AudioDataFlow.Capture, AudioDataFlow.Render);
    // The level must lie between 0 and 1 inclusive.
    Level = reader.ReadSingle("audio level", minInclusive: 0f, maxInclusive: 1f);
  }
}

public sealed class RecordingProgressEventArgs : System.EventArgs
{
  public TimeSpan Duration { get; }
  public TimeSpan MaxDuration { get; }

  internal RecordingProgressEventArgs(IReadOnlyList<string> values)
  {
    var reader = new VideoModuleProtocolReader(values, expectedCount: 2);
    // The order is positional: the first value is the duration and the second is the maximum
    // duration.
    Duration = reader.ReadTimeSpan("duration");
    MaxDuration = reader.ReadTimeSpan("max duration");
  }
}

public sealed class SpeechActivityEventArgs : System.EventArgs
{
  public AudioDataFlow DataFlow { get; }
  public bool IsActive { get; }

  internal SpeechActivityEventArgs(IReadOnlyList<string> values)
  {
    var reader = new VideoModuleProtocolReader(values, expectedCount: 2);
    DataFlow = reader.ReadEnum(AudioDataFlow.Capture, AudioDataFlow.Render);
    IsActive = reader.ReadFlag("speech activity");
  }
}
