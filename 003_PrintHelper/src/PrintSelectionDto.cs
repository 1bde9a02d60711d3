/*
 * Holds the print dialog's result or error, serialized to XML for the calling process.
 */
namespace PrintHelper
{
    public sealed class PrintSelectionDto
    {
        public string PrinterName { get; set; } = string.Empty;
        public string PrintTicketXml { get; set; } = string.Empty;
        public string Error { get; set; } = string.Empty;
    }
}
