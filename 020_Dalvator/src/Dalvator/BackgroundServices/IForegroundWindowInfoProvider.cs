/*
 * Exposes a single read-only string title for the foreground window.
 */
namespace Dalvator.BackgroundServices;

public interface IForegroundWindowInfoProvider
{
    string Title { get; }
}
