// Stand-in for the CLZF2 LZF compression library: raw LZF streams of literal runs and back references.
using System;
using System.IO;

public static class CLZF2
{
    // A control byte below 32 starts a run of (value + 1) literal bytes. Otherwise its top 3 bits hold
    // the match length - 2 (7 means one more length byte follows) and its low 5 bits the high part of
    // the offset - 1, whose low 8 bits follow.
    private const int HashLog = 14;
    private const int HashSize = 1 << HashLog;
    private const int MaxLiteral = 1 << 5;
    private const int MaxOffset = 1 << 13;
    private const int MaxMatch = (1 << 8) + (1 << 3);

    public static byte[] Compress(byte[] inputBytes)
    {
        int inLength = inputBytes.Length;
        if (inLength == 0)
            return new byte[0];

        byte[] output = new byte[inLength + inLength / MaxLiteral + 2];
        int[] table = new int[HashSize];
        for (int i = 0; i < HashSize; i++)
            table[i] = -1;

        int ip = 0;
        int op = 1;
        int literalHeader = 0;
        int literals = 0;

        while (ip < inLength - 2)
        {
            int hash = Hash(inputBytes, ip);
            int candidate = table[hash];
            table[hash] = ip;

            int offset = ip - candidate - 1;
            if (candidate >= 0 && offset < MaxOffset
                && inputBytes[candidate] == inputBytes[ip]
                && inputBytes[candidate + 1] == inputBytes[ip + 1]
                && inputBytes[candidate + 2] == inputBytes[ip + 2])
            {
                int maxLength = Math.Min(MaxMatch, inLength - ip);
                int length = 3;
                while (length < maxLength && inputBytes[candidate + length] == inputBytes[ip + length])
                    length++;

                // Closes the open literal run, or drops its unused header byte.
                if (literals > 0)
                    output[literalHeader] = (byte)(literals - 1);
                else
                    op--;

                int code = length - 2;
                if (code < 7)
                {
                    output[op++] = (byte)((offset >> 8) + (code << 5));
                }
                else
                {
                    output[op++] = (byte)((offset >> 8) + (7 << 5));
                    output[op++] = (byte)(code - 7);
                }
                output[op++] = (byte)offset;

                literalHeader = op++;
                literals = 0;

                for (int k = ip + 1; k < ip + length && k < inLength - 2; k++)
                    table[Hash(inputBytes, k)] = k;
                ip += length;
            }
            else
            {
                AddLiteral(inputBytes[ip++], output, ref op, ref literalHeader, ref literals);
            }
        }

        while (ip < inLength)
            AddLiteral(inputBytes[ip++], output, ref op, ref literalHeader, ref literals);

        if (literals > 0)
            output[literalHeader] = (byte)(literals - 1);
        else
            op--;

        byte[] result = new byte[op];
        Buffer.BlockCopy(output, 0, result, 0, op);
        return result;
    }

    public static byte[] Decompress(byte[] inputBytes)
    {
        int inLength = inputBytes.Length;
        byte[] output = new byte[Math.Max(16, inLength * 2)];
        int ip = 0;
        int op = 0;

        while (ip < inLength)
        {
            int control = inputBytes[ip++];
            if (control < MaxLiteral)
            {
                int count = control + 1;
                if (ip + count > inLength)
                    throw new InvalidDataException("LZF literal run past the end of the input");
                Reserve(ref output, op + count);
                Buffer.BlockCopy(inputBytes, ip, output, op, count);
                ip += count;
                op += count;
            }
            else
            {
                int length = control >> 5;
                if (length == 7)
                {
                    if (ip >= inLength)
                        throw new InvalidDataException("LZF match length past the end of the input");
                    length += inputBytes[ip++];
                }
                length += 2;
                if (ip >= inLength)
                    throw new InvalidDataException("LZF match offset past the end of the input");
                int source = op - ((control & 0x1f) << 8) - inputBytes[ip++] - 1;
                if (source < 0)
                    throw new InvalidDataException("LZF back reference before the start of the output");

                Reserve(ref output, op + length);
                // Byte by byte, since a reference may overlap the bytes it produces.
                for (int k = 0; k < length; k++)
                    output[op++] = output[source++];
            }
        }

        byte[] result = new byte[op];
        Buffer.BlockCopy(output, 0, result, 0, op);
        return result;
    }

    private static int Hash(byte[] data, int index)
    {
        uint value = (uint)(data[index] << 16 | data[index + 1] << 8 | data[index + 2]);
        return (int)((value * 2654435761u) >> (32 - HashLog));
    }

    private static void AddLiteral(byte value, byte[] output, ref int op, ref int literalHeader, ref int literals)
    {
        output[op++] = value;
        literals++;
        if (literals == MaxLiteral)
        {
            output[literalHeader] = (byte)(MaxLiteral - 1);
            literalHeader = op++;
            literals = 0;
        }
    }

    private static void Reserve(ref byte[] buffer, int size)
    {
        if (size <= buffer.Length)
            return;
        int newSize = buffer.Length;
        while (newSize < size)
            newSize *= 2;
        Array.Resize(ref buffer, newSize);
    }
}
