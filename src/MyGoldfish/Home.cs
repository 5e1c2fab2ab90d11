/*
 * Walks an animated sprite across the primary screen in a small borderless, topmost window,
 * painting each frame straight onto the screen with a mask instead of through normal form
 * painting. The constructor loads right- and left-facing image strips and their masks from the
 * assembly's folder, sizes the window to one frame and starts a 50 ms timer. Each tick moves the
 * window unless it is being dragged, lets FixLeftTop turn it at the screen edges, advances the
 * frame index and hands the current frame and mask to SetBits. SetBits keeps the background under
 * the sprite in membitmap between calls. Releasing a drag starts a short fast burst.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using PlatformAPIs;
using System.Reflection;

namespace MyGoldfish
{
    public partial class Home : Form
    {
        private IContainer components;
        private bool mouseDown;
        /// <summary>
        /// Press position in client coordinates; the window moves with the cursor, so each
        /// MouseMove offset from this point is the drag distance.
        /// </summary>
        private Point oldPoint = new Point(0,0);
        private bool haveHandle = false;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = Color.Black;
            this.ClientSize = new System.Drawing.Size(72, 42);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Home";
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Floats let fractional steps such as 0.5 px add up across ticks before they are truncated
        /// into Left and Top.
        /// </summary>
        private float left;
        private float top;

        /// <summary>
        /// stepX is a magnitude; toRight supplies the sign.
        /// </summary>
        private float stepY = 0;
        private float stepX = 2;

        private Timer timerSpeed = new Timer();
        private Random random = new Random();
        
        /// <summary>
        /// Ticks since the pace last changed; when count passes MaxCount a new speed and drift are
        /// drawn.
        /// </summary>
        private int count = 0;
        private int MaxCount = 50;
        private bool speedMode = false;
        /// <summary>
        /// True until the first SetBits call, which has no saved background yet and captures one
        /// from the screen.
        /// </summary>
        private bool firstflag = true;
        private bool toRight = true;

        /// <summary>
        /// Screen position of the previous SetBits call, used to shift the saved background by the
        /// distance moved.
        /// </summary>
        private int prevtoplocx;
        private int prevtoplocy;

        /// <summary>
        /// Cancelling every close request keeps the window up; it only goes away through Dispose,
        /// on a double-click or a right-button press.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            base.OnClosing(e);
            haveHandle = false;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            haveHandle = true;
        }

        /// <summary>
        /// Left empty so the form does not fill its area with the black BackColor on repaint.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        #region -- Bitmap for transparency

        /// <summary>
        /// The screen area under the sprite at its last drawn position, without the sprite, one
        /// frame in size.
        /// </summary>
        private Bitmap membitmap;

        private int frameCount = 20;
        private int frame = 0;
        private int frameWidth = 100;
        private int frameHeight = 100;
        private Image myleft ;
        private Image myright;
        private Image myright_mask;
        private Image myleft_mask;
        /// <summary>
        /// Buffers reused for every frame, so no bitmap is allocated per tick.
        /// </summary>
        private Bitmap frameBitmap;
        private Bitmap frameBitmap_mask;
        private Graphics frameGraphics;
        private Graphics frameGraphics_mask;

        public Home()
        {
            this.InitializeComponent();
            // Images are read from the folder holding the running assembly, not from the working
            // directory.
            string path = System.IO.Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            myleft_mask = new Bitmap(Path.Combine(path, "Left_mask.jpg"));
            myright_mask = new Bitmap(Path.Combine(path, "Right_mask.jpg"));
            myleft = new Bitmap(Path.Combine(path, "Left.jpg"));
            myright = new Bitmap(Path.Combine(path, "Right.jpg"));
            this.TopMost = true;
            this.toRight = true;
            frame = 0;
            // Each image is a strip of frameCount equal frames. For example, a 2000 px wide strip
            // gives 100 px frames.
            frameWidth = FullImage.Width/frameCount;
            // Frame size comes from the right-facing strip, because toRight is true here, and is
            // used for both directions.
            frameHeight = FullImage.Height;
            this.Width = frameWidth;
            this.Height = frameHeight;
            membitmap = new Bitmap(frameWidth,frameHeight);
            // Starting one frame width left of the screen makes the sprite walk in from the left
            // edge.
            left = -frameWidth;
            top = Screen.PrimaryScreen.WorkingArea.Height/2.0f;
            frameBitmap = new Bitmap(frameWidth, frameHeight);
            frameBitmap_mask = new Bitmap(frameWidth, frameHeight);
            frameGraphics = Graphics.FromImage(frameBitmap);
            frameGraphics_mask = Graphics.FromImage(frameBitmap_mask);
            // Adding the timer to components ties its lifetime to the form's Dispose.
            components.Add(timerSpeed);
            timerSpeed.Interval = 50;
            timerSpeed.Enabled = true;
            timerSpeed.Tick+= new EventHandler(timerSpeed_Tick);
            this.DoubleClick += new EventHandler(my_DoubleClick);
            this.MouseDown += new MouseEventHandler(my_MouseDown);
            this.MouseUp += new MouseEventHandler(my_MouseUp);
            this.MouseMove += new MouseEventHandler(my_MouseMove);
        }

        private Image FullImage
        {
            get {
                if (toRight) return myright;
                else return myleft;
            }
        }

        private Image FullImage_mask {
            get {
                if (toRight) return myright_mask;
                else return myleft_mask;
            }
        }

        public Bitmap FrameImage
        {
            get
            {
                // Copies frame number frame out of the strip; with 100 px frames, frame 3 starts
                // at x 300. The same frameBitmap is overwritten and returned on each read.
                frameGraphics.DrawImage(FullImage , 0, 0, new Rectangle(frameWidth * frame, 0, (frameWidth * frame) + frameWidth, frameHeight), GraphicsUnit.Pixel);
                return frameBitmap;
            }
        }

        public Bitmap FrameImage_mask {
            get {
                frameGraphics_mask.DrawImage(FullImage_mask, 0, 0, new Rectangle(frameWidth * frame, 0, (frameWidth * frame) + frameWidth, frameHeight), GraphicsUnit.Pixel);
                return frameBitmap_mask;
            }
        }
        #endregion

        private void my_DoubleClick(object sender, EventArgs e)
        {
            this.Dispose();
        }
        private void my_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseDown) {
                this.Left += e.X - oldPoint.X;
                this.Top += e.Y - oldPoint.Y;
                left = this.Left;
                top = this.Top;
                FixLeftTop();
            }
        }

        private void my_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right) this.Dispose();
            oldPoint = new Point(e.X, e.Y);
            mouseDown = true;
        }

        private void my_MouseUp(object sender, MouseEventArgs e)
        {
            count = 0;
            // A release starts a burst of ticks every 2 to 21 ms for 40 to 109 ticks; the tick
            // handler then restores 50 ms.
            MaxCount = random.Next(70) + 40;
            timerSpeed.Interval = random.Next(20) + 2;
            speedMode = true;
            mouseDown = false;
        }

        private void timerSpeed_Tick(object sender, EventArgs e)
        {
            // Position is frozen while dragging, but the frame still advances below, so the
            // animation keeps playing under the cursor.
            if (!mouseDown) {
                count++;
                if (count > MaxCount) {
                    this.MaxCount = random.Next(70) + 30;
                    if (speedMode) {
                        timerSpeed.Interval = 50;
                    }
                    count = 0;
                    // stepX falls in [0.5, 3.5) px per tick and stepY in [-0.25, 0.25), so the
                    // walk is mostly sideways with a slight drift.
                    stepX = (float)random.NextDouble()*3 + 0.5f;
                    stepY = ((float)random.NextDouble() - 0.5f)*0.5f;
                   
                }

                left += (toRight ? 1 : -1) * stepX;
                top += stepY;
                FixLeftTop();
                this.Left = (int)left;
                this.Top = (int)top;
            }

            frame++;
            if (frame >= frameCount) frame = 0;
            // Both properties read frame and toRight, which FixLeftTop may have just reset.
            SetBits(FrameImage ,FrameImage_mask);
        }

        /// <summary>
        /// Turns only after the sprite is fully off screen: with an 800 px working area, a
        /// right-walker at left 801 turns, and a left-walker turns once left drops below
        /// -frameWidth. Leaving the top or bottom forces a 1 px vertical step back in, and
        /// resetting count holds it for a whole MaxCount period.
        /// </summary>
        private void FixLeftTop() {
            if (toRight) {
                if (left > Screen.PrimaryScreen.WorkingArea.Width) {
                    this.toRight = false;
                    this.frame = 0;
                    this.count = 0;
                }
            }
            else {
                if (left < -frameWidth) {
                    this.toRight = true;
                    this.frame = 0;
                    this.count = 0;
                }
            }
            if (top < -frameHeight) {
                stepY = 1;
                count = 0;
            }
            else if (top > Screen.PrimaryScreen.WorkingArea.Height) {
                stepY = -1;
                count = 0;
            }
        }

        #region -- Alpha Blending

        public void SetBits(Bitmap bitmap, Bitmap bitmap_mask) {
            Bitmap destBitmap = new Bitmap(bitmap.Width, bitmap.Height); 
            Graphics g1 = Graphics.FromImage(bitmap);
            Graphics g1_mask = Graphics.FromImage(bitmap_mask);
            Graphics g2 = Graphics.FromImage(membitmap);
            Graphics g3 = Graphics.FromImage(destBitmap);

            // GetDC with a null window handle returns a DC for the whole screen, so all drawing
            // goes onto the display itself.
            IntPtr screenDC = PlatformAPIs.PlatformAPIs.GetDCCE(IntPtr.Zero);
            IntPtr hBitmap = g1.GetHdc();
            IntPtr hBitmap_mask = g1_mask.GetHdc();
            IntPtr hMemBitmap = g2.GetHdc();
            IntPtr hDestBitmap = g3.GetHdc();
            try {
                PlatformAPIs.PlatformAPIs.Point topLoc = new PlatformAPIs.PlatformAPIs.Point(this.Left, this.Top);

                if (!firstflag) {
                    // Grabs the screen at the new position, which may still show parts of the
                    // previous sprite.
                    PlatformAPIs.PlatformAPIs.BitBlt(hDestBitmap, 0, 0, bitmap.Width, bitmap.Height, screenDC, topLoc.x, topLoc.y, (uint)PlatformAPIs.PlatformAPIs.TernaryRasterOperations.SRCCOPY);
                    // Overlays the saved background shifted by the movement: after a 2 px move
                    // right, column 0 takes column 2 of membitmap, hiding the old sprite where the
                    // two positions overlap.
                    PlatformAPIs.PlatformAPIs.BitBlt(hDestBitmap, 0, 0, bitmap.Width, bitmap.Height, hMemBitmap, topLoc.x - prevtoplocx, topLoc.y - prevtoplocy, (uint)PlatformAPIs.PlatformAPIs.TernaryRasterOperations.SRCCOPY);
                    // The rebuilt background is saved before the sprite is drawn on it, so the
                    // next call restores clean pixels.
                    PlatformAPIs.PlatformAPIs.BitBlt(hMemBitmap, 0, 0, membitmap.Width, membitmap.Height, hDestBitmap, 0, 0, (uint)PlatformAPIs.PlatformAPIs.TernaryRasterOperations.SRCCOPY);
                }
                else {
                    PlatformAPIs.PlatformAPIs.BitBlt(hMemBitmap, 0, 0, membitmap.Width, membitmap.Height, screenDC, topLoc.x, topLoc.y, (uint)PlatformAPIs.PlatformAPIs.TernaryRasterOperations.SRCCOPY);
                    firstflag = false;
                }
                prevtoplocx = topLoc.x;
                prevtoplocy = topLoc.y;
                
                // AND with the mask, then OR with the sprite. Where the mask is white, the
                // background survives if the sprite pixel is black. Where the mask is black, the
                // area is cleared so the sprite colour is written unchanged.
                PlatformAPIs.PlatformAPIs.BitBlt(hDestBitmap, 0, 0, destBitmap.Width, destBitmap.Height, hBitmap_mask, 0, 0, (uint)PlatformAPIs.PlatformAPIs.TernaryRasterOperations.SRCAND);
                PlatformAPIs.PlatformAPIs.BitBlt(hDestBitmap, 0, 0, destBitmap.Width, destBitmap.Height, hBitmap, 0, 0, (uint)PlatformAPIs.PlatformAPIs.TernaryRasterOperations.SRCPAINT);
                PlatformAPIs.PlatformAPIs.BitBlt(screenDC, topLoc.x, topLoc.y, bitmap.Width, bitmap.Height, hDestBitmap, 0, 0, (uint)PlatformAPIs.PlatformAPIs.TernaryRasterOperations.SRCCOPY);
            }
            finally {
                // Every handle is released even if a blit throws, since screen and GDI+ DCs are
                // held only for this call.
                PlatformAPIs.PlatformAPIs.ReleaseDC(IntPtr.Zero, screenDC);
                g1.ReleaseHdc(hBitmap);
                g1_mask.ReleaseHdc(hBitmap_mask);
                g2.ReleaseHdc(hMemBitmap);
                g3.ReleaseHdc(hDestBitmap);
                g1.Dispose();
                g1_mask.Dispose();
                g2.Dispose();
                g3.Dispose();
                destBitmap.Dispose();
            }
        }
       
        #endregion
    }
}
