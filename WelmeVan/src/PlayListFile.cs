/*
 * Pairs a play list's display Name with its FilePath; both default to empty strings.
 */
namespace WelmeVan
{
    public class PlayListFile : QuameNix.UI.ViewModelBase
    {
        #region property

        private string _Name = "";

        public string Name { get => _Name; set => Set(nameof(Name), ref _Name, value); }

        private string _FilePath = "";

        public string FilePath { get => _FilePath; set => Set(nameof(FilePath), ref _FilePath, value); }

        #endregion
    }
}
