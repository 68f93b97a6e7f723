using System.Windows;

namespace PhotoMemory
{
	/// <summary>
	/// Small modal window that asks for a name for the high score list.
	/// </summary>
	public partial class NameInputWindow : Window
	{
		public string EnteredName { get; private set; } = string.Empty;

		public NameInputWindow(string caption, string prompt, string defaultValue = "")
		{
			InitializeComponent();
			Title = caption;
			PromptText.Text = prompt;
			NameTextBox.Text = defaultValue;
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			// Surrounding spaces are removed, so a name of only spaces is stored as empty.
			EnteredName = NameTextBox.Text.Trim();
			DialogResult = true;
		}
	}
}
