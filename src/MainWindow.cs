/*
 * Runs a twelve-card memory game in a WPF window: six face images each appear on two cards, which
 * are laid out on a canvas, shuffled and shown face-up for a memorizing period before the game
 * timer hides them. After that, each game-timer tick drains the time bar by one, and a mismatched
 * pair drains two more when the card timer hides it again. Card_Click records the first and second
 * flip and scores matches and mismatches. When all pairs are matched, it adds bonuses, raises the
 * level and calls BeginGame again. When the bar empties, RefreshStatus sees the game is over and
 * runs the high-score check and list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Ixsavik.Shared;

namespace PhotoMemory
{
	public partial class MainWindow : Window
	{
		public const string CurrentVersion = "2026-10-20";

		private const int PairCount = 6;
		private const int CardCount = 12;
		private const int CardSize = 105;

		/// <summary>
		/// Ticks once to end the memorizing phase, then repeatedly to drain the time bar; NewGame,
		/// GameTimer_Tick and a level-up each reset its interval.
		/// </summary>
		private readonly DispatcherTimer _gameTimer = new() { Interval = TimeSpan.FromMilliseconds(6000) };
		/// <summary>
		/// Runs only while a mismatched pair is face-up; while it is enabled, Card_Click ignores
		/// clicks.
		/// </summary>
		private readonly DispatcherTimer _cardTimer = new() { Interval = TimeSpan.FromMilliseconds(1500) };
		private readonly BitmapImage[] _faceImages = new BitmapImage[PairCount];
		private readonly BitmapImage _backsideImage;
		private readonly Random _random = new();
		private readonly List<Image> _cards = new();
		/// <summary>
		/// Pair ids already found; a count equal to PairCount means the round is complete.
		/// </summary>
		private readonly HashSet<int> _matchedPairs = new();

		private bool _inGame;
		private bool _gameOver = true;
		private bool _practiceMode;
		/// <summary>
		/// -1 means no card is waiting for a partner; otherwise it holds the pair id of the first
		/// flipped card.
		/// </summary>
		private int _lastCardPairId = -1;
		private Image? _firstFlippedCard;
		private Image? _secondFlippedCard;

		private int _mistakes;
		private int _points = 100;
		private int _level = 1;
		/// <summary>
		/// Set to the chosen start level, so starting at level 5 earns a 5% bonus on the final
		/// points.
		/// </summary>
		private int _startLevelBonusPercent;

		public MainWindow()
		{
			InitializeComponent();

			for (var index = 0; index < PairCount; index++)
			{
				_faceImages[index] = LoadImage($"Images/Galvilin{index + 1}.jpg");
			}

			_backsideImage = LoadImage("Images/Backside.jpg");

			BuildCards();

			// Persisting the date through SaveLastUpdateCheck gives the startup check the time of
			// its last run.
			Loaded += (_, _) => UpdateCheck.CheckAtStartupAsync(this, App.Title, CurrentVersion, PhotoMemorySettings.Load().LastUpdateCheck, SaveLastUpdateCheck);

			_gameTimer.Tick += GameTimer_Tick;
			_cardTimer.Tick += CardTimer_Tick;
		}

		/// <summary>
		/// A pack URI resolves the path inside the application's resources; OnLoad reads the file
		/// fully at EndInit, and Freeze makes the bitmap read-only so many cards can share it.
		/// </summary>
		private static BitmapImage LoadImage(string relativeUri)
		{
			var bitmap = new BitmapImage();
			bitmap.BeginInit();
			bitmap.UriSource = new Uri("pack://application:,,,/" + relativeUri, UriKind.Absolute);
			bitmap.CacheOption = BitmapCacheOption.OnLoad;
			bitmap.EndInit();
			bitmap.Freeze();
			return bitmap;
		}

		private void BuildCards()
		{
			for (var index = 0; index < CardCount; index++)
			{
				// Tag holds the pair id index / 2, so cards 0 and 1 are pair 0 and cards 10 and 11
				// are pair 5.
				var image = new Image
				{
					Tag = index / 2,
					Source = _faceImages[index / 2],
					Stretch = Stretch.Fill,
					Width = CardSize,
					Height = CardSize
				};
				image.MouseLeftButtonUp += Card_Click;
				_cards.Add(image);
				CardsCanvas.Children.Add(image);
			}

			// Places cards in four columns of three; 115 px is the 105 px card plus a 10 px gap,
			// so card 4 (column 1, row 1) lands at left 125, top 120.
			for (var column = 0; column <= 3; column++)
			{
				for (var row = 0; row <= 2; row++)
				{
					var image = _cards[(column * 3) + row];
					Canvas.SetTop(image, (row * 115) + 5);
					Canvas.SetLeft(image, (column * 115) + 10);
				}
			}
		}

		private void PracticeMenuItem_Click(object sender, RoutedEventArgs e) => NewGame(true);
		private void Level1MenuItem_Click(object sender, RoutedEventArgs e) => NewGame(false);
		private void Level5MenuItem_Click(object sender, RoutedEventArgs e) => NewGame(false, 5);
		private void Level10MenuItem_Click(object sender, RoutedEventArgs e) => NewGame(false, 10);
		private void ExitMenuItem_Click(object sender, RoutedEventArgs e) => Close();
		private void HighscoreMenuItem_Click(object sender, RoutedEventArgs e) => ShowHighScore();

		private static void SaveLastUpdateCheck(DateTime date)
		{
			var settings = PhotoMemorySettings.Load();
			settings.LastUpdateCheck = date;
			settings.Save();
		}

		private void WebsiteMenuItem_Click(object sender, RoutedEventArgs e) => HyperlinkUtilities.OpenLink(AppWebsite.SoftwarePageUrl(App.Title));

		private async void CheckForUpdatesMenuItem_Click(object sender, RoutedEventArgs e) => await UpdateCheck.CheckNowAsync(this, App.Title, CurrentVersion, SaveLastUpdateCheck);

		private void AboutMenuItem_Click(object sender, RoutedEventArgs e)
		{
			var about = new AboutWindow(App.Title, CurrentVersion, 2001)
			{
				Owner = this
			};
			about.ShowDialog();
		}

		/// <summary>
		/// A setLevel of -1 means a normal start at level 1 with no start bonus.
		/// </summary>
		private void NewGame(bool practice, int setLevel = -1)
		{
			MistakesText.Text = string.Empty;
			PointsText.Text = string.Empty;
			LevelText.Text = string.Empty;

			_practiceMode = practice;
			_cardTimer.Stop();
			_gameTimer.Stop();
			_gameTimer.Interval = TimeSpan.FromMilliseconds(5000);
			// Cards stay face-up until the first game tick, 5000 ms later.
			ShowAllCards();

			_points = 100;
			_level = 1;
			_startLevelBonusPercent = 0;

			if (setLevel != -1)
			{
				_level = setLevel;
				_startLevelBonusPercent = setLevel;
			}

			TimeProgressBar.Visibility = _practiceMode ? Visibility.Collapsed : Visibility.Visible;
			GameStatusBar.Visibility = _practiceMode ? Visibility.Collapsed : Visibility.Visible;

			BeginGame();
		}

		private void BeginGame()
		{
			// 201 random position swaps shuffle the layout; a card drawn twice just swaps with
			// itself.
			for (var index = 0; index <= 200; index++)
			{
				var first = _cards[_random.Next(CardCount)];
				var second = _cards[_random.Next(CardCount)];
				var firstTop = Canvas.GetTop(first);
				var firstLeft = Canvas.GetLeft(first);
				Canvas.SetTop(first, Canvas.GetTop(second));
				Canvas.SetLeft(first, Canvas.GetLeft(second));
				Canvas.SetTop(second, firstTop);
				Canvas.SetLeft(second, firstLeft);
			}

			// Clearing _inGame makes the next game tick hide the cards and start play.
			_inGame = false;
			_lastCardPairId = -1;
			_firstFlippedCard = null;
			_mistakes = 0;
			TimeProgressBar.Value = 100;
			_gameOver = false;
			_matchedPairs.Clear();
			_gameTimer.Start();
		}

		private void GameTimer_Tick(object? sender, EventArgs e)
		{
			if (!_inGame)
			{
				HideAllCards();
				_inGame = true;
				// Integer division makes both the drain rate and the time a mismatch stays visible
				// shrink with level: level 1 gives 500 ms, level 5 gives 140 ms, level 10 gives 95
				// ms.
				_gameTimer.Interval = TimeSpan.FromMilliseconds((450 / _level) + 50);
				_cardTimer.Interval = TimeSpan.FromMilliseconds((450 / _level) + 50);
			}
			else
			{
				if (!_practiceMode)
				{
					TimeProgressBar.Value = Math.Max(TimeProgressBar.Value - 1, TimeProgressBar.Minimum);
				}

				// In practice mode the bar is never lowered, so this branch only ends non-practice
				// games.
				if (TimeProgressBar.Value <= TimeProgressBar.Minimum)
				{
					_inGame = false;
					_gameTimer.Stop();
					_cardTimer.Stop();
					_gameOver = true;
					MessageBox.Show(" G a m e   o v e r ! ", App.Title, MessageBoxButton.OK, MessageBoxImage.Information);

					if (_startLevelBonusPercent != 0)
					{
						// Example: 300 points with a 5% start bonus gives Math.Round(5 * 3.0) =
						// 15, for 315 in total.
						var bonus = (int)Math.Round(_startLevelBonusPercent * (_points / 100.0));
						MessageBox.Show($"Start niveau bonus {_startLevelBonusPercent}%\n\nPunten : {_points}\nBonus : {bonus}\nTotaal : {_points + bonus}", App.Title, MessageBoxButton.OK, MessageBoxImage.Information);
						_points += bonus;
					}
				}
			}

			// Called after every tick, so a tick that ends the game also triggers the high-score
			// check and list.
			RefreshStatus();
		}

		private void CardTimer_Tick(object? sender, EventArgs e)
		{
			// Stopping first makes this a one-shot delay; Card_Click starts it again on the next
			// mismatch.
			_cardTimer.Stop();
			if (_secondFlippedCard is not null)
			{
				HideCard(_secondFlippedCard);
				if (_firstFlippedCard is not null)
				{
					HideCard(_firstFlippedCard);
				}

				_secondFlippedCard = null;
				_firstFlippedCard = null;
				if (!_practiceMode)
				{
					TimeProgressBar.Value = Math.Max(TimeProgressBar.Value - 2, TimeProgressBar.Minimum);
				}
			}
		}

		private void Card_Click(object sender, MouseButtonEventArgs e)
		{
			var image = (Image)sender;
			var pairId = (int)image.Tag!;

			// Clicks are ignored during memorizing, while a mismatch is showing, on the card
			// already flipped, and on cards of a found pair.
			if (_inGame && !_cardTimer.IsEnabled && image != _firstFlippedCard && !_matchedPairs.Contains(pairId))
			{
				if (_lastCardPairId == -1)
				{
					ShowCard(image);
					_lastCardPairId = pairId;
					_firstFlippedCard = image;
				}
				else
				{
					ShowCard(image);
					_secondFlippedCard = image;

					// The image check keeps one card from matching itself.
					if (pairId == _lastCardPairId && image != _firstFlippedCard)
					{
						_matchedPairs.Add(pairId);
						if (!_practiceMode)
						{
							_points += 10;
						}

						RefreshStatus();
					}
					else
					{
						// A mismatch keeps both faces up until the card timer ticks; that tick
						// hides them and, outside practice, costs 2 more time points.
						_cardTimer.Start();
						if (!_practiceMode)
						{
							_mistakes++;
							_points = Math.Max(_points - 5, 0);
						}

						RefreshStatus();
					}

					// Resetting to -1 makes the next click start a new pair.
					_lastCardPairId = -1;
				}
			}

			// Checked on every click, so completion is handled right after the last match; in
			// practice mode the timers stop and play simply ends.
			if (_matchedPairs.Count == PairCount)
			{
				_gameTimer.Stop();
				_cardTimer.Stop();

				if (!_practiceMode)
				{
					// The leftover time-bar value is added as points, plus 500 for no mistakes or
					// 250 for one.
					_points += (int)TimeProgressBar.Value;
					if (_mistakes == 0)
					{
						_points += 500;
					}

					if (_mistakes == 1)
					{
						_points += 250;
					}

					_level++;
					// The next memorizing phase shortens with level: level 2 gives 3500 ms, level
					// 3 gives 3000 ms.
					_gameTimer.Interval = TimeSpan.FromMilliseconds((3000 / _level) + 2000);
					MessageBox.Show($"Je gaat nu naar niveau {_level}", App.Title, MessageBoxButton.OK, MessageBoxImage.Information);
					BeginGame();
					RefreshStatus();
				}
			}
		}

		private void ShowCard(Image image) => image.Source = _faceImages[(int)image.Tag!];
		private void HideCard(Image image) => image.Source = _backsideImage;

		private void ShowAllCards()
		{
			foreach (var card in _cards)
			{
				ShowCard(card);
			}
		}

		private void HideAllCards()
		{
			foreach (var card in _cards)
			{
				HideCard(card);
			}
		}

		private void RefreshStatus()
		{
			MistakesText.Text = _mistakes.ToString();
			PointsText.Text = _points.ToString();
			LevelText.Text = _level.ToString();

			// This is true only after the time bar ran out, because BeginGame clears _gameOver.
			if (_gameOver && !_inGame)
			{
				CheckHighScore();
				ShowHighScore();
			}
		}

		private void CheckHighScore()
		{
			var scores = HighScoreStore.Load();
			// The first entry scoring less than the player gives the new rank; equal scores are
			// not displaced, and an empty list yields -1, so nothing is saved.
			var rank = scores.FindIndex(entry => entry.Score < _points);
			if (rank == -1)
			{
				return;
			}

			var input = new NameInputWindow($"Je komt op plaats {rank + 1} in de Top 10", "Geef je voornaam")
			{
				Owner = this
			};
			// A cancelled dialog stores an empty name.
			var name = input.ShowDialog() == true ? input.EnteredName : string.Empty;
			scores.Insert(rank, new HighScoreEntry(_points, name, _level));
			// Dropping the last entry keeps the list the same length after the insert.
			scores.RemoveAt(scores.Count - 1);
			HighScoreStore.Save(scores);
		}

		private void ShowHighScore()
		{
			var window = new HighScoreWindow(HighScoreStore.Load())
			{
				Owner = this
			};
			window.ShowDialog();
		}
	}
}
