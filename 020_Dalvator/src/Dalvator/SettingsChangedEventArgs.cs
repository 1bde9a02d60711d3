/*
 * Pairs two Settings instances, the state before and after a change, for event handlers.
 */
using System;

namespace Dalvator {
    public sealed class SettingsChangedEventArgs : EventArgs {
        public Settings Old { get; }
        public Settings New { get; }

        public SettingsChangedEventArgs(Settings oldSettings, Settings newSettings) {
            Old = oldSettings;
            New = newSettings;
        }
    }
}
