using System;

namespace Valnenix.Controls
{
    /// <summary>
    /// Migrated delegate used in PInvoke of dialog to browse folder
    /// </summary>
    delegate int BrowseCallback(IntPtr hwnd, int msg, IntPtr lParam, IntPtr lpData);
}
