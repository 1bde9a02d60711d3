/*
 * Enumerates the loading, loaded and error states of an update check.
 */
namespace Dalvator;

public enum AppUpdateCheckWindowState
{
    Loading,
    Loaded,
    Error
}
