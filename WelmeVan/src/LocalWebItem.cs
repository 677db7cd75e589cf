/*
 * Adds local storage fields to the web effect description inherited from WebEffectInfo: an int
 * iId, plus paths for the thumbnail, the effect, its JSON and its config.
 */
using System.Text.Json.Serialization;

namespace WelmeVan
{
    public class LocalWebItem : WebEffectInfo
    {

       
        #region property

        private int _iId = 0;
        public int iId { get => _iId; set => Set(nameof(iId), ref _iId, value); }

        /// <summary>
        /// ThumbnailPath is separate from the inherited Thumbnail property, and nothing here links
        /// the two.
        /// </summary>
        private string _ThumbnailPath = "";
        public string ThumbnailPath { get => _ThumbnailPath; set => Set(nameof(ThumbnailPath), ref _ThumbnailPath, value); }

        private string _EffectPath = "";
        public string EffectPath { get => _EffectPath; set => Set(nameof(EffectPath), ref _EffectPath, value); }

        private string _EffectJsonPath = "";
        public string EffectJsonPath { get => _EffectJsonPath; set => Set(nameof(EffectJsonPath), ref _EffectJsonPath, value); }


        private string _EffectConfigPath = "";
        public string EffectConfigPath { get => _EffectConfigPath; set => Set(nameof(EffectConfigPath), ref _EffectConfigPath, value); }

        #endregion
    }
}
