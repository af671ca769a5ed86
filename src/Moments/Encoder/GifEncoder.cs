/*
 * Encodes frames as an animated GIF on a file or caller-supplied stream. Start opens the output
 * after finishing any earlier one; the first AddFrame after Start or ResetSize fixes the canvas
 * size and writes the header, palette and any loop extension, and each AddFrame then appends a
 * control block, image descriptor and LZW-packed palette indices. Finish writes the trailer and
 * disposes the stream, even one passed in.
 */
using System;
using System.IO;
using UnityEngine;

namespace Moments.Encoder
{

/// <summary>
/// Writes frames into an animated GIF file (GIF89a, LZW). Colours are mapped to a fixed 6x7x6
/// palette; a lower quality value is accepted but makes no difference here.
/// </summary>
public class GifEncoder
{
    int repeat = -1;
    int quality = 10;
    /// <summary>
    /// Frame delay in hundredths of a second, the unit GIF stores; 10 is 0.1 s.
    /// </summary>
    int delayCs = 10;
    int width;
    int height;
    bool sizeSet;
    Stream output;

    /// <summary>
    /// -1 plays once, 0 loops for ever, n repeats n times.
    /// </summary>
    public void SetRepeat(int count) { repeat = count; }

    public void SetQuality(int value) { quality = Math.Max(1, value); }

    public void SetFrameRate(float fps)
    {
        // Non-positive rates are ignored; 30 fps rounds 3.33 to 3, and 40 fps rounds 2.5 to even,
        // giving 2.
        if (fps > 0f)
            delayCs = Math.Max(1, (int)Math.Round(100f / fps));
    }

    /// <summary>
    /// 25 ms gives 2.5, rounded to even as 2; 4 ms rounds to 0 and is raised to 1.
    /// </summary>
    public void SetDelay(int ms) { delayCs = Math.Max(1, (int)Math.Round(ms / 10f)); }

    /// <summary>
    /// The next frame sets the size of the image again.
    /// </summary>
    public void ResetSize() { sizeSet = false; }

    public void Start(string file)
    {
        Finish();
        output = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None);
    }

    public void Start(Stream stream)
    {
        Finish();
        output = stream;
    }

    public void AddFrame(GifFrame frame)
    {
        // Frames are dropped silently until Start has set an output.
        if (output == null || frame == null || frame.Data == null)
            return;

        if (!sizeSet)
        {
            width = frame.Width;
            height = frame.Height;
            sizeSet = true;
            WriteHeader();
        }

        // Graphic control extension: delay, no transparency.
        output.WriteByte(0x21); output.WriteByte(0xF9); output.WriteByte(4);
        output.WriteByte(0);
        WriteShort(delayCs);
        output.WriteByte(0); output.WriteByte(0);

        // Image descriptor, using the global palette.
        output.WriteByte(0x2C);
        WriteShort(0); WriteShort(0); WriteShort(width); WriteShort(height);
        output.WriteByte(0);

        var indices = new byte[width * height];
        for (int y = 0; y < height; y++)
        {
            // GIF rows run top-down; the frame data starts at the bottom row.
            int srcRow = (frame.Height - 1 - Math.Min(y, frame.Height - 1)) * frame.Width;
            for (int x = 0; x < width; x++)
            {
                // Columns past the frame's width repeat its last column.
                Color32 c = frame.Data[srcRow + Math.Min(x, frame.Width - 1)];
                // Six red, seven green and six blue levels: (255, 128, 0) gives 5*42 + 3*6 + 0 =
                // 228; the largest index is 251.
                indices[y * width + x] = (byte)((c.r * 6 / 256) * 42 + (c.g * 7 / 256) * 6 + (c.b * 6 / 256));
            }
        }

        WriteLzw(indices, 8);
    }

    public void Finish()
    {
        if (output == null)
            return;
        output.WriteByte(0x3B);
        output.Flush();
        output.Dispose();
        output = null;
    }

