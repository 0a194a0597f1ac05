// Stand-in for CLZF2: a real LZF compressor and decompressor (the standard LZF format).
using System;
using System.Collections.Generic;
using System.IO;

public static class CLZF2
{
    // A control byte below 32 starts a run of (control + 1) literal bytes. Any other control byte is a
    // back-reference: length - 2 in its top 3 bits (7 = one more length byte follows), then the
    // distance - 1 in 13 bits (5 in the control byte and 8 in the next byte).
    const int MaxLiterals = 32, MaxDistance = 8192, MaxLength = 264, HashBits = 14;

    public static byte[] Compress(byte[] input)
    {
        var output = new MemoryStream();
        var table = new int[1 << HashBits];
        int i = 0, literalStart = 0;
        while (i + 2 < input.Length)
        {
            int hash = (int)((uint)(input[i] << 16 | input[i + 1] << 8 | input[i + 2]) * 2654435761u >> (32 - HashBits));
            int match = table[hash] - 1;
            table[hash] = i + 1;
            if (match < 0 || i - match > MaxDistance || input[match] != input[i] || input[match + 1] != input[i + 1] || input[match + 2] != input[i + 2])
            {
                i++;
                continue;
            }
            int length = 3, maxLength = Math.Min(MaxLength, input.Length - i);
            while (length < maxLength && input[match + length] == input[i + length])
            {
                length++;
            }
            WriteLiterals(output, input, literalStart, i);
            int distance = i - match - 1, code = length - 2;
            output.WriteByte((byte)(Math.Min(code, 7) << 5 | distance >> 8));
            if (code >= 7)
            {
                output.WriteByte((byte)(code - 7));
            }
            output.WriteByte((byte)distance);
            i += length;
            literalStart = i;
        }
        WriteLiterals(output, input, literalStart, input.Length);
        return output.ToArray();
    }

    static void WriteLiterals(MemoryStream output, byte[] input, int start, int end)
    {
        for (; start < end; start += MaxLiterals)
        {
            int count = Math.Min(MaxLiterals, end - start);
            output.WriteByte((byte)(count - 1));
            output.Write(input, start, count);
        }
    }

    // Returns null when the data is not valid LZF.
    public static byte[] Decompress(byte[] input)
    {
        var output = new List<byte>(input.Length * 2);
        int i = 0;
        while (i < input.Length)
        {
            int control = input[i++];
            if (control < MaxLiterals)
            {
                if (i + control >= input.Length)
                {
                    return null;
                }
                for (int end = i + control + 1; i < end; i++)
                {
                    output.Add(input[i]);
                }
                continue;
            }
            int length = control >> 5;
            if (length == 7 && i < input.Length)
            {
                length += input[i++];
            }
            if (i >= input.Length)
            {
                return null;
            }
            int from = output.Count - ((control & 31) << 8) - input[i++] - 1;
            if (from < 0)
            {
                return null;
            }
            for (int n = 0; n < length + 2; n++)
            {
                output.Add(output[from + n]);
            }
        }
        return output.ToArray();
    }
}
