/*
 * Tests a Home form, called the fish, by raising its protected mouse events through a subclass.
 * Between events the message loop is pumped so the timer can tick, and the tests check where the
 * form ends up on the screen. The cases are swimming in from the left, turning at the right and
 * top edges, following a drag, and being removed by a right-click or a double-click. Each test
 * gets a fresh shown form from the constructor, and Dispose releases it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace MyGoldfish.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so no fish state carries over between tests.
    /// </summary>
    public class HomeTests : IDisposable
    {
        /// <summary>
        /// Raises the protected mouse events, which reach the handlers Home's constructor hooks up.
        /// </summary>
        private class TestHome : Home
        {
            public void Press(MouseButtons button, int x, int y)
            {
                this.OnMouseDown(new MouseEventArgs(button, 1, x, y, 0));
            }

            public void MoveTo(int x, int y)
            {
                // Moves report the left button as held, with a click count of zero.
                this.OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, x, y, 0));
            }

            public void Release(int x, int y)
            {
                this.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            }

            public void DoubleClickIt()
            {
                this.OnDoubleClick(EventArgs.Empty);
            }
        }

        private readonly TestHome fish;

        public HomeTests()
        {
            this.fish = new TestHome();
            // Showing the form creates its window, which the timer and events need while Pump
            // runs.
            this.fish.Show();
        }

        public void Dispose()
        {
            this.fish.Dispose();
        }

        /// <summary>
        /// Lets the timer tick for a while, or until done holds. An exception that a tick throws
        /// comes out of DoEvents.
        /// </summary>
        private void Pump(int milliseconds, Func<bool> done = null)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The loop stops at whichever comes first, the time limit or done; a null done always
            // runs the full time.
            while (watch.ElapsedMilliseconds < milliseconds && (done == null || !done())) {
                Application.DoEvents();
                // The sleep lets real time pass between pumps so that timer intervals can elapse.
                System.Threading.Thread.Sleep(5);
            }
        }

        private static Rectangle Area
        {
            get { return Screen.PrimaryScreen.WorkingArea; }
        }

        /// <summary>
        /// Drags the fish by (dx, dy) from a grab point inside it and lets go.
        /// </summary>
        private void Drag(int dx, int dy)
        {
            // The grab point (10, 10) lies inside the 100 by 100 fish, so moving the mouse shifts
            // the form by (dx, dy).
            this.fish.Press(MouseButtons.Left, 10, 10);
            this.fish.MoveTo(10 + dx, 10 + dy);
            this.fish.Release(10 + dx, 10 + dy);
        }

        [Fact]
        public void SwimsInFromTheLeftEdgeAtMidHeight()
        {
            Assert.Equal(new Size(100, 100), this.fish.Size);
            // This waits up to one second for the fish to sit partly off the left edge.
            this.Pump(1000, () => this.fish.Left < 0);
            Assert.InRange(this.fish.Left, -this.fish.Width, -1);
            Assert.InRange(this.fish.Top, Area.Height / 2 - this.fish.Height, Area.Height / 2 + this.fish.Height);
            for (int i = 0; i < 3; i++) {
                int before = this.fish.Left;
                this.Pump(300);
                Assert.True(this.fish.Left > before, "the fish should keep swimming right");
            }
        }

        [Fact]
        public void TurnsPastTheRightEdgeAndIsPushedBackFromTheTop()
        {
            this.Pump(200);
            // This dx puts Left at Area.Width + Width, fully past the right edge; for example,
            // Left -50, Width 100 and Area.Width 1920 give dx 2070 and a final Left of 2020.
            this.Drag(Area.Width + this.fish.Width - this.fish.Left, 0);
            int released = this.fish.Left;
            this.Pump(300);
            Assert.True(this.fish.Left < released, "past the right edge the fish should swim left");

            // This moves Top to -2 * Height, for example from 500 to -200, above the screen.
            this.Drag(0, -(this.fish.Top + 2 * this.fish.Height));
            released = this.fish.Top;
            this.Pump(300);
            Assert.True(this.fish.Top > released, "above the top the fish should drift down");
        }

        [Fact]
        public void FollowsTheDragAndSwimsOnWhenLetGo()
        {
            this.Pump(200);
            this.fish.Press(MouseButtons.Left, 10, 10);
            Point start = this.fish.Location;
            this.fish.MoveTo(40, 30);
            // Moving the mouse from (10, 10) to (40, 30) shifts the form by (30, 20).
            Assert.Equal(new Point(start.X + 30, start.Y + 20), this.fish.Location);
            this.Pump(300);
            // While the button is held, ticks leave the fish where it was dragged.
            Assert.Equal(new Point(start.X + 30, start.Y + 20), this.fish.Location);

            this.fish.Release(40, 30);
            this.Pump(300);
            Assert.NotEqual(start.X + 30, this.fish.Left);
        }

        [Fact]
        public void IsRemovedByRightClickOrDoubleClickButNotByClose()
        {
            // Close neither disposes nor hides the fish, as the next asserts check.
            this.fish.Close();
            this.Pump(100);
            Assert.False(this.fish.IsDisposed);
            Assert.True(this.fish.Visible);

            this.fish.Press(MouseButtons.Right, 10, 10);
            // A right press disposes the fish at once, without any pumping.
            Assert.True(this.fish.IsDisposed);

            // A second form is needed because the first one is already disposed.
            TestHome other = new TestHome();
            other.Show();
            other.DoubleClickIt();
            Assert.True(other.IsDisposed);
            Point gone = other.Location;
            this.Pump(300);
            // Once disposed, the form no longer moves.
            Assert.Equal(gone, other.Location);
        }
    }
}
