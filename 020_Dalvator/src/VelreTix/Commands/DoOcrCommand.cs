/*
 * Immutable request that carries the path of an image for text recognition.
 */
using System;
using MediatR;

namespace VelreTix.Commands;

public class DoOcrCommand : IRequest<Unit>
{
    public string FilePath { get; }

    public DoOcrCommand(string filePath)
    {
        FilePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
    }
}
