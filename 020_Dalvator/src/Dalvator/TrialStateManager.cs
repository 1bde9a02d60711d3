#nullable enable

using System;

namespace Dalvator;

/// <summary>
/// Owns the active in-memory trial state and coordinates persistence.
/// </summary>
[UIThread]
public sealed class TrialStateManager
{
  private readonly TrialStateStorage trialStateStorage;

  /// <summary>
  /// Gets the currently loaded or newly initialized trial state.
  /// </summary>
  public TrialState State { get; }

  /// <summary>
  /// Initializes a new manager and loads the current state from storage.
  /// </summary>
  /// <param name="trialStateStorage">Storage used to read and write state.</param>
  public TrialStateManager(TrialStateStorage trialStateStorage)
  {
    this.trialStateStorage = trialStateStorage ?? throw new ArgumentNullException(nameof(trialStateStorage));
    State = trialStateStorage.Load();
  }

  /// <summary>
  /// Persists the current in-memory state to all configured storage backends.
  /// </summary>
  public void SaveState()
  {
    // Bump the revision before saving so the new copy outranks older copies in every store on the
    // next load. The checked add throws instead of wrapping to a negative revision, which the
    // reader would reject.
    State.Revision = checked(State.Revision + 1L);
    trialStateStorage.Save(State);
  }
}
