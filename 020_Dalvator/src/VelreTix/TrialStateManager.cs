/*
 * Loads a TrialState once from its storage at construction and hands out that same object;
 * SaveState bumps its revision and writes it back.
 */
using System;
using Newtonsoft.Json;
using VelreTix.Native;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;

namespace VelreTix
{
    [UIThread]
    public sealed class TrialStateManager
    {
        private readonly TrialStateStorage trialStateStorage;

        private readonly TrialState state;

        public TrialState State => (TrialState)state;

        public TrialStateManager(TrialStateStorage trialStateStorage)
        {
            this.trialStateStorage = trialStateStorage ?? throw new ArgumentNullException(nameof(trialStateStorage));
            state = trialStateStorage.Load();
        }

        public void SaveState()
        {
            // checked makes the increment throw OverflowException at long.MaxValue instead of
            // wrapping, and then nothing is saved.
            this.State.Revision = checked(this.State.Revision + 1);
            this.trialStateStorage.Save(this.State);
        }
    }
}
