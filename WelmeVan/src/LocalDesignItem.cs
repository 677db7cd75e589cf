/*
 * Holds the descriptive and file-location fields of one locally stored design in a ViewModelBase
 * subclass, with each property backed by a private field and written through the base class Set
 * under its own name. The type has no behaviour of its own: callers fill and read the properties
 * directly.
 */
namespace WelmeVan
{
    public class LocalDesignItem : QuameNix.UI.ViewModelBase
    {
        /// <summary>
        /// iId and lCreateTime default to 0, and nothing inside this type assigns them.
        /// </summary>
        private long _iId = 0;
        public long iId { get => _iId; set => Set(nameof(iId), ref _iId, value); }

        private string _designPath = "";
        /// <summary>
        /// 绝对路径文件夹
        /// </summary>
        public string designPath { get => _designPath; set => Set(nameof(designPath), ref _designPath, value); }

        /// <summary>
        /// author, authorEmail, sName and sDesc start with non-empty placeholder text, so an item
        /// that was never filled in holds that text rather than an empty string.
        /// </summary>
        private string _author = "匿名";
        public string author { get => _author; set => Set(nameof(author), ref _author, value); }

        private string _authorEmail = "email";
        public string authorEmail { get => _authorEmail; set => Set(nameof(authorEmail), ref _authorEmail, value); }

        private string _sName = "设计";
        public string sName { get => _sName; set => Set(nameof(sName), ref _sName, value); }

        private string _sDesc = "这是个描述";
        public string sDesc { get => _sDesc; set => Set(nameof(sDesc), ref _sDesc, value); }

        private string _sConfigPath = "";
        public string sConfigPath { get => _sConfigPath; set => Set(nameof(sConfigPath), ref _sConfigPath, value); }

        private string _sEffectName = "";
        public string sEffectName { get => _sEffectName; set => Set(nameof(sEffectName), ref _sEffectName, value); }

        /// <summary>
        /// sModelParh defaults to a DLL file name, while the other path and config strings default
        /// to empty rather than null.
        /// </summary>
        private string _sModelParh = "EffectModule.dll";
        public string sModelParh { get => _sModelParh; set => Set(nameof(sModelParh), ref _sModelParh, value); }

        private long _lCreateTime = 0;
        public long lCreateTime { get => _lCreateTime; set => Set(nameof(lCreateTime), ref _lCreateTime, value); }



        private string _sThumbFile = "";
        /// <summary>
        /// 相对路径文件名
        /// </summary>
        public string sThumbFile { get => _sThumbFile; set => Set(nameof(sThumbFile), ref _sThumbFile, value); }

        private string _sDesignRatio = "";
        public string sDesignRatio { get => _sDesignRatio; set => Set(nameof(sDesignRatio), ref _sDesignRatio, value); }


    }
}
