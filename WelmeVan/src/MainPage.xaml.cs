/*
 * Hosts a CefSharp browser that loads the first of two fixed start addresses once Cef has finished
 * initializing, and falls back to the second address when the first fails with a name-resolution,
 * disconnected or timed-out error. The Error, Loading and browser elements are switched so that
 * one of them shows at a time. Load-error and loading-state events come in off the UI thread, so
 * they make their changes through the dispatcher. Those handlers share _curIndex and _lasterror: a
 * recorded error stops the end-of-load event from showing the browser, and moving to the next
 * address clears it.
 */
using WelmeVan.CefSharpBrower;
using CefSharp;
using CefSharp.Wpf;
using LANVENIXToolFuction;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace WelmeVan
{
	/// <summary>
	/// MainPage.xaml 的交互逻辑
	/// </summary>
	public partial class MainPage : UserControl
	{
		/// <summary>
		/// Number of entries in _mainPage; OnLoadedFail uses it as the upper bound for _curIndex.
		/// </summary>
		const int _mainPageCount = 2;
		string[] _mainPage = { "http://www.wallpaper-home.example/index.php/about/", "http://203.0.113.10:8889/index.php/about/" };
		System.Timers.Timer _timer;
		double _timeout = 3;
		/// <summary>
		/// Index into _mainPage of the address in use; it only moves forward, from 0 to 1.
		/// </summary>
		int _curIndex = 0;
		/// <summary>
		/// Nonzero after a handled load error; while it is set, Browser_LoadingStateChanged does
		/// not reveal the browser.
		/// </summary>
		int _lasterror = 0;
		public MainPage()
		{
			// Runs before InitializeComponent, so Cef setup is attempted before the XAML creates
			// the browser control.
			this.InitializeCefSettings();
			InitializeComponent();
			this.Loaded += MainPage_Loaded;
			MainVM.Instance.MainPage = this;
			// The interval is in milliseconds: 3 × 1000 = 3000.
			_timer = new System.Timers.Timer(_timeout * 1000);
			_timer.Elapsed += _timer_Elapsed;
		}

		private void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			Application.Current.Dispatcher.InvokeAsync(delegate ()
			{
			});
		}
		private void OnLoadedFail()
		{
			// Acts only while the browser is hidden. With _curIndex at 0, 0 + 1 < 2 holds, so it
			// switches to the second address and shows Loading. At index 1, 2 < 2 fails, so the
			// Error panel is shown instead.
			if (Browers.Visibility != Visibility.Visible)
			{
				if (_curIndex + 1 < _mainPageCount)
				{
					_curIndex++;
					_lasterror = 0;
					Browers.Address = _mainPage[_curIndex];
					Browers.Load(_mainPage[_curIndex]);
					Error.Visibility = Visibility.Collapsed;
					Browers.Visibility = Visibility.Collapsed;
					Loading.Visibility = Visibility.Visible;
					_timer.Stop();
				}
				else
				{
					Error.Visibility = Visibility.Visible;
					Loading.Visibility = Visibility.Collapsed;
					Browers.Visibility = Visibility.Collapsed;
					_timer.Stop();
				}
			}
		}
		private void MainPage_Loaded(object sender, RoutedEventArgs e)
		{
			Browers.MenuHandler = new CefNullMenuHandler();
			Browers.LoadingStateChanged += Browser_LoadingStateChanged;
			Browers.ConsoleMessage += Browser_ConsoleMessage;
			Browers.LoadError += Browser_LoadError;
			// Polls every 500 ms on a pool thread until Cef reports that it is initialized, then
			// loads the current address on the UI thread; any exception is swallowed.
			Task.Run(() =>
			{
				try
				{
					while (Cef.IsInitialized != true)
					{
						System.Threading.Thread.Sleep(500);
					}
					Application.Current.Dispatcher.InvokeAsync(delegate ()
					{
						Browers.Load(_mainPage[_curIndex]);
						MainVM.Instance.RefreshMainPage = TimeHelp.GetTickCount64();
					});
				}
				catch { }
			});
			
		}
		private void InitializeCefSettings()
		{
			try
			{
				WelmeVan.CefSharpBrower.CefSharpHelp.Instance.Initialize("");
			}
			catch (Exception e)
			{
				MessageBox.Show(e.ToString());
			}
		}
		private void Browser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
		{
			// Only a finished load with no recorded error shows the browser; after a failed load,
			// OnLoadedFail stays in control.
			if (e.IsLoading == false && _lasterror == 0)
			{
				Application.Current.Dispatcher.InvokeAsync(delegate ()
				{
					Error.Visibility = Visibility.Collapsed;
					Loading.Visibility = Visibility.Collapsed;
					Browers.Visibility = Visibility.Visible;
					_timer.Stop();
				});
			}
		}
		private void Browser_LoadError(object sender, LoadErrorEventArgs e)
		{
			// Only these three errors start the fallback. Any other code returns early and leaves
			// _lasterror at 0, so the finished load still reveals the browser.
			switch (e.ErrorCode)
			{
				case CefErrorCode.NameNotResolved:
				case CefErrorCode.InternetDisconnected:
				case CefErrorCode.TimedOut:
					break;
				default:
					return;
			}
			// Set before the end-of-loading event that follows on this thread, so it does not
			// reveal the failed page.
			_lasterror = (int)e.ErrorCode;
			Application.Current.Dispatcher.InvokeAsync(delegate ()
			{
				Error.Visibility = Visibility.Collapsed;
				Loading.Visibility = Visibility.Visible;
				Browers.Visibility = Visibility.Collapsed;
				// Called after the browser has been collapsed, so OnLoadedFail's visibility check
				// passes.
				OnLoadedFail();
			});
		}
		private void Browser_ConsoleMessage(object sender, ConsoleMessageEventArgs e)
		{
			Console.WriteLine(e.Message);
		}

		

		private void forward_Click(object sender, RoutedEventArgs e)
		{
			Browers.Forward();
		}

		private void back_Click(object sender, RoutedEventArgs e)
		{
			Browers.Back();
		}

		private void home_Click(object sender, RoutedEventArgs e)
		{
			// Goes back to the current start address, which may be the fallback.
			Browers.Load(_mainPage[_curIndex]);
		}

		private void WebToolBar_MouseEnter(object sender, MouseEventArgs e)
		{
			WebToolBar.Opacity = 1;
		}

		private void WebToolBar_MouseLeave(object sender, MouseEventArgs e)
		{
			WebToolBar.Opacity = 0.3;
		}

		private void refresh_Click(object sender, RoutedEventArgs e)
		{
			Browers.Reload();
		}
		public void RefreshMainPage()
		{
			Browers.Load(_mainPage[_curIndex]); 
		}
	}
}
