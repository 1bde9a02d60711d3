/*
 * Holds the default of 3 and the allowed range of 1 to 10 for the drawing auto-clear seconds.
 */
namespace Dalvator;

public class VideoDrawingAutoClearSecondsProvider
{
    public const int Default = 3;
    public const int Minimum = 1;
    public const int Maximum = 10;
}
