/*
 * Bindable list entry for one monitor: a display name with a default value and a checked flag,
 * both changed through the base view model's Set.
 */
using QuameNix.State;
using System.Windows;


namespace WelmeVan
{
    public class MonitorItem:QuameNix.UI.ViewModelBase
    {
		private string _sMonitorName="显示器1";
        public string sMonitorName
        {
            get => _sMonitorName ;
            set => Set(nameof(sMonitorName), ref _sMonitorName, value);
        }

        private bool _bItemChecked = false;
        public bool bItemChecked
        {
            get => _bItemChecked;
            set => Set(nameof(bItemChecked), ref _bItemChecked, value);
        }

        public MonitorItem()
        {

        }
    }
}
