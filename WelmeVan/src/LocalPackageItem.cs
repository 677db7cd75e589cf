/*
 * Describes effect packages in two shapes: LocalPackageJson is a plain settable record with
 * defaults, and LocalPackageItem is a ViewModelBase subclass whose properties go through the base
 * class Set. LocalPackageItem also turns its stored fields into file-system paths. GetPackagePath
 * picks a root from iResourceType, using either the application base directory or the shared
 * MainVM.Instance.sEffectPath. GetPackageDllPath then appends sModelName to that folder.
 */
using System;
using System.Windows.Media.Imaging;

namespace WelmeVan
{
    public class LocalPackageJson
    {
        public string sIdentifyKey { get; set; } = "";
        public string sName { get; set; } = "";
        public string sDesc { get; set; } = "";
        public string sThumbPicName { get; set; } = "";
        /// <summary>
        /// Defaults to 1 here but to 0 on LocalPackageItem, so the two types hold different values
        /// until one is copied across.
        /// </summary>
        public int iOverheadLevel { get; set; } = 1;
        public string sModelName { get; set; } = "";
    }

    public class LocalPackageItem : QuameNix.UI.ViewModelBase
    {
        #region property

        

        private long _iId = 0;
        public long iId { get => _iId; set => Set(nameof(iId), ref _iId, value); }

        private int _iResourceType = 0;
        /// <summary>
        /// 0:内置 1：用户资源
        /// </summary>
        public int iResourceType { get => _iResourceType; set => Set(nameof(iResourceType), ref _iResourceType, value); }

        private string _sIdentifyKey = "";
        public string sIdentifyKey { get => _sIdentifyKey; set => Set(nameof(sIdentifyKey), ref _sIdentifyKey, value); }

        private string _sName = "默认背景";
        public string sName { get => _sName; set => Set(nameof(sName), ref _sName, value); }

        private string _sDesc = "这是个描述";
        public string sDesc { get => _sDesc; set => Set(nameof(sDesc), ref _sDesc, value); }

        private BitmapImage _imgThumbPic;
        public BitmapImage imgThumbPic { get => _imgThumbPic; set => Set(nameof(imgThumbPic), ref _imgThumbPic, value); }

        private string _sThumbPicPath = "";
        /// <summary>
        /// 缓存文件相对路径
        /// </summary>
        public string sThumbPicPath { get => _sThumbPicPath; set => Set(nameof(sThumbPicPath), ref _sThumbPicPath, value); }

        private int _iOverheadLevel = 0;
        /// <summary>
        /// 1:超低 2：较低 3：中等 4：较高 5：超高
        /// </summary>
        public int iOverheadLevel { get => _iOverheadLevel; set => Set(nameof(iOverheadLevel), ref _iOverheadLevel, value); }

        private string _sPackagePath = "";
        /// <summary>
        /// 文件相对路径(相对于资源的根目录)
        /// </summary>
        public string sPackagePath { get => _sPackagePath; set => Set(nameof(sPackagePath), ref _sPackagePath, value); }

        private string _sModelName = "effectmodule.dll";
        /// <summary>
        /// Dll名(插件的主文件)
        /// </summary>
        public string sModelName { get => _sModelName; set => Set(nameof(sModelName), ref _sModelName, value); }

        private int _iMenuType = 1;
        /// <summary>
        /// 菜单类型 1：没有任何 2：可右键设计 8：可右键参数
        /// </summary>
        public int iMenuType { get => _iMenuType; set => Set(nameof(iMenuType), ref _iMenuType, value); }


        #endregion

        #region function


        /// <summary>
        /// Resolves the package folder. When sIdentifyKey is null or empty, sPackagePath is ignored
        /// and only the root is returned: the application base directory for iResourceType 0, and
        /// MainVM.Instance.sEffectPath for any other value.
        /// </summary>
        public string GetPackagePath()
        {
            if (string.IsNullOrEmpty(sIdentifyKey))
            {
                if (iResourceType == 0)
                {
                    return System.AppDomain.CurrentDomain.BaseDirectory;
                }
                else
                {
                    return MainVM.Instance.sEffectPath;
                }
            }
            else
            {
                // A drive-qualified value such as D:\Fx\A contains ":\" and is returned unchanged.
                // Anything else is treated as relative and joined to the root with a backslash:
                // type 1 with sEffectPath E:\fx and sPackagePath pkg gives E:\fx\pkg. An empty
                // sPackagePath yields the root plus a trailing backslash. sPackagePath must be
                // non-null here because IndexOf is called on it.
                if (sPackagePath.IndexOf(":\\") != -1)
                {
                    return sPackagePath;
                }
                else
                {
                    if (iResourceType == 0)
                    {
                        return System.AppDomain.CurrentDomain.BaseDirectory + "\\" + sPackagePath;
                    }
                    else
                    {
                        return MainVM.Instance.sEffectPath + "\\" + sPackagePath;
                    }
                }
            }
        }

        /// <summary>
        /// Only resource types 0 and 1 get a DLL path; any other type returns an empty string
        /// without calling GetPackagePath. Continuing the example above with the default
        /// sModelName, the result is E:\fx\pkg\effectmodule.dll.
        /// </summary>
        public string GetPackageDllPath()
        {
            if (iResourceType == 0 || iResourceType == 1)
            {
                return GetPackagePath() + "\\" + sModelName;
            }

            return "";
        }

        #endregion
    }
}
