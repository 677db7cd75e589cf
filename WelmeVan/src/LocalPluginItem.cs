/*
 * Describes plugins in the same way packages are described. LocalPluginListConfig wraps a list,
 * LocalPluginJson is a plain record with defaults, and LocalPluginItem is a ViewModelBase
 * subclass. LocalPluginItem adds bPowerOn and resolves its folder and DLL paths by the same rules
 * as LocalPackageItem, reading MainVM.Instance.sEffectPath for any resource type other than 0.
 */
using System;

namespace WelmeVan
{
    public class LocalPluginListConfig
    {
        /// <summary>
        /// vPluginList has no initializer and is null until it is assigned.
        /// </summary>
        public System.Collections.Generic.List<LocalPluginItem> vPluginList { get; set; }
    }

    public class LocalPluginJson
    {
        public string sIdentifyKey { get; set; } = "";
        public string sName { get; set; } = "";
        public string sDesc { get; set; } = "";
        public string sThumbPicName { get; set; } = "";
        /// <summary>
        /// Defaults to 1, whereas LocalPluginItem.iOverheadLevel defaults to 0.
        /// </summary>
        public int iOverheadLevel { get; set; } = 1;
        public string sModelName { get; set; } = "";
    }

    public class LocalPluginItem : QuameNix.UI.ViewModelBase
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
        
        private string _sThumbPicPath = "";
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

        /// <summary>
        /// bPowerOn has no initializer, so it starts as false.
        /// </summary>
        private bool _bPowerOn;
        public bool bPowerOn { get => _bPowerOn; set => Set(nameof(bPowerOn), ref _bPowerOn, value); }

        #endregion

        #region function

        /// <summary>
        /// Returns only the root when sIdentifyKey is null or empty: the application base directory
        /// for iResourceType 0, and MainVM.Instance.sEffectPath otherwise. sPackagePath is not
        /// consulted in that case.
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
                // A value containing ":\", such as C:\Plugins\P1, is taken as absolute and
                // returned as is. Otherwise it is appended to the root after a backslash, so type
                // 0 with sPackagePath plugins\p1 gives the base directory, a backslash, then
                // plugins\p1. sPackagePath must be non-null here because IndexOf is called on it.
                if (sPackagePath.IndexOf(":\\")!=-1)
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
        /// Gives an empty string for any iResourceType other than 0 or 1. Otherwise it joins the
        /// folder from GetPackagePath and sModelName with a backslash, for example
        /// C:\Plugins\P1\effectmodule.dll.
        /// </summary>
        public string GetPackageDllPath()
        {
            if (iResourceType == 0 || iResourceType == 1)
            {
                return GetPackagePath() +"\\"+ sModelName;
            }

            return "";
        }

        #endregion
    }
}
