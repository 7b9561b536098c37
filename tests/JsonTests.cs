/*
 * Tests the SimpleJSON parser and writer. It covers escapes, numbers, nested objects and edits,
 * and text output where every value is written as a quoted string. It also covers the binary form
 * of an array, where whole numbers get an int tag and other values a plain value tag. Further
 * tests cover rejection of malformed text, and how reading a missing key gives an empty node that
 * writing turns into a real entry.
 */
using SimpleJSON;

public class JsonTests
{
    [Fact]
    public void ANestedDocumentIsReadChangedAndWrittenAsTextAndBinary()
    {
        JSONNode root = JSON.Parse(" { \"name\" : \"Ann \\\"A\\\"\\n\", \"scores\": [10, 20.5, -3e2],\n \"ok\": true, \"inner\": {\"x\": \"\\u0041\"} } ");
        Assert.Equal("Ann \"A\"\n", root["name"].Value);
        Assert.Equal(3, root["scores"].Count);
        Assert.Equal(20.5f, root["scores"][1].AsFloat);
        Assert.Equal(-300.0, root["scores"][2].AsDouble);
        Assert.True(root["ok"].AsBool);
        Assert.Equal("A", root["inner"]["x"].Value);

        root["scores"][1] = new JSONData(7);
        root["inner"].Remove("x");
        root["extra"] = new JSONData(false);
        // Output quotes every value, numbers and booleans included. It keeps -3e2 as written,
        // leaves the emptied object as {}, and adds the new key at the end.
        Assert.Equal("{\"name\":\"Ann \\\"A\\\"\\n\", \"scores\":[ \"10\", \"7\", \"-3e2\" ], \"ok\":\"true\", \"inner\":{}, \"extra\":\"false\"}", root.ToString());

        MemoryStream stream = new MemoryStream();
        // The binary form is a tag byte and the element count as an Int32, then each element with
        // its own tag. 10 and 7 are stored as ints, and "-3e2" as a string value.
        root["scores"].Serialize(new BinaryWriter(stream));
        BinaryReader reader = new BinaryReader(new MemoryStream(stream.ToArray()));
        Assert.Equal((byte)JSONBinaryTag.Array, reader.ReadByte());
        Assert.Equal(3, reader.ReadInt32());
        Assert.Equal((byte)JSONBinaryTag.IntValue, reader.ReadByte());
        Assert.Equal(10, reader.ReadInt32());
        Assert.Equal((byte)JSONBinaryTag.IntValue, reader.ReadByte());
        Assert.Equal(7, reader.ReadInt32());
        Assert.Equal((byte)JSONBinaryTag.Value, reader.ReadByte());
        Assert.Equal("-3e2", reader.ReadString());
    }

    [Theory]
    [InlineData("{\"a\": }")]
    [InlineData("{\"a\": \"open}")]
    [InlineData("[1, 2")]
    [InlineData("{\"a\": 1} x")]
    [InlineData("{a: 1}")]
    [InlineData("[tru]")]
    public void MalformedTextThrows(string text)
    {
        // The cases in turn: a missing value, an unclosed string, an unclosed array, trailing
        // text, an unquoted key and a broken literal.
        Assert.ThrowsAny<Exception>(() => JSON.Parse(text));
    }

    [Fact]
    public void AMissingKeyOrIndexReadsAsEmptyAndWritingIntoItCreatesIt()
    {
        JSONNode root = JSON.Parse("{\"list\": [1]}");
        // A missing key compares equal to null yet can still be indexed and read as 0. Reading it
        // adds nothing to the root.
        Assert.True(root["missing"] == null);
        Assert.Equal(0, root["missing"]["deep"].AsInt);
        Assert.Equal(1, root.Count);

        // Writing through the missing path creates both levels.
        root["missing"]["deep"].AsInt = 5;
        Assert.Equal(5, root["missing"]["deep"].AsInt);
        // Writing past the end appends the value at index 1, not at index 5.
        root["list"][5].Value = "x";
        Assert.Equal(2, root["list"].Count);
        Assert.Equal("x", root["list"][1].Value);
        Assert.Equal("{\"list\":[ \"1\", \"x\" ], \"missing\":{\"deep\":\"5\"}}", root.ToString());
    }
}
