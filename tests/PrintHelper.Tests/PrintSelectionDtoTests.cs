using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using PrintHelper;
using Xunit;

namespace PrintHelper.Tests
{
    public class PrintSelectionDtoTests
    {
        // The main program's PrintSelectionDto (020) reads root PrintSelectionDto with these three elements.
        [Fact]
        public void Serialises_to_the_shape_the_main_program_reads()
        {
            var dto = new PrintSelectionDto { PrinterName = @"\\srv\Laser", PrintTicketXml = "<psf:PrintTicket a=\"1\"/>", Error = "boom" };
            var stream = new MemoryStream();
            new XmlSerializer(typeof(PrintSelectionDto)).Serialize(stream, dto);
            stream.Position = 0;

            var root = XDocument.Load(stream).Root!;

            Assert.Equal("PrintSelectionDto", root.Name.LocalName);
            Assert.Equal(dto.PrinterName, (string?)root.Element("PrinterName"));
            Assert.Equal(dto.PrintTicketXml, (string?)root.Element("PrintTicketXml"));
            Assert.Equal(dto.Error, (string?)root.Element("Error"));
        }
    }
}
