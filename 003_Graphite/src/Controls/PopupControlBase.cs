/*
 * Gives windows a Close that raises CloseWindow instead of closing, hiding Window.Close for calls
 * made through this type. Its Maximize sets the window maximized when IsMaximized is false and
 * normal otherwise, then raises MaximizeWindow; IsMaximized is only read here.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Graphite.Controls
{
    public class PopupControlBase : Window
    {
        public event EventHandler CloseWindow;
        public event EventHandler MaximizeWindow;
        public bool IsMaximized = false;
        public void Close()
        {
            if (CloseWindow != null)
                CloseWindow(this, null);
        }
        public void Maximize()
        {
            if (IsMaximized == false)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                WindowState = WindowState.Normal;
            }
            if (MaximizeWindow != null)
                MaximizeWindow(this, null);
        }        
    }
}
