using System;
using System.Windows.Forms;

namespace ModuleMonitorTool;

internal static class Program
{
    /// <summary>
    /// 应用程序入口
    /// </summary>
    [STAThread]
    static void Main()
    {
        // Applies the project's visual style and DPI settings; it must run before the first form
        // is created.
        ApplicationConfiguration.Initialize();
        Application.Run(new MainForm());
    }
}
