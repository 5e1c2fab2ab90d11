/*
 * Declares P/Invoke entry points for the Windows CE system libraries coredll.dll and aygshell.dll,
 * with the sequential structs, flags and constants they take. Home uses GetDCCE, BitBlt with
 * TernaryRasterOperations values, and ReleaseDC to draw on the screen. The other declarations
 * cover layered windows, alpha blending, full-screen control and window handling.
 */
using System;
using System.Runtime.InteropServices;

namespace PlatformAPIs
{
    public class PlatformAPIs
    {
        /// <summary>
        /// Sequential layout keeps cx then cy in memory, matching the native SIZE struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Size
        {
            public int cx, cy;
            public Size(int x, int y) {
                this.cx = x;
                this.cy = y;
            }
        };

        /// <summary>
        /// Same layout as the native POINT, so it can be passed by ref to UpdateLayeredWindow.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Point
        {
            public int x;
            public int y;
            public Point(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        public enum ShowWindowFlags:int
        {
            SW_HIDE =0,
            SW_SHOW = 1
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BLENDFUNCTION
        {
            public byte BlendOp;
            //原图混合类型
            public byte BlendFlags;
            //习惯为0
            public byte SourceConstantAlpha;
            //原图层透明度：0为透明  255不透明
            public byte AlphaFormat;
        };

        /// <summary>
        /// AC_SRC_OVER goes in BlendOp, AC_SRC_ALPHA in AlphaFormat when the source has per-pixel
        /// alpha, and ULW_ALPHA in UpdateLayeredWindow's dwFlags.
        /// </summary>
        public const byte AC_SRC_OVER = 0x00;
        public const int ULW_ALPHA = 0x00000002;
        public const byte AC_SRC_ALPHA = 0x01;
        [DllImport("coredll.dll")]
        public static extern int AlphaBlend(IntPtr hdcDest, int xDest, int yDest, int cxDest, int cyDest,
		    IntPtr hdcSrc, int xSrc, int ySrc, int cxSrc, int cySrc, BLENDFUNCTION blendFunction);

        [DllImport("aygshell.dll", SetLastError = true)]
        public extern static bool SHFullScreen(IntPtr hwnd, int state);
        
        /// <summary>
        /// Flags are combined with | and passed to SHFullScreen as an int; SwRestore, 0x9, is the
        /// same bit pattern as ShowTaskbar | HideSipButton.
        /// </summary>
        [Flags]
        public enum FullScreenFlags
        {
            SwHide = 0x00000000,
            ShowTaskbar = 0x00000001,
            HideTaskbar = 0x00000002,

            ShowSipButton = 0x00000004,
            HideSipButton = 0x00000008,
            SwRestore = 0x00000009,

            ShowStartIcon = 0x00000010,
            HideStartIcon = 0x00000020
        }

        [DllImport("coredll.dll", SetLastError = true)]
        public extern static IntPtr FindWindowW(string lpClass, string lpWindow);
        
        [DllImport("coredll.dll", SetLastError = true)]
        public extern static IntPtr GetForegroundWindow();

        [DllImport("coredll.dll", SetLastError = false)]
        public extern static bool EnableWindow(IntPtr hwnd, bool bEnable);

        [DllImport("coredll.dll", SetLastError = false, CharSet = CharSet.Auto)]
        public static extern bool ShowWindow(IntPtr hwnd, int nCmdShow);

        /// <summary>
        /// Renamed entry point for GetDC; a zero hWnd gives a screen DC that must go back through
        /// ReleaseDC.
        /// </summary>
        [DllImport("coredll", EntryPoint = "GetDC", SetLastError = true)]
        public extern static IntPtr GetDCCE(IntPtr hWnd);


        [DllImport("coredll.dll")]
        public extern static IntPtr GetDesktopWindow();

        [DllImport("coredll.dll")]
        public extern static IntPtr CreateCompatibleDC(IntPtr hdc);
        
        [DllImport("coredll", SetLastError = true)]
        public extern static IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

        [DllImport("coredll", SetLastError = true)]
        public extern static IntPtr DeleteObject(IntPtr hObject);

        [DllImport("coredll", SetLastError = true)]
        public extern static int DeleteDC(IntPtr hdc);

        /// <summary>
        /// Both ReleaseDC declarations bind the same export name, and overload resolution picks one
        /// by argument count.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        public extern static IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("coredll.dll", SetLastError = true)]
        public extern static void ReleaseDC(IntPtr hDC);
        
        [DllImport("coredll.dll")]
        public extern static int UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref Point pptDst, ref Size psize, IntPtr hdcSrc, ref Point pptSrc, int crKey, ref BLENDFUNCTION pblend, int dwFlags);
        
        /// <summary>
        /// Renamed entry point for SetBkColor; crColor is a COLORREF packed into an int.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "SetBkColor", SetLastError = true)]
        public extern static uint SetBkColorCE(IntPtr hdc, int crColor);

        /// <summary>
        /// dwRop is a uint, so callers cast a TernaryRasterOperations value. A nonzero return means
        /// success, and with SetLastError set, Marshal.GetLastWin32Error holds the reason for a
        /// failure.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        public extern static int BitBlt(IntPtr hdcDest,
            int nXDest,
            int nYDest,
            int nWidth,
            int nHeight,
            IntPtr hdcSrc,
            int nXSrc,
            int nYSrc,
            uint dwRop);

        /// <summary>
        /// Win32 raster codes: SRCCOPY copies the source, SRCAND ANDs it with the destination and
        /// SRCPAINT ORs it in, which are the three modes Home's mask drawing needs.
        /// </summary>
        public enum TernaryRasterOperations : uint
        {
            SRCCOPY = 0x00CC0020,
            SRCPAINT = 0x00EE0086,
            SRCAND = 0x008800C6,
            SRCINVERT = 0x00660046,
            SRCERASE = 0x00440328,
            NOTSRCCOPY = 0x00330008,
            NOTSRCERASE = 0x001100A6,
            MERGECOPY = 0x00C000CA,
            MERGEPAINT = 0x00BB0226,
            PATCOPY = 0x00F00021,
            PATPAINT = 0x00FB0A09,
            PATINVERT = 0x005A0049,
            DSTINVERT = 0x00550009,
            BLACKNESS = 0x00000042,
            WHITENESS = 0x00FF0062,
            MAX = 0x00EF0169,
        }

        [DllImport("coredll.dll")]
        public static extern bool UpdateWindow(IntPtr hWnd);

    }
}
