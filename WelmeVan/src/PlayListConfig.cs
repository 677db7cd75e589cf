/*
 * Wraps play list entries in an ObservableCollection; vPlayList stays null until it is assigned.
 */
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;

namespace WelmeVan
{
    public class PlayListConfig
    {
        public ObservableCollection<LocalPlayListItem> vPlayList { get; set; }
    }
}
