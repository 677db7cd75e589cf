/*
 * Carries the stored description of one local video as a ViewModelBase subclass, covering
 * identity, display name, relative file and thumbnail paths, frame size and duration. Each
 * property is written through the base class Set.
 */
namespace WelmeVan
{
    public class LocalVideoBase : QuameNix.UI.ViewModelBase
    {
        #region property

        private long _iId = 0;
        public long iId { get => _iId; set => Set(nameof(iId), ref _iId, value); }

      
        private string _sName = "";
        /// <summary>
        /// 显示的名
        /// </summary>
        public string sName { get => _sName; set => Set(nameof(sName), ref _sName, value); }

        private string _sPath = "";
        /// <summary>
        /// 相对路径
        /// </summary>
        public string sPath { get => _sPath; set => Set(nameof(sPath), ref _sPath, value); }

        private string _sThumbPicPath = "";
        /// <summary>
        /// 相对文件
        /// </summary>
        public string sThumbPicPath { get => _sThumbPicPath; set => Set(nameof(sThumbPicPath), ref _sThumbPicPath, value); }


        /// <summary>
        /// Width and height both default to 0 until the video's size is filled in.
        /// </summary>
        private int _iVideoWidth = 0;
        /// <summary>
        /// 视频宽
        /// </summary>
        public int iVideoWidth { get => _iVideoWidth; set => Set(nameof(iVideoWidth), ref _iVideoWidth, value); }

        private int _iVideoHeight = 0;
        /// <summary>
        /// 视频高
        /// </summary>
        public int iVideoHeight { get => _iVideoHeight; set => Set(nameof(iVideoHeight), ref _iVideoHeight, value); }

        /// <summary>
        /// lDuration and sDuration are set separately. Nothing here derives the text form from the
        /// number, so callers must keep the two in step.
        /// </summary>
        private long _lDuration = 0;

        public long lDuration { get => _lDuration; set => Set(nameof(lDuration), ref _lDuration, value); }

        private string _sDuration = "";
        public string sDuration { get => _sDuration; set => Set(nameof(sDuration), ref _sDuration, value); }
       

        #endregion
    }

}