    void WriteHeader()
    {
        var sig = System.Text.Encoding.ASCII.GetBytes("GIF89a");
        output.Write(sig, 0, sig.Length);
        WriteShort(width); WriteShort(height);
        output.WriteByte(0xF7); // global colour table of 256 entries
        output.WriteByte(0); output.WriteByte(0);

        for (int i = 0; i < 256; i++)
        {
            if (i < 252)
            {
                // Inverts the index layout of AddFrame: 228 gives 228/42 = 5 to 255, 228/6%7 = 3
                // to 127, 228%6 = 0 to 0.
                output.WriteByte((byte)(i / 42 * 255 / 5));
                output.WriteByte((byte)(i / 6 % 7 * 255 / 6));
                output.WriteByte((byte)(i % 6 * 255 / 5));
            }
            else
            {
                // Indices 252 to 255 are never produced and are padded black.
                output.WriteByte(0); output.WriteByte(0); output.WriteByte(0);
            }
        }

        // Written only with the header, so SetRepeat must come before the first frame.
        if (repeat >= 0)
        {
            // Netscape looping extension.
            output.WriteByte(0x21); output.WriteByte(0xFF); output.WriteByte(11);
            var app = System.Text.Encoding.ASCII.GetBytes("NETSCAPE2.0");
            output.Write(app, 0, app.Length);
            output.WriteByte(3); output.WriteByte(1);
            WriteShort(repeat);
            output.WriteByte(0);
        }
    }

    void WriteShort(int value)
    {
        output.WriteByte((byte)(value & 0xFF));
        output.WriteByte((byte)((value >> 8) & 0xFF));
    }

    /// <summary>
    /// Emits variable-width LZW codes, least significant bit first, in sub-blocks of at most 255
    /// bytes.
    /// </summary>
    void WriteLzw(byte[] pixels, int minCodeSize)
    {
        output.WriteByte((byte)minCodeSize);
        var block = new byte[255];
        int blockLen = 0;
        int bitBuffer = 0, bitCount = 0;

        void Flush()
        {
            if (blockLen == 0) return;
            output.WriteByte((byte)blockLen);
            output.Write(block, 0, blockLen);
            blockLen = 0;
        }

        // With minCodeSize 8: clear is 256, end 257, the first free code 258, and codes start at 9
        // bits.
        int clear = 1 << minCodeSize, end = clear + 1;
        int codeSize = minCodeSize + 1, next = end + 1;
        // Maps a prefix code shifted up 8 bits plus the next pixel to the code of that longer
        // string.
        var table = new System.Collections.Generic.Dictionary<int, int>();

        void Put(int code)
        {
            bitBuffer |= code << bitCount;
            bitCount += codeSize;
            while (bitCount >= 8)
            {
                block[blockLen++] = (byte)(bitBuffer & 0xFF);
                if (blockLen == 255) Flush();
                bitBuffer >>= 8;
                bitCount -= 8;
            }
        }

        Put(clear);
        int prefix = pixels.Length > 0 ? pixels[0] : 0;
        for (int i = 1; i < pixels.Length; i++)
        {
            int key = (prefix << 8) | pixels[i];
            if (table.TryGetValue(key, out int code))
            {
                prefix = code;
                continue;
            }

            Put(prefix);
            if (next < 4096)
            {
                table[key] = next++;
                // Width grows by one bit once next passes 1 << codeSize, capped at 12.
                if (next > (1 << codeSize) && codeSize < 12) codeSize++;
            }
            else
            {
                // With all 4096 codes used, a clear code resets the table and the 9-bit width.
                Put(clear);
                table.Clear();
                codeSize = minCodeSize + 1;
                next = end + 1;
            }

            prefix = pixels[i];
        }

        Put(prefix);
        Put(end);
        if (bitCount > 0)
        {
            // Leftover bits go out in one final byte, zero-padded above.
            block[blockLen++] = (byte)(bitBuffer & 0xFF);
            if (blockLen == 255) Flush();
        }

        Flush();
        // A zero-length block ends the image data.
        output.WriteByte(0);
    }
}

}
