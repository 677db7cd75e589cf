/*
 * Extends LocalVideoBase with a BitmapSource thumbnail image, kept alongside the inherited
 * relative thumbnail path string.
 */
using System.Windows.Media.Imaging;

namespace WelmeVan
{
    public class LocalVideoItem : LocalVideoBase
    {

        #region property

        private BitmapSource _imgThumbPic;
        public BitmapSource imgThumbPic { get => _imgThumbPic; set => Set(nameof(imgThumbPic), ref _imgThumbPic, value); }


        #endregion

    }
}
