/*
 * Declares the user32 ClientToScreen and MoveWindow functions for platform invoke. Its POINT holds
 * two 32-bit integers, which ClientToScreen rewrites in place through the ref parameter.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

internal static class Win32
{
    [DllImport("user32.dll", EntryPoint = "ClientToScreen")]
    internal static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);

    [DllImport("user32.dll", EntryPoint = "MoveWindow")]
    internal static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

    public struct POINT
    {
        public int X;
        public int Y;

        public POINT(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer and sends ties to the even one, so 2.5
        /// becomes 2 and 3.5 becomes 4.
        /// </summary>
        public POINT(Point pt)
        {
            X = Convert.ToInt32(pt.X);
            Y = Convert.ToInt32(pt.Y);
        }
    }
}
