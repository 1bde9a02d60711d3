/*
 * Holds a license key, fixed at construction, plus a settable expiry, last-check time, validity
 * flag and plan id.
 */
using System;

namespace Dalvator;

public sealed class LicenseKey
{
    public string Key { get; } = "";
    
    public DateTimeOffset ExpiresAt { get; set; } = DateTimeOffset.FromUnixTimeSeconds(0);
    
    public DateTimeOffset LastSuccessfulCheckAt { get; set; } = DateTimeOffset.FromUnixTimeSeconds(0);
    
    public bool IsEmpty => string.IsNullOrEmpty(Key);
    public bool Valid { get; set; }
    public string PlanId { get; set; } = "";

    public LicenseKey() {}
    
    public LicenseKey(string key, DateTimeOffset expiresAt, DateTimeOffset lastSuccessfulCheckAt, bool valid, string planId)
    {
        Key = key ?? "";
        ExpiresAt = expiresAt;
        // A default (zero) check time is replaced with the current UTC time, so a key built
        // without one counts as just checked.
        LastSuccessfulCheckAt = lastSuccessfulCheckAt == default(DateTimeOffset) ? DateTimeOffset.UtcNow : lastSuccessfulCheckAt;
        Valid = valid;
        PlanId = planId;
    }
}
