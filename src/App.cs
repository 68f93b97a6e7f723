/*
 * Lets only one copy of the app run. Startup takes ownership of a named global mutex, and only the
 * process that creates it shows the main window. A later launch brings the running copy's window
 * forward and shuts down.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace PhotoMemory;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    public const string Title = "Photo Memory";

    private Mutex? _singleInstanceMutex;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        // Passing true makes the creating process own the mutex at once. The Global\ prefix makes
        // the name visible across user sessions, so a copy started in another session also finds
        // it.
        _singleInstanceMutex = new Mutex(true, @"Global\DravinexCodeLibrary.PhotoMemory.SingleInstance", out var createdNew);
        if (!createdNew)
        {
            // The handle is disposed and nulled here so that OnExit does not try to release a
            // mutex this process never owned.
            _singleInstanceMutex.Dispose();
            _singleInstanceMutex = null;

            ActivatePreviousInstance();
            Shutdown();
            return;
        }

        var window = new MainWindow();
        MainWindow = window;
        window.Show();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        _singleInstanceMutex?.ReleaseMutex();
        _singleInstanceMutex?.Dispose();
        base.OnExit(e);
    }

    [DllImport("user32.dll")]
    private static extern bool IsIconic(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    private const int SW_RESTORE = 9;

    /// <summary>
    /// Matches processes by this executable's process name and skips itself and any without a main
    /// window. It restores the first match if it is minimized, brings it to the front, then stops.
    /// </summary>
    private static void ActivatePreviousInstance()
    {
        using var current = Process.GetCurrentProcess();
        foreach (var process in Process.GetProcessesByName(current.ProcessName))
        {
            using (process)
            {
                if (process.Id == current.Id || process.MainWindowHandle == IntPtr.Zero)
                {
                    continue;
                }

                if (IsIconic(process.MainWindowHandle))
                {
                    ShowWindow(process.MainWindowHandle, SW_RESTORE);
                }

                SetForegroundWindow(process.MainWindowHandle);
                return;
            }
        }
    }
}
