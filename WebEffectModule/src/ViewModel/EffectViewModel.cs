using System;
using CydeRel;
using QuameNix.UI;

namespace WebEffectModule.ViewModel
{
    /// <summary>
    /// The web wallpaper shown: the item WelmeVan sent (sEffectInfo, Base64 JSON), its page, the
    /// function the page takes option values through, and its options.
    /// </summary>
    public class EffectViewModel : ViewModelBase
    {
        private static readonly Lazy<EffectViewModel> lazyVM = new Lazy<EffectViewModel>(() => new EffectViewModel());
        public static EffectViewModel Instance { get { return lazyVM.Value; } }

        private string _dllPath = "";
        private string _dllDictPath = "";
        private string _sDefaultPath = "";
        /// <summary>
        /// Base64 of "{}": an item without a page, so the default page shows until one is sent.
        /// </summary>
        private string _sEffectInfo = "e30=";
        private string _sEffectFunction = "";
        private string _sLocalPath = "";
        private string _sEffectPath = "";
        private LocalWebItem _WebItem;
        private EffectConfigInfo _effectConfig;

        public string dllPath { get => _dllPath; set => Set(nameof(dllPath), ref _dllPath, value); }
        public string dllDictPath { get => _dllDictPath; set => Set(nameof(dllDictPath), ref _dllDictPath, value); }
        /// <summary>
        /// The page shown when the item has none.
        /// </summary>
        public string sDefaultPath { get => _sDefaultPath; set => Set(nameof(sDefaultPath), ref _sDefaultPath, value); }
        public string sEffectInfo { get => _sEffectInfo; set => Set(nameof(sEffectInfo), ref _sEffectInfo, value); }
        public string sEffectFunction { get => _sEffectFunction; set => Set(nameof(sEffectFunction), ref _sEffectFunction, value); }
        /// <summary>
        /// The page file on disk.
        /// </summary>
        public string sLocalPath { get => _sLocalPath; set => Set(nameof(sLocalPath), ref _sLocalPath, value); }
        /// <summary>
        /// The address the browser loads the page from.
        /// </summary>
        public string sEffectPath { get => _sEffectPath; set => Set(nameof(sEffectPath), ref _sEffectPath, value); }
        public LocalWebItem WebItem { get => _WebItem; set => Set(nameof(WebItem), ref _WebItem, value); }
        public EffectConfigInfo effectConfig { get => _effectConfig; set => Set(nameof(effectConfig), ref _effectConfig, value); }

        public EventHandler RefreshEffect;
    }

    /// <summary>
    /// The web item WelmeVan sends, under the same JSON names as its LocalWebItem.
    /// </summary>
    public class LocalWebItem
    {
        public string AppVersion { get; set; } = "";
        public string Title { get; set; } = "";
        public string ConfigFunction { get; set; } = "";
        public string EffectPath { get; set; } = "";
        public string EffectConfigPath { get; set; } = "";
    }
}
