#nullable enable

using System;

using Dalvator;

using Newtonsoft.Json;

namespace Dalvator;

/// <summary>
/// Loads and saves <see cref="TrialState"/> from multiple protected storage backends.
/// </summary>
public sealed class TrialStateStorage
{
  /// <summary>
  /// This order decides ties. When revisions are equal, the copy from the earliest store read is
  /// kept.
  /// </summary>
  private readonly ITrialStateStore[] stores =
  {
        new AppDataTrialStateStore(),
        new RegistryTrialStateStore(),
        new CredentialManagerTrialStateStore(),
    };

  private readonly JsonSerializerSettings serializerSettings = new JsonSerializerSettings();

  public TrialStateStorage()
  {
    // JSON errors are marked handled, so a malformed member is skipped rather than failing the
    // whole value.
    serializerSettings.Error += (sender, args) =>
    {
      args.ErrorContext.Handled = true;
    };
  }

  /// <summary>
  /// Loads persisted state from the available backends and persists the selected value back.
  /// </summary>
  /// <returns>The merged state, or a new state when no valid value is available.</returns>
  public TrialState Load()
  {
    TrialState? state = null;

    foreach (var store in stores)
    {
      ReadState(store, ref state);
    }

    state ??= new TrialState();
    // The chosen state is written back so that stores that were missing, stale or unreadable are
    // brought in line with it.
    Save(state);

    return state;
  }

  /// <summary>
  /// Persists the supplied state through every configured storage backend.
  /// </summary>
  /// <param name="state">The state to persist.</param>
  public void Save(TrialState state)
  {
    foreach (var store in stores)
    {
      try
      {
        // Serialized separately for each store because each store supplies its own key.
        var serialized = Serialize(state, store.CryptoKey);
        store.Write(serialized);
      }
      catch
      {
        // Best-effort persistence.
      }
    }
  }

  /// <summary>
  /// Tries to read a valid state from a backend and merges it with the selected value.
  /// </summary>
  /// <param name="store">The storage backend to read.</param>
  /// <param name="selectedState">The selected state, if one has been found so far.</param>
  private void ReadState(ITrialStateStore store, ref TrialState? selectedState)
  {
    if (!store.TryRead(out var rawText) || rawText is null)
    {
      return;
    }

    TrialState? candidateState;
    try
    {
      candidateState = Deserialize(rawText, store.CryptoKey);
    }
    catch
    {
      return;
    }

    // Null payloads and negative revisions are dropped so they can never be selected.
    if (candidateState is null ||
        candidateState.Revision < 0)
    {
      return;
    }

    if (selectedState is null)
    {
      selectedState = candidateState;
      return;
    }

    // Strictly greater keeps the earlier store's copy on equal revisions.
    if (candidateState.Revision > selectedState.Revision)
    {
      selectedState = candidateState;
    }
  }

  /// <summary>
  /// Serializes and protects a trial state value.
  /// </summary>
  /// <param name="state">The state to serialize.</param>
  /// <param name="cryptoKey">The backend-specific cryptographic key.</param>
  /// <returns>A base64 representation of the protected serialized state.</returns>
  private string Serialize(TrialState state, byte[] cryptoKey)
  {
    var json = JsonConvert.SerializeObject(state, Formatting.None, serializerSettings);
    var encrypted = new SkrAes128(cryptoKey, json).Encode();
    return Convert.ToBase64String(encrypted);
  }

  /// <summary>
  /// Unprotects and deserializes a trial state value.
  /// </summary>
  /// <param name="rawValue">The base64 protected serialized state.</param>
  /// <param name="cryptoKey">The backend-specific cryptographic key.</param>
  /// <returns>The deserialized state, or <see langword="null"/> when the payload is empty or unsupported.</returns>
  private TrialState? Deserialize(string rawValue, byte[] cryptoKey)
  {
    // Invalid base64 throws here, and ReadState's catch treats it as an unreadable store.
    var encrypted = Convert.FromBase64String(rawValue);
    var json = new SkrAes128(cryptoKey, encrypted).Decode();
    return JsonConvert.DeserializeObject<TrialState>(json, serializerSettings);
  }
}
