/*
 * Supplies the helpers the other test classes share: Field, Click and WaitFor. They reach private
 * members by reflection and pump the message loop while asynchronous UI work finishes. The tests
 * host an ImageView in a shown form made by ShowView, set images on it, and check its private
 * Ctrl_Picture box for size, zoom, rotation, navigation and drawn areas. The last tests cover
 * ImageView.GetTextLength on a stream and ConfigData values kept between instances.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ImageTextLib;
using SolLib;
using SolLib.Control;
using Xunit;

namespace Apps.Tests
{
    public class SolLibTests
    {
        /// <summary>Reads a private field of a control or form.</summary>
        public static T Field<T>(object Owner, string Name)
        {
            // GetField on the runtime type finds private fields declared on that type only, not
            // those of its base classes.
            return (T)Owner.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(Owner);
        }

        /// <summary>Calls a private event handler, as a click on that control would.</summary>
        public static void Click(object Owner, string Handler)
        {
            // Handlers get a null sender and EventArgs.Empty, so only handlers that rely on
            // neither can be driven this way.
            Owner.GetType().GetMethod(Handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Owner, new object[] { null, EventArgs.Empty });
        }

        /// <summary>Pumps the message loop until the condition holds, for at most 5 seconds.</summary>
        public static void WaitFor(Func<bool> Condition)
        {
            var watch = Stopwatch.StartNew();
            // DoEvents lets the control's awaited work resume on this thread; after 5000 ms the
            // loop gives up and the final assert reports the failure.
            while (!Condition() && watch.ElapsedMilliseconds < 5000)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(Condition());
        }

        static ImageView ShowView(out Form Host)
        {
            // As Application.Run would, so that the control's awaits come back to this thread.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Host = new Form { Width = 400, Height = 480 };
            var view = new ImageView { Dock = DockStyle.Fill };
            Host.Controls.Add(view);
            // Showing the form creates the control handles before any image is set.
            Host.Show();
            return view;
        }

        static PictureBox Picture(ImageView View)
        {
            return Field<PictureBox>(View, "Ctrl_Picture");
        }

        [Fact]
        public void ImageLoadsAndShows()
        {
            Form host;
            var view = ShowView(out host);
            view.Image = ImageTextTests.MakeJpeg(40, 30);

            // Loading finishes asynchronously, so the test waits before reading the picture box.
            WaitFor(() => Picture(view).Image != null);
            Assert.Equal(new Size(40, 30), Picture(view).Image.Size);
            host.Close();
        }

        [Fact]
        public void ZoomStepsStayWithinBoundsAndFitResets()
        {
            Form host;
            var view = ShowView(out host);
            int changed = 0;
            view.ChangedEvent += (s, e) => changed++;
            view.Image = ImageTextTests.MakeJpeg();
            WaitFor(() => Picture(view).Image != null);

            // The button takes 100 down to 80, and three more steps reach 40. Thirty steps up stop
            // at 500, and the button at 500 stays there. 140 set directly is kept, and Fit goes
            // back to 100 with the picture docked to fill.
            Click(view, "Ctrl_btnScaleDown_Click");
            Assert.Equal(80, view.ImageScale);
            view.ScaleDown();
            view.ScaleDown();
            view.ScaleDown();
            Assert.Equal(40, view.ImageScale);
            for (int i = 0; i < 30; i++)
            {
                view.ScaleUp();
            }
            Assert.Equal(500, view.ImageScale);
            Click(view, "Ctrl_btnScaleUp_Click");
            Assert.Equal(500, view.ImageScale);
            view.ImageScale = 140;
            Assert.Equal(140, view.ImageScale);
            Click(view, "Ctrl_btnFit_Click");
            Assert.Equal(100, view.ImageScale);
            Assert.Equal(DockStyle.Fill, Picture(view).Dock);
            // ChangedEvent was raised three times over all these calls.
            Assert.Equal(3, changed);
            host.Close();
        }

        [Fact]
        public void RotateRightAndLeft()
        {
            Form host;
            var view = ShowView(out host);
            int changed = 0;
            view.ChangedEvent += (s, e) => changed++;
            // A PNG with alpha loads as 32 bpp: libgdiplus 6.1 corrupts its heap when a 24 bpp
            // bitmap (every JPEG) is turned after it has been drawn.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            using (var bmp = new Bitmap(40, 30))
            {
                bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            view.Image = path;
            WaitFor(() => Picture(view).Image != null);

            // ImageRotate counts quarter turns modulo 4: a right turn gives 1, and two left turns
            // give 0 then 3. An odd count swaps width and height, so 40x30 becomes 30x40, and the
            // three clicks give three change events.
            Click(view, "Ctrl_btnRotate90_Click");
            Assert.Equal(1, view.ImageRotate);
            Assert.Equal(new Size(30, 40), Picture(view).Image.Size);
            Click(view, "Ctrl_btnRotate270_Click");
            Click(view, "Ctrl_btnRotate270_Click");
            Assert.Equal(3, view.ImageRotate);
            Assert.Equal(new Size(30, 40), Picture(view).Image.Size);
            Assert.Equal(3, changed);

            // A redraw with areas turns the upright image, not the one turned before.
            view.rectPoint.Add(new RectPoint());
            var turned = Picture(view).Image;
            // Redrawn at rotation 1 with an area present, the image is 30x40; turning the already
            // turned image would have given 40x30.
            view.SetImage(path, false, 100, 1);
            WaitFor(() => Picture(view).Image != turned);
            Assert.Equal(new Size(30, 40), Picture(view).Image.Size);
            host.Close();
        }

        [Fact]
        public void BackAndNextWrapRoundTheList()
        {
            Form host;
            var view = ShowView(out host);
            var files = new List<string> { ImageTextTests.MakeJpeg(), ImageTextTests.MakeJpeg(), ImageTextTests.MakeJpeg() };
            view.SetImageList(files);
            var name = Field<Label>(view, "Ctrl_FileName");
            // The first file is shown first. Back from index 0 wraps to 2, and two Next clicks go
            // 2, 0, 1.
            Assert.Equal(Path.GetFileName(files[0]), name.Text);

            Click(view, "Ctrl_Back_Click");
            Assert.Equal(Path.GetFileName(files[2]), name.Text);
            Click(view, "Ctrl_Next_Click");
            Click(view, "Ctrl_Next_Click");
            Assert.Equal(Path.GetFileName(files[1]), name.Text);
            WaitFor(() => Picture(view).Image != null);

            // Setting the same list again leaves the caller's list at three entries.
            view.SetImageList(files);
            Assert.Equal(3, files.Count);
            host.Close();
        }

        [Fact]
        public void AreasAreDrawnOnACopyAndAMissingPathClears()
        {
            Form host;
            var view = ShowView(out host);
            string path = ImageTextTests.MakeJpeg(60, 60);
            view.Image = path;
            WaitFor(() => Picture(view).Image != null);

            // The area's top edge runs from (10,10) to (50,10), so pixel (30,10) lies on it.
            view.rectPoint.Add(new RectPoint { TopLeft = new Point(10, 10), TopRight = new Point(50, 10), BottomLeft = new Point(10, 50), BottomRight = new Point(50, 50) });
            var plain = Picture(view).Image;
            view.Image = path;
            WaitFor(() => Picture(view).Image != plain);
            // The shown image is marked red at that point, while _ImageCache, the unmarked copy,
            // stays dark there.
            Color marked = ((Bitmap)Picture(view).Image).GetPixel(30, 10);
            Assert.True(marked.R > 200 && marked.G < 60 && marked.B < 60);
            Color clean = ((Bitmap)Field<Image>(view, "_ImageCache")).GetPixel(30, 10);
            Assert.True(clean.R < 60);

            // A missing path clears the picture at once, with no wait, and drops all areas.
            view.Image = Path.Combine(Path.GetTempPath(), "missing.jpg");
            Assert.Null(Picture(view).Image);
            Assert.Empty(view.rectPoint);
            host.Close();
        }

        [Fact]
        public void GetTextLengthSeesTheNote()
        {
            string path = ImageTextTests.MakeJpeg();
            var view = new ImageView();
            using (var fs = File.OpenRead(path))
            {
                // GetTextLength reads a stream: 0 for a plain JPEG, and above 0 once a note is
                // added.
                Assert.Equal(0, view.GetTextLength(fs));
            }
            new imagetext().AddText(path, "note");
            using (var fs = File.OpenRead(path))
            {
                Assert.True(view.GetTextLength(fs) > 0);
            }
        }

        [Fact]
        public void ConfigDataValuesLastAcrossInstances()
        {
            string app = "SolLibTest" + Guid.NewGuid().ToString("N");
            // A value written by one instance, including an = sign, is read by a new one. A
            // missing key gives the default passed, or an empty string when none is passed.
            new ConfigData(app).SetValue("color", "red=1");

            var config = new ConfigData(app);
            Assert.Equal("red=1", config.getValue("color"));
            Assert.Equal("blue", config.getValue("size", "blue"));
            Assert.Equal(string.Empty, config.getValue("size"));
            // Values are kept in a file named after the app plus .config in the application data
            // folder, and it is deleted afterwards.
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), app + ".config"));
        }
    }
}
