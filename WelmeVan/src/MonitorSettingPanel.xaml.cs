/*
 * Passes user actions on a settings panel to the shared MainVM singleton: choosing a monitor from
 * a popup, switching the current monitor's effect on or off, switching auto start, and opening the
 * effect's configuration or design views. The panel keeps no state of its own; each handler reads
 * or changes MainVM.Instance.
 */
using QuameNix.UI.Controls.Buttons;
using LANVENIXToolFuction;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace WelmeVan
{
	/// <summary>
	/// MonitorSettingPanel.xaml 的交互逻辑
	/// </summary>
	public partial class MonitorSettingPanel : UserControl
	{
		public MonitorSettingPanel()
		{
			InitializeComponent();
			Loaded += MonitorSettingPanel_Loaded;
		}

		private void MonitorSettingPanel_Loaded(object sender, RoutedEventArgs e)
		{

		}
		private void MonitorList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{

		}

		private void MonitorBtn_Click(object sender, RoutedEventArgs e)
		{
			// The popup opens only when more than one monitor is listed; with one or none, the
			// click does nothing.
			if (MainVM.Instance.vMonitorList.Count > 1)
				MonitorPopup.IsOpen = true;
		}

		private void RadioButton_Click(object sender, RoutedEventArgs e)
		{
			// Each radio button's DataContext is taken to be a MonitorItem, and its name selects
			// the monitor.
			var monitor = (sender as System.Windows.Controls.RadioButton).DataContext as MonitorItem;
			MainVM.Instance.SelectMoitorByName(monitor.sMonitorName, false);
			MonitorPopup.IsOpen = false;
		}

		private void UserEffect_Click(object sender, RoutedEventArgs e)
		{
			// Throttled by this method's name with an interval argument of 300, so clicks repeated
			// within that interval are ignored. Otherwise the effect flag is flipped and then
			// applied through UpdataCurrentMoitor.
			if (AssistTools.Instance.CheckOperateInterval(MethodBase.GetCurrentMethod().Name, 300))
			{
				MainVM.Instance.curMonitorEffectSetting.bStartEffect = !MainVM.Instance.curMonitorEffectSetting.bStartEffect;
				MainVM.Instance.UpdataCurrentMoitor();
			}
		}

		private void SetAutoStart_Click(object sender, RoutedEventArgs e)
		{
			MainVM.Instance.bAutoStart = !MainVM.Instance.bAutoStart;
		}

		private void ShowEffectConfig_Click(object sender, RoutedEventArgs e)
		{
			MainVM.Instance.curMonitorEffectSetting.ShowConfig();
		}

		private void ShowEffectDesign_Click(object sender, RoutedEventArgs e)
		{
			MainVM.Instance.curMonitorEffectSetting.ShowDesign();
		}
	}
}
