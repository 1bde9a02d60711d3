/*
 * Immutable request that carries the path of an image to send for AI analysis.
 */
using System;
using MediatR;

namespace VelreTix.Commands;

public class AskAiCommand : IRequest<Unit>
{
    public string FilePath { get; }

    public AskAiCommand(string filePath)
    {
        FilePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
    }
}
