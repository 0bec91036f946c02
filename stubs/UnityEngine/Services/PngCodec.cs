// Part of the engine's stand-in (UnityEngine): the PNG reader and writer behind Texture2D.LoadImage
// and EncodeToPNG (zlib = 2-byte header + deflate + Adler-32, over System.IO.Compression).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    internal static class PngCodec
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static uint[] s_CrcTable;

        // Pixels are Unity's order: row 0 is the bottom row of the image.
        public static byte[] Encode(Color32[] pixels, int width, int height)
        {
            MemoryStream outp = new MemoryStream();
            outp.Write(Signature, 0, Signature.Length);

            byte[] ihdr = new byte[13];
            PutUInt(ihdr, 0, (uint)width);
            PutUInt(ihdr, 4, (uint)height);
            ihdr[8] = 8;    // bit depth
            ihdr[9] = 6;    // RGBA
            WriteChunk(outp, "IHDR", ihdr);

            // Filter type 0 on every row, top row first.
            int stride = width * 4;
            byte[] raw = new byte[(stride + 1) * height];
            int p = 0;
            for (int row = 0; row < height; row++)
            {
                raw[p++] = 0;
                int y = height - 1 - row;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    raw[p++] = c.r; raw[p++] = c.g; raw[p++] = c.b; raw[p++] = c.a;
                }
            }
            WriteChunk(outp, "IDAT", ZlibCompress(raw));
            WriteChunk(outp, "IEND", new byte[0]);
            return outp.ToArray();
        }

        // Returns false (and leaves the outputs null) when the bytes are not a PNG this reader handles:
        // 8-bit grey, grey+alpha, RGB, RGBA or palette, not interlaced.
        public static bool Decode(byte[] data, out Color32[] pixels, out int width, out int height)
        {
            pixels = null;
            width = height = 0;
            if (data == null || data.Length < 8) return false;
            // Only PNG bytes get past this check, while Unity's Texture2D.LoadImage also reads JPG
            // data.
            for (int i = 0; i < 8; i++) if (data[i] != Signature[i]) return false;

            int w = 0, h = 0, depth = 0, colorType = -1, interlace = 0;
            byte[] palette = null, paletteAlpha = null;
            MemoryStream idat = new MemoryStream();
            int pos = 8;
            while (pos + 8 <= data.Length)
            {
                int len = (int)GetUInt(data, pos);
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                int body = pos + 8;
                if (len < 0 || body + len > data.Length) return false;
                if (type == "IHDR")
                {
                    w = (int)GetUInt(data, body);
                    h = (int)GetUInt(data, body + 4);
                    depth = data[body + 8];
                    colorType = data[body + 9];
                    interlace = data[body + 12];
                }
                else if (type == "PLTE")
                {
                    palette = new byte[len];
                    Buffer.BlockCopy(data, body, palette, 0, len);
                }
                else if (type == "tRNS")
                {
                    paletteAlpha = new byte[len];
                    Buffer.BlockCopy(data, body, paletteAlpha, 0, len);
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, body, len);
                }
                else if (type == "IEND")
                {
                    break;
                }
                pos = body + len + 4;
            }

            int channels;
            switch (colorType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: return false;
            }
            if (depth != 8 || interlace != 0 || w <= 0 || h <= 0) return false;
            if (colorType == 3 && palette == null) return false;

            byte[] raw;
            try { raw = ZlibDecompress(idat.ToArray()); }
            catch (InvalidDataException) { return false; }

            int stride = w * channels;
            if (raw.Length < (stride + 1) * h) return false;
            byte[] cur = new byte[stride];
            byte[] prev = new byte[stride];
            Color32[] outPixels = new Color32[w * h];
            int src = 0;
            for (int row = 0; row < h; row++)
            {
                int filter = raw[src++];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? cur[i - channels] : 0;
                    int b = prev[i];
                    int c = i >= channels ? prev[i - channels] : 0;
                    int x = raw[src++];
                    switch (filter)
                    {
                        case 0: break;
                        case 1: x += a; break;
                        case 2: x += b; break;
                        case 3: x += (a + b) >> 1; break;
                        case 4: x += Paeth(a, b, c); break;
                        default: return false;
                    }
                    cur[i] = (byte)x;
                }

                int y = h - 1 - row;
                for (int px = 0; px < w; px++)
                {
                    int o = px * channels;
                    Color32 col;
                    switch (colorType)
                    {
                        case 0: col = new Color32(cur[o], cur[o], cur[o], 255); break;
                        case 2: col = new Color32(cur[o], cur[o + 1], cur[o + 2], 255); break;
                        case 3:
                            int idx = cur[o];
                            if (idx * 3 + 2 >= palette.Length) return false;
                            byte alpha = paletteAlpha != null && idx < paletteAlpha.Length ? paletteAlpha[idx] : (byte)255;
                            col = new Color32(palette[idx * 3], palette[idx * 3 + 1], palette[idx * 3 + 2], alpha);
                            break;
                        case 4: col = new Color32(cur[o], cur[o], cur[o], cur[o + 1]); break;
                        default: col = new Color32(cur[o], cur[o + 1], cur[o + 2], cur[o + 3]); break;
                    }
                    outPixels[y * w + px] = col;
                }
                byte[] t = prev; prev = cur; cur = t;
            }

            pixels = outPixels;
            width = w;
            height = h;
            return true;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            if (pa <= pb && pa <= pc) return a;
            return pb <= pc ? b : c;
        }

        static byte[] ZlibCompress(byte[] raw)
        {
            MemoryStream ms = new MemoryStream();
            ms.WriteByte(0x78);
            ms.WriteByte(0x9C);
            using (DeflateStream ds = new DeflateStream(ms, CompressionMode.Compress, true))
                ds.Write(raw, 0, raw.Length);
            uint adler = Adler32(raw);
            ms.WriteByte((byte)(adler >> 24));
            ms.WriteByte((byte)(adler >> 16));
            ms.WriteByte((byte)(adler >> 8));
            ms.WriteByte((byte)adler);
            return ms.ToArray();
        }

        static byte[] ZlibDecompress(byte[] z)
        {
            if (z.Length < 6 || (z[0] & 0x0F) != 8 || ((z[0] << 8) | z[1]) % 31 != 0)
                throw new InvalidDataException("not a zlib stream");
            if ((z[1] & 0x20) != 0) throw new InvalidDataException("preset dictionary");
            MemoryStream outp = new MemoryStream();
            using (DeflateStream ds = new DeflateStream(new MemoryStream(z, 2, z.Length - 2), CompressionMode.Decompress))
                ds.CopyTo(outp);
            return outp.ToArray();
        }

        static uint Adler32(byte[] data)
        {
            uint a = 1, b = 0;
            foreach (byte d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }

        static void WriteChunk(Stream s, string type, byte[] body)
        {
            byte[] head = new byte[8];
            PutUInt(head, 0, (uint)body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(body, 0, body.Length);
            uint crc = Crc(head, 4, 4, 0xFFFFFFFFu);
            crc = Crc(body, 0, body.Length, crc) ^ 0xFFFFFFFFu;
            byte[] tail = new byte[4];
            PutUInt(tail, 0, crc);
            s.Write(tail, 0, 4);
        }

        static uint Crc(byte[] buf, int offset, int count, uint crc)
        {
            if (s_CrcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                s_CrcTable = table;
            }
            for (int i = offset; i < offset + count; i++)
                crc = s_CrcTable[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        static void PutUInt(byte[] b, int o, uint v)
        {
            b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v;
        }

        static uint GetUInt(byte[] b, int o)
        {
            return ((uint)b[o] << 24) | ((uint)b[o + 1] << 16) | ((uint)b[o + 2] << 8) | b[o + 3];
        }
    }
}
