using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>Native dark-mode support on Win10+ — ToolStrip/ListView were the
/// remaining elements still displaying in light theme even with explicit colors
/// assigned, since those controls draw with UxTheme APIs.</summary>
static class Shell {
    [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
    static extern int SetWindowTheme(IntPtr hWnd, string pszSubAppName, string pszSubIdList);
    [DllImport("user32.dll")]
    static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr w, IntPtr l);
    const int LVM_GETHEADER = 0x1000 + 0x001F;

    public static void Darkify(Control c) {
        Action apply = delegate {
            SetWindowTheme(c.Handle, "DarkMode_Explorer", null);
            // ListView's column header is a separate child window with its own visual style
            ListView lv = c as ListView;
            if (lv != null) {
                // The header is its own window, so it has to be fetched from the ListView and
                // themed separately.
                IntPtr header = SendMessage(lv.Handle, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
                if (header != IntPtr.Zero) SetWindowTheme(header, "DarkMode_ItemsView", null);
            }
        };
        // Theme calls need a window handle; if none exists yet, applying is deferred until it is
        // created. It also runs again whenever the handle is recreated.
        if (c.IsHandleCreated) apply(); else c.HandleCreated += delegate { apply(); };
    }
}
