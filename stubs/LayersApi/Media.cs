// Stand-in for the app's "Layers" web service (not to be had here): the media it serves itself.
// Small placeholder files (PNG, MP3, MP4, GLB, USDZ) are made on request from their name, and the
// QR image of a visitor session is drawn with ZXing.Net and written as PNG by a small encoder.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using ZXing;
using ZXing.Common;

namespace LayersApi
{
    public static class Media
    {
        /// <summary>Content type and bytes of the placeholder named by <paramref name="name"/>; null for an unknown kind.</summary>
        public static (string type, byte[] bytes)? Placeholder(string name)
        {
            switch (Path.GetExtension(name).ToLowerInvariant())
            {
                case ".png":
                case ".jpg":
                case ".jpeg":
                    return ("image/png", SolidPng(name));
                case ".mp3":
                    return ("audio/mpeg", SilentMp3(8));
                case ".mp4":
                    return ("video/mp4", Mp4Header());
                case ".glb":
                    return ("model/gltf-binary", EmptyGlb());
                case ".usdz":
                    // An empty zip archive (end-of-central-directory record only).
                    var zip = new byte[22];
                    zip[0] = 0x50; zip[1] = 0x4B; zip[2] = 0x05; zip[3] = 0x06;
                    return ("model/vnd.usdz+zip", zip);
                default:
                    return null;
            }
        }

        /// <summary>A 16x16 PNG in one colour taken from the name, so different names look different.</summary>
        static byte[] SolidPng(string name)
        {
            uint h = 2166136261;
            foreach (var ch in name) h = (h ^ ch) * 16777619;
            const int size = 16;
            var rgba = new byte[size * size * 4];
            for (int i = 0; i < size * size; i++)
            {
                rgba[i * 4] = (byte)(h >> 16);
                rgba[i * 4 + 1] = (byte)(h >> 8);
                rgba[i * 4 + 2] = (byte)h;
                rgba[i * 4 + 3] = 255;
            }
            return Png(size, size, rgba);
        }

        /// <summary>A PNG of <paramref name="text"/> as QR code.</summary>
        public static byte[] QrPng(string text, int size = 300)
        {
            var writer = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new EncodingOptions { Width = size, Height = size, Margin = 2 }
            };
            var data = writer.Write(text);
            // ZXing gives BGRA; the PNG writer takes RGBA.
            var rgba = new byte[data.Pixels.Length];
            for (int i = 0; i < rgba.Length; i += 4)
            {
                rgba[i] = data.Pixels[i + 2];
                rgba[i + 1] = data.Pixels[i + 1];
                rgba[i + 2] = data.Pixels[i];
                rgba[i + 3] = data.Pixels[i + 3];
            }
            return Png(data.Width, data.Height, rgba);
        }

        /// <summary>Writes 8-bit RGBA pixels as a PNG (one IDAT chunk, no filtering).</summary>
        public static byte[] Png(int width, int height, byte[] rgba)
        {
            var raw = new byte[height * (width * 4 + 1)];
            for (int y = 0; y < height; y++)
                Buffer.BlockCopy(rgba, y * width * 4, raw, y * (width * 4 + 1) + 1, width * 4);

            byte[] idat;
            using (var ms = new MemoryStream())
            {
                using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true))
                    z.Write(raw, 0, raw.Length);
                idat = ms.ToArray();
            }

            var ihdr = new byte[13];
            WriteBigEndian(ihdr, 0, (uint)width);
            WriteBigEndian(ihdr, 4, (uint)height);
            ihdr[8] = 8;  // bit depth
            ihdr[9] = 6;  // colour type RGBA

            using var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", idat);
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            WriteBigEndian(head, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head);
            s.Write(data);
            var crcInput = new byte[4 + data.Length];
            Buffer.BlockCopy(head, 4, crcInput, 0, 4);
            Buffer.BlockCopy(data, 0, crcInput, 4, data.Length);
            var crc = new byte[4];
            WriteBigEndian(crc, 0, Crc32(crcInput));
            s.Write(crc);
        }

        static uint Crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }

        static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        /// <summary>Silent MPEG-1 layer III frames, 128 kbit/s at 44.1 kHz (417 bytes each).</summary>
        static byte[] SilentMp3(int frames)
        {
            var bytes = new byte[frames * 417];
            for (int f = 0; f < frames; f++)
            {
                bytes[f * 417] = 0xFF;
                bytes[f * 417 + 1] = 0xFB;
                bytes[f * 417 + 2] = 0x90;
                bytes[f * 417 + 3] = 0x64;
            }
            return bytes;
        }

        /// <summary>Only the file-type box of an MP4 file.</summary>
        static byte[] Mp4Header()
        {
            var box = new byte[24];
            WriteBigEndian(box, 0, 24);
            Encoding.ASCII.GetBytes("ftypisom", 0, 8, box, 4);
            WriteBigEndian(box, 12, 0x200);
            Encoding.ASCII.GetBytes("isommp41", 0, 8, box, 16);
            return box;
        }

        /// <summary>A glTF binary holding only its asset header.</summary>
        static byte[] EmptyGlb()
        {
            var json = Encoding.ASCII.GetBytes("{\"asset\":{\"version\":\"2.0\"}} ");
            var glb = new byte[12 + 8 + json.Length];
            Encoding.ASCII.GetBytes("glTF", 0, 4, glb, 0);
            BitConverter.TryWriteBytes(new Span<byte>(glb, 4, 4), 2u);
            BitConverter.TryWriteBytes(new Span<byte>(glb, 8, 4), (uint)glb.Length);
            BitConverter.TryWriteBytes(new Span<byte>(glb, 12, 4), (uint)json.Length);
            Encoding.ASCII.GetBytes("JSON", 0, 4, glb, 16);
            Buffer.BlockCopy(json, 0, glb, 20, json.Length);
            return glb;
        }
    }
}
