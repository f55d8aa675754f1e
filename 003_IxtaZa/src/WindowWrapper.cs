/*
 * Wraps a raw window handle in IWin32Window, so WinForms dialogs can take it as owner.
 */
using System;
using System.Windows.Forms;

namespace IxtaZa
{
    public class WindowWrapper : IWin32Window
    {
        private IntPtr _hwnd;

        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        public IntPtr Handle
        {
            get { return _hwnd; }
        }
    }
}
