/*
 * Checks that imagetext writes a text note into a JPEG file, reads it back and removes it again,
 * restoring the exact original length. MakeJpeg is also the image source for the other test
 * classes. The assembly attribute turns off parallel runs for the whole test assembly, so tests
 * sharing the port, settings and plugins folder run one at a time.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using ImageTextLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Apps.Tests
{
    public class ImageTextTests
    {
        /// <summary>Writes a small JPEG (ending in FF D9) to a new temporary path.</summary>
        public static string MakeJpeg(int Width = 40, int Height = 30)
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".jpg");
            using (var bmp = new Bitmap(Width, Height))
            {
                bmp.Save(path, ImageFormat.Jpeg);
            }
            return path;
        }

        [Fact]
        public void AddReadClearRestoresTheImage()
        {
            string path = MakeJpeg();
            // The length before any note is kept to prove that ClearText restores the file
            // exactly.
            long length = new FileInfo(path).Length;
            var text = new imagetext();
            Assert.Equal(string.Empty, text.ReadText(path));

            text.AddText(path, "<journal>仕訳</journal>");

            Assert.True(new FileInfo(path).Length > length);
            Assert.Equal("<journal>仕訳</journal>", text.ReadText(path));
            text.ClearText(path);
            Assert.Equal(length, new FileInfo(path).Length);
            Assert.Equal(string.Empty, text.ReadText(path));
        }

        [Fact]
        public void AddTextReplacesAnEarlierNote()
        {
            string path = MakeJpeg();
            long length = new FileInfo(path).Length;
            var text = new imagetext();

            text.AddText(path, "first");
            // A second note replaces the first rather than stacking, since a single ClearText
            // brings back the original length.
            text.AddText(path, "second");
            Assert.Equal("second", text.ReadText(path));
            text.ClearText(path);
            Assert.Equal(length, new FileInfo(path).Length);
        }

        [Theory]
        [InlineData("abcdefghij")]
        [InlineData("0000099999")]
        public void TailThatIsNoTrailerReadsAsNoNote(string Tail)
        {
            string path = MakeJpeg();
            // Ten ASCII characters at the end, whether letters or digits, aren't taken as a note,
            // and ReadText returns an empty string.
            File.AppendAllText(path, Tail, Encoding.ASCII);

            Assert.Equal(string.Empty, new imagetext().ReadText(path));
        }
    }
}
