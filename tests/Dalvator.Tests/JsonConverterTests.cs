using System;
using Newtonsoft.Json;
using Xunit;

namespace Dalvator.Tests;

public class JsonConverterTests
{
    private sealed class Shape
    {
        // As Settings declares camera_window_shape.
        [JsonConverter(typeof(SafeStringEnumConverter), VideoRecordingCameraWindowShape.Circle)]
        public VideoRecordingCameraWindowShape Value { get; set; }
    }

    [Fact]
    public void DateIsStoredAsDayOnly()
    {
        var converter = new DateJsonConverter();

        var json = JsonConvert.SerializeObject(new DateTime(2024, 3, 5, 23, 59, 58), converter);

        Assert.Equal("\"2024-03-05\"", json);
        Assert.Equal(new DateTime(2024, 3, 5), JsonConvert.DeserializeObject<DateTime>(json, converter));
    }

    [Fact]
    public void SafeStringEnumMatchesNamesAnyCaseAndFallsBackToItsDefault()
    {
        Assert.Equal(VideoRecordingCameraWindowShape.Tv, JsonConvert.DeserializeObject<Shape>("{\"Value\":\"tV\"}")!.Value);
        Assert.Equal(VideoRecordingCameraWindowShape.Tv, JsonConvert.DeserializeObject<Shape>("{\"Value\":0}")!.Value);
        Assert.Equal(VideoRecordingCameraWindowShape.Circle, JsonConvert.DeserializeObject<Shape>("{\"Value\":\"Hexagon\"}")!.Value);
        Assert.Equal(VideoRecordingCameraWindowShape.Circle, JsonConvert.DeserializeObject<Shape>("{\"Value\":7}")!.Value);
    }

    [Fact]
    public void ZeroOneBooleanReadsOnlyZeroOrOne()
    {
        var converter = new ZeroOneBooleanConverter();

        Assert.True(JsonConvert.DeserializeObject<bool>("\"1\"", converter));
        Assert.False(JsonConvert.DeserializeObject<bool>("\"0\"", converter));
        Assert.Equal("\"1\"", JsonConvert.SerializeObject(true, converter));
        Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<bool>("\"2\"", converter));
        Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<bool>("true", converter));
    }

    [Fact]
    public void LicenseKeyIsStoredEncryptedAndReadBack()
    {
        var converter = new LicenseKeyJsonConverter();
        var key = new LicenseKey("SECRETKEY42", DateTimeOffset.FromUnixTimeSeconds(1_900_000_000),
            DateTimeOffset.FromUnixTimeSeconds(1_700_000_000), true, "pro-yearly");

        var json = JsonConvert.SerializeObject(key, converter);
        var read = JsonConvert.DeserializeObject<LicenseKey>(json, converter)!;

        Assert.DoesNotContain("SECRETKEY42", json);
        Assert.Equal(key.Key, read.Key);
        Assert.Equal(key.ExpiresAt, read.ExpiresAt);
        Assert.Equal(key.LastSuccessfulCheckAt, read.LastSuccessfulCheckAt);
        Assert.True(read.Valid);
        Assert.Equal(key.PlanId, read.PlanId);
    }

    [Fact]
    public void FileNameTemplateIsStoredAsItsText()
    {
        var converter = new FileNameTemplateJsonConverter();

        var json = JsonConvert.SerializeObject(new FileNameTemplate("Shot_{YYYY}-{MM}_{nnn}"), converter);

        Assert.Equal("\"Shot_{YYYY}-{MM}_{nnn}\"", json);
        Assert.True(JsonConvert.DeserializeObject<FileNameTemplate>(json, converter)!.HasCounter);
        Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<FileNameTemplate>("5", converter));
    }
}
