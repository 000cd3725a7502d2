/*
 * Stores a UTF-8 string inside a file by appending its Deflate-compressed bytes and then a 10-byte
 * trailer holding the compressed length as zero-padded decimal digits. GetTextLength is the shared
 * check that every read, clear and add relies on to find that trailer. If the file still ends with
 * the bytes FF D9, or the trailer does not parse as a plausible length, no text is considered
 * attached. AddText by path clears any old payload first, so it replaces the text rather than
 * stacking a second payload.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace ImageTextLib
{
    public class imagetext
    {
        public void AddText(string ImagePath, string AddString)
        {
            using (FileStream st = File.Open(ImagePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
            {
                // Clearing first keeps exactly one payload, so the trailer GetTextLength finds is
                // always the newest one.
                ClearText(st);
                AddText(st, AddString);
            }

        }

        public void AddText(FileStream ImageData, string AddString)
        {
            ImageData.Seek(0, SeekOrigin.End);
            byte[] data = Encoding.UTF8.GetBytes(AddString);
            MemoryStream ms = new MemoryStream();
            DeflateStream ds = new DeflateStream(ms, CompressionMode.Compress, true);
            ds.Write(data, 0, data.Length);
            // Closing the deflate stream writes the final compressed block; leaveOpen was true, so
            // ms can still be read.
            ds.Close();
            byte[] compressData = ms.ToArray();
            // D10 pads to ten ASCII digits, for example 57 becomes "0000000057", which is 10 bytes
            // in UTF-8. The value counts compressed bytes, not characters.
            byte[] length = Encoding.UTF8.GetBytes(string.Format("{0:D10}", compressData.Length));
            ImageData.Write(compressData, 0, compressData.Length);
            ImageData.Write(length, 0, length.Length);
        }

        public void ClearText(string ImagePath)
        {
            using (FileStream st = File.Open(ImagePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
            {
                long TextLeng = GetTextLength(st);
                if (TextLeng!=0)
                {
                    TextLeng = st.Length - TextLeng - 10;
                }
                ClearText(st);
                st.Seek(TextLeng, SeekOrigin.End);
                st.Flush();
            }
        }

        public void ClearText(FileStream ImageData)
        {
            long TextLeng = GetTextLength(ImageData);
            if (TextLeng != 0)
            {
                // Removes the payload and its 10-byte trailer, leaving the bytes that were there
                // before AddText.
                ImageData.SetLength(ImageData.Length - TextLeng - 10);
            }
        }

        public string ReadText(string ImagePath)
        {
            using (FileStream st = File.Open(ImagePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return ReadText(st);
            }
        }
        public string ReadText(FileStream ImageData)
        {
            long TextLeng = GetTextLength(ImageData);
            if (TextLeng == 0)
            {
                return string.Empty;
            }
            // The payload sits just before the trailer; with TextLeng 57 the read starts 67 bytes
            // from the end.
            ImageData.Seek(-TextLeng - 10, SeekOrigin.End);
            byte[] data = new byte[TextLeng];
            ImageData.Read (data, 0, data.Length);
            using (var ms = new MemoryStream(data))
            using (var ds = new DeflateStream(ms, CompressionMode.Decompress))
            using (var outputStream = new MemoryStream())
            {
                while (true)
                {
                    // ReadByte returns -1 once the decompressed data is exhausted.
                    int b = ds.ReadByte();
                    if (b == -1) break;
                    outputStream.WriteByte((byte)b);
                }
                return Encoding.UTF8.GetString(outputStream.ToArray());
            }
        }

        public long GetTextLength(FileStream ImageData)
        {
            byte[] start_check = new byte[2];
            byte[] stop_code = new byte[2] { 0xff, 0xd9 };
            ImageData.Seek(-2, SeekOrigin.End);
            ImageData.Read(start_check, 0, start_check.Length);
            // Trailing FF D9 is read as a file with nothing appended.
            if (start_check.SequenceEqual(stop_code))
            {
                return 0;
            }
            byte[] length = new byte[10];
            ImageData.Seek(-10, SeekOrigin.End);
            ImageData.Read(length, 0, length.Length);
            try
            {
                long textLength = long.Parse(Encoding.UTF8.GetString(length));
                // A length that could not fit before the trailer is rejected, and non-digit bytes
                // make Parse throw, which the catch also turns into 0.
                if (textLength < 0 || textLength > ImageData.Length - 10)
                {
                    return 0;
                }
                return textLength;
            }
            catch
            {
                return 0;
            }
        }
    }
}
