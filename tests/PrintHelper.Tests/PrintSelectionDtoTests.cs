using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Xunit;

namespace PrintHelper.Tests
{
    public class PrintSelectionDtoTests
    {
        // The helper writes its DTO as UTF-8 XML without a byte order mark and ends it with a NUL
        // byte; the main program reads its own PrintSelectionDto from the bytes before the NUL.
        [Fact]
        public void ReplyWrittenByTheHelperIsReadBackByTheMainProgram()
        {
            var sent = new PrintSelectionDto { PrinterName = @"\\srv\Laser", PrintTicketXml = "<psf:PrintTicket a=\"1\"/>", Error = "boom" };
            var stream = new MemoryStream();
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new System.Text.UTF8Encoding(false) }))
                new XmlSerializer(typeof(PrintSelectionDto)).Serialize(writer, sent);
            stream.WriteByte(0);
            byte[] bytes = stream.ToArray();

            int nulIndex = System.Array.IndexOf(bytes, (byte)0);
            using var reader = XmlReader.Create(new MemoryStream(bytes, 0, nulIndex));
            var received = (Dalvator.PrintSelectionDto)new XmlSerializer(typeof(Dalvator.PrintSelectionDto)).Deserialize(reader)!;

            Assert.Equal((sent.PrinterName, sent.PrintTicketXml, sent.Error), (received.PrinterName, received.PrintTicketXml, received.Error));
        }
    }
}
