using System;
using System.Windows;

namespace Ixsavik.Shared;

public partial class AboutWindow : Window
{
    public AboutWindow(string appName, string version, int firstYear)
    {
        InitializeComponent();
        Title = $"Over {appName}";
        NameText.Text = appName;
        VersionText.Text = $"Versie {version}";
        CopyrightText.Text = $"© {firstYear}-{DateTime.Today.Year}";
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
        // Setting DialogResult closes a dialog opened with ShowDialog.
        DialogResult = true;
    }
}
