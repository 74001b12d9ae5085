/*
 * Collects bytes in an in-memory stream through a binary writer; GetAllBytes rewinds the stream
 * and copies out everything written so far.
 */
using System.IO;

public class ByteArray {

    private MemoryStream stream;
    private BinaryWriter writer;

    public ByteArray() {
        stream = new MemoryStream();
        writer = new BinaryWriter(stream);
    }

    public void writeByte(byte value) {
        writer.Write(value);
    }

    public byte[] GetAllBytes()
    {
        byte[] outData = new byte[stream.Length];
        stream.Position = 0;
        // Reading leaves the position at the end again, so later writes still append.
        stream.Read(outData, 0, outData.Length);
        return outData;
    }
}
