/*
 * Shows one image file in a PictureBox: it loads the file on a worker task, turns it upright from
 * its EXIF orientation tag, and can draw red polygons from rectPoint onto a copy. SetImage records
 * the path and starts LoadImage. Each load request adds an id to a per-control queue, guarded by
 * syncObject, and waits until its id is first. Only the result for the path that is still
 * current is shown. Zoom is kept in imageScale as a percent of the control's size. FitImage docks
 * the picture and lets it zoom itself; ScaleImage undocks it, sizes and places it by hand, and
 * after that the picture can be dragged. SetImageList turns on back and next buttons that wrap
 * around the list.
 */
using SolLib.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SolLib.Control
{
    public partial class ImageView : UserControl
    {
        /// <summary>
        /// Path of the image being shown, or empty when none. FitImage and ScaleImage do nothing
        /// while it is empty, and LoadImage compares against it to drop results for a path the user
        /// has already left.
        /// </summary>
        private string _FileFullPath = string.Empty;
        /// <summary>
        /// Areas drawn as 3 px red polygons on the loaded bitmap, so their points are in image
        /// pixels. It is cleared when a missing or empty path is set.
        /// </summary>
        public List<RectPoint> rectPoint = new List<RectPoint>();



        /// <summary>
        /// Margin taken off each side of the picture when zooming by hand; it equals the 14 px
        /// Padding set on the control in the designer.
        /// </summary>
        private const int IMAGE_PADDING = 14;
        /// <summary>
        /// Zoom values are percents of the control's own size, so 100 means the picture fills the
        /// control.
        /// </summary>
        private const int IMAGE_SCALE_DEF = 100;

        private int imageScale = IMAGE_SCALE_DEF;

        /// <summary>
        /// Upright decoded bitmap of the current file. The worker task writes it, and the PictureBox
        /// shows a copy of it, so rotating the display leaves it upright.
        /// </summary>
        private Image _ImageCache = null;
        /// <summary>
        /// Quarter turns clockwise, kept in the range 0 to 3.
        /// </summary>
        private int imageRotate = 0;

        private bool isDragging = false;
        /// <summary>
        /// Mouse position inside the picture where the drag started.
        /// </summary>
        private Point? diffPoint;

        private List<string> imageFileList = new List<string>();
        private int imageIndex = 0;
        /// <summary>
        /// Ids of pending loads in call order; a load proceeds only while its id is at index 0.
        /// </summary>
        private List<string> processList = new List<string>();
        private object syncObject = new object();


        #region イベント処理
        /// <summary>
        /// Changedイベントを発生させる
        /// </summary>
        [Browsable(true)]
        protected virtual void OnChanged(EventArgs e)
        {
            // The event has no delegate until someone subscribes.
            if (ChangedEvent != null)
            {
                ChangedEvent(this, e);
            }
        }
        /// <summary>
        /// Changedイベントハンドラ（デリゲート）
        /// </summary>
        public event System.EventHandler<System.EventArgs> ChangedEvent;
        #endregion

        /// <summary>
        /// Write-only shortcut: loads at 100 percent and no rotation, and hides the file name and
        /// navigation buttons.
        /// </summary>
        public string Image
        {
            set
            {
                SetImage(value, false, IMAGE_SCALE_DEF, 0);
            }
        }

        public ImageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// リストビュー向け
        /// </summary>
        /// <param name="ImageFiles"></param>
        public void SetImageList(List<string> ImageFiles)
        {
            // Clear acts on the copy held before, then a copy of the caller's list is kept, so the
            // caller's list is left as it is. ImageFiles must hold at least one path, since index 0
            // is read at once.
            this.imageFileList.Clear();

            this.imageFileList = new List<string>(ImageFiles);
            this.imageIndex = 0;
            this.SetImage(this.imageFileList[imageIndex], true, IMAGE_SCALE_DEF);
        }

        private void ImageView_Load(object sender, EventArgs e)
        {
            // Toolbar and navigation stay hidden until an image loads or a list is set.
            Ctrl_toolbarScale.Visible = false;
            Ctrl_FileName.Visible = false;
            Ctrl_Back.Visible = false;
            Ctrl_Next.Visible = false;

            FitImage();
        }
        /// <summary>
        /// The toolbar handlers raise ChangedEvent, but the public ScaleUp, ScaleDown and ScaleFit
        /// do not; a host can call Change to raise it itself.
        /// </summary>
        private void Ctrl_btnScaleUp_Click(object sender, EventArgs e)
        {
            ScaleImage(20);
            OnChanged(EventArgs.Empty);
        }

        private void Ctrl_btnScaleDown_Click(object sender, EventArgs e)
        {
            ScaleImage(-20);
            OnChanged(EventArgs.Empty);
        }

        private void Ctrl_btnFit_Click(object sender, EventArgs e)
        {
            FitImage();
            OnChanged(EventArgs.Empty);
        }

        public void ScaleUp()
        {
            ScaleImage(20);
        }

        public void ScaleDown()
        {
            ScaleImage(-20);
        }

        public void ScaleFit()
        {
            FitImage();
        }

        public void Change()
        {
            OnChanged(EventArgs.Empty);
        }

        public void SetImage(string FilePath, bool IsMulti = false, int ImageScale = IMAGE_SCALE_DEF, int ImageRotate = 0)
        {
            // When the same path is set again, the labels stay as they are and LoadImage runs with
            // ImageLoad false, so it only redraws outlines over the cached bitmap.
            var IsChange = _FileFullPath != FilePath;

            SuspendLayout();

            if (IsChange)
            {
                _FileFullPath = FilePath;
                Ctrl_FileName.Text = System.IO.Path.GetFileName(FilePath);
                Ctrl_FileName.Visible = IsMulti;
                Ctrl_Back.Visible = IsMulti;
                Ctrl_Next.Visible = IsMulti;
            }

            // A missing file clears outlines, the toolbar and both image references, but
            // _FileFullPath keeps the new path.
            if (string.IsNullOrEmpty(FilePath) || !File.Exists(FilePath))
            {
                rectPoint.Clear();
                ImageReset();
                ResumeLayout();
                _ImageCache = null;
                Ctrl_Picture.Image = null;
                return;
            }

            // Unique key for this request in processList.
            string id = Guid.NewGuid().ToString("N");

            // LoadImage is async void and not awaited, so SetImage returns before the image
            // appears.
            LoadImage(FilePath, ImageScale, ImageRotate, id, IsChange);

            ResumeLayout();
        }
        private async void LoadImage(string FilePath, int ImageScale, int ImageRotate, string id, bool ImageLoad = true)
        {
            Image bmp = null;

            try
            {
                // The work below runs on a pool thread. Code after the await resumes on the
                // caller's context, which for a UI-thread call is the UI thread, so it can touch
                // controls.
                await Task.Run(() =>
                {
                    // Enqueue step: spin until this thread holds syncObject, then append this id.
                    // The finally releases it on break and on continue alike, if this thread holds
                    // it.
                    while (true)
                    {
                        try
                        {
                            if (!Monitor.TryEnter(syncObject))
                            {
                                System.Threading.Thread.Sleep(1);
                                continue;
                            }

                            processList.Add(id);
                            break;
                        }
                        catch
                        {
                            continue;
                        }
                        finally
                        {
                            if (Monitor.IsEntered(syncObject)) Monitor.Exit(syncObject);
                        }
                    }

                    // Wait step: loop until this id is first in processList, so loads proceed in
                    // the order SetImage was called.
                    while (true)
                    {
                        try
                        {
                            if (!Monitor.TryEnter(syncObject))
                            {
                                System.Threading.Thread.Sleep(1);
                                continue;
                            }

                            if (processList.FindIndex((a) => a == id) != 0)
                            {
                                // Released before the sleep, so the loads ahead can take it.
                                Monitor.Exit(syncObject);
                                Thread.Sleep(1);
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }
                        catch
                        {
                            continue;
                        }
                        finally
                        {
                            if (Monitor.IsEntered(syncObject)) Monitor.Exit(syncObject);
                        }
                    }

                    try
                    {
                        if (ImageLoad)
                        {
                            // A file that fails to load leaves no cache, so the previous file's
                            // bitmap is not shown under this name.
                            _ImageCache = null;
                            using (var fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
                            {
                                // The file is copied into memory before the Bitmap is built, so
                                // the FileStream can close when the using ends; GDI+ needs its
                                // source stream to stay open for the bitmap's lifetime.
                                var m = new MemoryStream();

                                fs.CopyTo(m);

                                var imageBmp = new Bitmap(m);

                                try
                                {
                                    // Reading PropertyItems can throw for formats without
                                    // metadata; the empty catch keeps the image unrotated in that
                                    // case.
                                    var Props = imageBmp.PropertyItems;

                                    foreach (var p in Props)
                                    {
                                        if (p.Id == 0x0112) //0x0112 : Orientation
                                        {
                                            switch (p.Value[0])
                                            {
                                                case 3: //180回転
                                                    imageBmp.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                                    break;
                                                case 6: //90度回転
                                                    imageBmp.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                                    break;
                                                case 8: //270度回転
                                                    imageBmp.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                                    break;
                                                default: //回転なし
                                                    break;
                                            }
                                        }
                                    }
                                }
                                catch { }

                                _ImageCache = imageBmp;
                            }
                        }

                        // A 3 px red outline is drawn for each area onto a full-size copy, which
                        // is the image shown, so _ImageCache itself stays upright and unmarked for
                        // later redraws. A repeat with no areas shows nothing new, so it makes none.
                        if (_ImageCache != null && (ImageLoad || rectPoint.Count != 0))
                        {
                            bmp = new Bitmap(_ImageCache);
                            using (var g = System.Drawing.Graphics.FromImage(bmp))
                            using (var redBrush = new SolidBrush(Color.FromArgb(255, 255, 0, 0)))
                            using (var redPen = new Pen(redBrush, 3))
                            {
                                foreach (var r in rectPoint)
                                {
                                    g.DrawPolygon(redPen, r.Positions());
                                }
                            }
                        }

                    }
                    catch { }
                    //完了後自分をリストから削除する
                    while (true)
                    {

                        try
                        {
                            if (!Monitor.TryEnter(syncObject))
                            {
                                System.Threading.Thread.Sleep(1);
                                continue;
                            }

                            processList.Remove(id);
                            break;
                        }
                        catch
                        {
                            continue;
                        }
                        finally
                        {
                            if (Monitor.IsEntered(syncObject)) Monitor.Exit(syncObject);
                        }
                    }
                });

                // A repeat of the same path with no areas has nothing new to show, so the display
                // is left unchanged.
                if (!ImageLoad && rectPoint.Count == 0)
                {
                    return;
                }

                // Drops the result when the user moved to another file while this load was waiting
                // or running.
                if (_FileFullPath == FilePath)
                {
                    // Only the copy is shown, never the cache itself. With no copy, as after a
                    // failed load, the picture is empty and the toolbar stays hidden.
                    Ctrl_Picture.Image = bmp;
                    Ctrl_toolbarScale.Visible = Ctrl_Picture.Image != null;

                    if (ImageLoad)
                    {
                        FitImage(false);
                    }
                }

                if (_FileFullPath == FilePath && Ctrl_Picture.Image != null)
                {
                    if (ImageLoad)
                    {
                        // The fit has just reset the scale to 100, so a requested 140 becomes a
                        // +40 step through ScaleImage.
                        ScaleImage(ImageScale - IMAGE_SCALE_DEF);
                    }


                    // RotateFlip changes the displayed copy in place.
                    switch (ImageRotate)
                    {
                        case 1:     //90°
                            imageRotate = 1;
                            Ctrl_Picture.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            break;
                        case 2:     //180°
                            imageRotate = 2;
                            Ctrl_Picture.Image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            break;
                        case 3:     //270°
                            imageRotate = 3;
                            Ctrl_Picture.Image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                            break;
                        default:    //None
                            imageRotate = 0;
                            Ctrl_Picture.Image.RotateFlip(RotateFlipType.RotateNoneFlipNone);
                            break;
                    }

                    Ctrl_Picture.Refresh();

                }
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user with its stack trace, and the picture and
                // toolbar are cleared.
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
                ImageReset();
            }
        }

        private void ImageReset()
        {
            Ctrl_Picture.Image = null;
            Ctrl_toolbarScale.Visible = false;
        }

        /// <summary>
        /// Docking with Zoom makes the PictureBox fill the control and keep the image's aspect
        /// ratio, so no size math is needed. Callers pass false when they manage layout suspension
        /// themselves.
        /// </summary>
        private void FitImage(bool IsSuspend = true)
        {
            if (string.IsNullOrEmpty(_FileFullPath)) return;

            if (IsSuspend)
            {
                SuspendLayout();
            }

            imageScale = IMAGE_SCALE_DEF;

            Ctrl_Picture.Dock = DockStyle.Fill;
            Ctrl_Picture.SizeMode = PictureBoxSizeMode.Zoom;

            if (IsSuspend)
            {
                ResumeLayout();
            }
        }

        public int ImageScale
        {
            get { return imageScale; }
            // Does nothing until an image is displayed; otherwise it passes value minus the current
            // scale to ScaleImage, which applies the 30 to 500 bounds.
            set
            {
                if (Ctrl_Picture.Image != null)
                {
                    ScaleImage(value - imageScale);
                }
            }
        }

        public int ImageRotate
        {
            get { return imageRotate; }
            // Records the quarter-turn index, or 0 for anything outside 1 to 3, and turns the
            // displayed bitmap in place by that amount.
            set
            {

                if (Ctrl_Picture.Image != null)
                {
                    switch (value)
                    {
                        case 1:     //90°
                            imageRotate = 1;
                            Ctrl_Picture.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            break;
                        case 2:     //180°
                            imageRotate = 2;
                            Ctrl_Picture.Image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            break;
                        case 3:     //270°
                            imageRotate = 3;
                            Ctrl_Picture.Image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                            break;
                        default:    //None
                            imageRotate = 0;
                            Ctrl_Picture.Image.RotateFlip(RotateFlipType.RotateNoneFlipNone);
                            break;
                    }

                    Ctrl_Picture.Refresh();

                }
            }
        }

        /// <param name="Percent">サイズ変更を行うパーセント値（> 0 : 拡大, 0 : ステイ, < 0 : 縮小）</param>
        private void ScaleImage(int Percent)
        {
            if (string.IsNullOrEmpty(_FileFullPath)) return;

            if (Percent == 0) return;

            // Steps outside 30 to 500 are refused whole. From 100 in steps of 20, the reachable
            // range is 40 to 500.
            var scale = imageScale + Percent;

            if (scale < 30 || 500 < scale)
            {
                return;
            }

            imageScale = scale;

            SuspendLayout();

            // Example with a 354x430 control at 120: ceil(424.8) - 28 = 397 wide and 516 - 28 =
            // 488 high.
            Ctrl_Picture.Width = (int)Math.Ceiling(this.Width * imageScale / 100.0) - IMAGE_PADDING * 2;
            Ctrl_Picture.Height = (int)Math.Ceiling(this.Height * imageScale / 100.0) - IMAGE_PADDING * 2;

            // A picture smaller than the control on both axes is centred. Going from 100 to 80
            // gives 256x316, placed at (49, 57).
            if (Ctrl_Picture.Width < this.Width && Ctrl_Picture.Height < this.Height)
            {
                if (Ctrl_Picture.Dock == DockStyle.Fill)
                {
                    Ctrl_Picture.Dock = DockStyle.None;
                }

                Ctrl_Picture.Location = new Point((this.Width - Ctrl_Picture.Width) / 2, (this.Height - Ctrl_Picture.Height) / 2);
            }
            else
            {
                // When zooming beyond the control, the picture is moved up and left by half the
                // growth to keep the view centred. Going from 100 to 120, addW = 71 and addH = 86,
                // so the first undock puts it at (-35 + 14, -43 + 14) = (-21, -29).
                var addW = (int)Math.Ceiling(this.Width * Percent / 100.0);
                var addH = (int)Math.Ceiling(this.Height * Percent / 100.0);

                if (Ctrl_Picture.Dock == DockStyle.Fill)
                {
                    Ctrl_Picture.Dock = DockStyle.None;
                    Ctrl_Picture.Location = new Point((-1 * addW) / 2 + IMAGE_PADDING, (-1 * addH) / 2 + IMAGE_PADDING);
                }
                else
                {
                    Ctrl_Picture.Location = new Point(Ctrl_Picture.Location.X + ((-1 * addW) / 2), Ctrl_Picture.Location.Y + ((-1 * addH) / 2));
                }
            }

            ResumeLayout();
        }

        private void Ctrl_Picture_MouseDown(object sender, MouseEventArgs e)
        {
            // Drag starts only once ScaleImage has undocked the picture and it is at least as
            // large as the control on one axis.
            if (e.Button == MouseButtons.Left
                && Ctrl_Picture.Dock != DockStyle.Fill
                && (Ctrl_Picture.Width >= this.Width || Ctrl_Picture.Height >= this.Height)
                )
            {
                isDragging = true;
                diffPoint = e.Location;
            }
        }

        private void Ctrl_Picture_MouseMove(object sender, MouseEventArgs e)
        {
            if (!isDragging) return;

            // The mouse coordinates are relative to the picture, so shifting it by the cursor's
            // offset from the grab point keeps that point under the cursor. For example, a grab at
            // (10, 10) with the cursor moving to (15, 12) shifts the picture by (5, 2).
            var x = Ctrl_Picture.Location.X + e.X - diffPoint.Value.X;
            var y = Ctrl_Picture.Location.Y + e.Y - diffPoint.Value.Y;

            Ctrl_Picture.Location = new Point(x, y);
        }

        private void Ctrl_Picture_MouseUp(object sender, MouseEventArgs e)
        {
            isDragging = false;
        }

        /// <summary>
        /// While zoomed by hand, size is recomputed from imageScale without the padding, and the
        /// picture is recentred only if it is smaller; a docked picture is refitted.
        /// </summary>
        private void ImageView_Resize(object sender, EventArgs e)
        {
            if (Ctrl_Picture.Dock != DockStyle.Fill)
            {
                SuspendLayout();

                Ctrl_Picture.Width = (int)Math.Ceiling(this.Width * imageScale / 100.0);
                Ctrl_Picture.Height = (int)Math.Ceiling(this.Height * imageScale / 100.0);
                if (Ctrl_Picture.Width < this.Width && Ctrl_Picture.Height < this.Height)
                {
                    Ctrl_Picture.Location = new Point((this.Width - Ctrl_Picture.Width) / 2, (this.Height - Ctrl_Picture.Height) / 2);
                }
                ResumeLayout();
            }
            else
            {
                FitImage();
            }
        }

        private void Ctrl_btnRotate90_Click(object sender, EventArgs e)
        {
            // Wraps from 3 back to 0 so imageRotate stays a quarter-turn index.
            imageRotate++;
            if (imageRotate > 3) imageRotate = 0;
            Ctrl_Picture.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);

            Ctrl_Picture.Refresh();
            OnChanged(EventArgs.Empty);
        }

        private void Ctrl_btnRotate270_Click(object sender, EventArgs e)
        {
            imageRotate--;
            if (imageRotate < 0) imageRotate = 3;
            Ctrl_Picture.Image.RotateFlip(RotateFlipType.Rotate270FlipNone);

            Ctrl_Picture.Refresh();
            OnChanged(EventArgs.Empty);
        }

        private void Ctrl_Back_Click(object sender, EventArgs e)
        {
            // Pre-decrement with wrap: with 3 files, Back from index 0 goes to -1 and then to 2.
            SetImage(imageFileList[(--imageIndex < 0 ? (imageIndex = imageFileList.Count - 1) : imageIndex)], true, IMAGE_SCALE_DEF);
        }

        private void Ctrl_Next_Click(object sender, EventArgs e)
        {
            // Next from the last index 2 of 3 files reaches 3 and wraps to 0.
            SetImage(imageFileList[(++imageIndex >= imageFileList.Count ? (imageIndex = 0) : imageIndex)], true, IMAGE_SCALE_DEF);
        }

        /// <summary>
        /// Returns 0 when the stream ends with the JPEG end-of-image marker FF D9. Otherwise it
        /// reads the last 10 bytes as UTF-8 decimal text and parses them, returning 0 if they are
        /// not a number. The stream must be seekable and at least 10 bytes long, because the seeks
        /// sit outside the try.
        /// </summary>
        public long GetTextLength(Stream ImageData)
        {
            var checkHexTail = new byte[2];
            var pictureTail = new byte[] { 0xFF, 0xD9 };

            ImageData.Seek(-2, SeekOrigin.End);
            ImageData.Read(checkHexTail, 0, checkHexTail.Length);

            if (checkHexTail.SequenceEqual(pictureTail))
            {
                return 0;
            }

            var checkTextLength = new byte[10];
            ImageData.Seek(-10, SeekOrigin.End);
            ImageData.Read(checkTextLength, 0, checkTextLength.Length);

            try
            {
                return long.Parse(Encoding.UTF8.GetString(checkTextLength));
            }
            catch
            {
                return 0;
            }

        }

    }

    /// <summary>
    /// Four corners of a marked area, in the bitmap's pixel coordinates.
    /// </summary>
    public class RectPoint
    {
        public Point TopLeft;
        public Point TopRight;
        public Point BottomLeft;
        public Point BottomRight;

        /// <summary>
        /// Corners are returned in perimeter order, with BottomRight before BottomLeft, so
        /// DrawPolygon traces the outline without crossing itself.
        /// </summary>
        public Point[] Positions()
        {
            var pList = new List<Point>() { TopLeft, TopRight, BottomRight, BottomLeft };

            return pList.ToArray();
        }
    }
}
