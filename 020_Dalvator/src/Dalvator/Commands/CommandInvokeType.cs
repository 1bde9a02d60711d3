/*
 * Records what triggered a command; the mouse hotkey service passes Mouse.
 */
namespace Dalvator.Commands;

public enum CommandInvokeType
{
    Other,
    Hotkey,
    Mouse
}
