/*
 * Lists high-score entries and numbers each by its position, so the first entry is shown as rank
 * 1.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PhotoMemory;

public sealed record HighScoreRow(int Rank, int Score, string Name, int Level);

public partial class HighScoreWindow : Window
{
    public HighScoreWindow(IReadOnlyList<HighScoreEntry> entries)
    {
        InitializeComponent();
        HighScoreItems.ItemsSource = entries.Select((entry, index) => new HighScoreRow(index + 1, entry.Score, entry.Name, entry.Level)).ToList();
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        // Setting DialogResult closes a window shown with ShowDialog and returns true to its
        // caller.
        DialogResult = true;
    }
}
