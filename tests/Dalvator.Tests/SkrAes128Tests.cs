using System.Text;
using Xunit;

namespace Dalvator.Tests;

public class SkrAes128Tests
{
    [Fact]
    public void EncodedTextDecodesBackToItself()
    {
        const string text = "{\"key\":\"Ключ-123\",\"comp_id\":\"{A1B2}\",\"app_id\":\"x\"}";

        var encoded = new SkrAes128(text).Encode();

        Assert.Equal(0, encoded.Length % 16);
        Assert.DoesNotContain("comp_id", Encoding.UTF8.GetString(encoded));
        Assert.Equal(text, new SkrAes128(encoded).Decode());
    }
}
