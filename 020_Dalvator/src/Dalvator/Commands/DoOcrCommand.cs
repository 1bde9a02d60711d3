/*
 * MediatR request carrying a file path for OCR; a null path throws at construction.
 */
using System;

using MediatR;

namespace Dalvator.Commands
{
    public class DoOcrCommand : IRequest<Unit>
    {
        public string FilePath { get; }

        public DoOcrCommand(string filePath)
        {
            FilePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
        }
    }
}
