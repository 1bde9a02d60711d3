/*
 * Newtonsoft.Json transfer classes describing license plans, their features, regional prices and
 * localized strings. PriceRegionByCountry maps country strings to region strings, and
 * FallbackPriceRegion is an optional string beside it. Each price region carries currency and
 * formatting strings plus monthly and yearly prices per plan key. Setters are private, so values
 * come from deserialization through the JsonProperty attributes. Collection properties start
 * empty, so a key absent from the JSON leaves an empty collection rather than null.
 */
using System.Collections.Generic;
using Dalvator.Common;
using Newtonsoft.Json;

namespace Dalvator;

public class LicenseInfoDto
{
    [JsonProperty("priceRegions")]
    public Dictionary<string, LicensePriceRegionDto> PriceRegions { get; private set; } = new();

    [JsonProperty("priceRegionByCountry")]
    public Dictionary<string, string> PriceRegionByCountry { get; private set; } = new();

    [JsonProperty("fallbackPriceRegion")]
    public string? FallbackPriceRegion { get; private set; }

    [JsonProperty("plans")]
    public List<LicensePlanDto> Plans { get; private set; } = new();

    [JsonProperty("localizations")]
    public Dictionary<string, Dictionary<string, string>> Localizations { get; private set; } = new();
}

public class LicensePlanDto
{
    /// <summary>
    /// There is no initializer, so Id stays null when the JSON omits it, despite its non-nullable
    /// type.
    /// </summary>
    [JsonProperty("id")]
    public string Id { get; private set; }

    [JsonProperty("name")]
    public string? Name { get; private set; }

    [JsonProperty("leftColumnFeatureCount")]
    public int LeftColumnFeatureCount { get; private set; }

    [JsonProperty("features")]
    public List<LicensePlanFeatureDto> Features { get; private set; } = new();

    [JsonProperty("upgradeToPlanIds")]
    public List<string> UpgradeToPlanIds { get; private set; } = new();
}

public class LicensePlanFeatureDto
{
    /// <summary>
    /// The icon string is read through SafeStringEnumConverter, which receives
    /// LicensePlanFeatureIcon.Unknown as its constructor argument.
    /// </summary>
    [JsonProperty("icon"), JsonConverter(typeof(SafeStringEnumConverter), LicensePlanFeatureIcon.Unknown)]
    public LicensePlanFeatureIcon Icon { get; private set; }

    [JsonProperty("text")]
    public string? Text { get; private set; }
}

public class LicensePriceRegionDto
{
    [JsonProperty("currency")]
    public string? Currency { get; private set; }

    [JsonProperty("amountCulture")]
    public string? AmountCulture { get; private set; }

    [JsonProperty("format")]
    public string? Format { get; private set; }

    [JsonProperty("plans")]
    public Dictionary<string, LicensePriceRegionPlanDto> Plans { get; private set; } = new();
}

/// <summary>
/// Monthly and Yearly stay null when their keys are absent, as does DiscountPercent below.
/// </summary>
public class LicensePriceRegionPlanDto
{
    [JsonProperty("monthly")]
    public LicensePlanPriceDto? Monthly { get; private set; }

    [JsonProperty("yearly")]
    public LicensePlanPriceDto? Yearly { get; private set; }
}

public class LicensePlanPriceDto
{
    [JsonProperty("amount")]
    public decimal Amount { get; private set; }

    [JsonProperty("fractionDigits")]
    public int FractionDigits { get; private set; }

    [JsonProperty("discountPercent")]
    public int? DiscountPercent { get; private set; }
}
