using System;

namespace WelmeVan
{
    /// <summary>
    /// 网页背景的配置文件
    /// </summary>
    public class WebEffectInfo : QuameNix.UI.ViewModelBase
    {
        /// <summary>
        /// App Version
        /// </summary>
        private string _AppVersion = "";
        /// <summary>
        /// App Version
        /// </summary>
        public string AppVersion { get => _AppVersion; set=>Set(nameof(AppVersion),ref _AppVersion,value); }

        /// <summary>
        /// 效果显示的名称
        /// </summary>
        private string _Title = "";
        /// <summary>
        /// 效果显示的名称
        /// </summary>
        public string Title { get => _Title; set => Set(nameof(Title), ref _Title, value); }

        /// <summary>
        /// 预览图路径
        /// </summary>
        private string _Thumbnail = "";
        /// <summary>
        /// 预览图路径 相对路径/http://xx.com/xx.jpg
        /// </summary>
        public string Thumbnail { get => _Thumbnail; set => Set(nameof(Thumbnail), ref _Thumbnail, value); }

        /// <summary>
        /// 预览视频路径
        /// </summary>
        private string _Preview = "";
        /// <summary>
        /// 预览视频路径 相对路径/http://xx.com/xx.jpg
        /// </summary>
        public string Preview { get => _Preview; set => Set(nameof(Preview), ref _Preview, value); }

        /// <summary>
        /// 效果描述
        /// </summary>
        private string _Desc = "";
        /// <summary>
        /// 效果描述
        /// </summary>
        public string Desc { get => _Desc; set => Set(nameof(Desc), ref _Desc, value); }

        /// <summary>
        /// 作者
        /// </summary>
        private string _Author = "";
        /// <summary>
        /// 作者
        /// </summary>
        public string Author { get => _Author; set => Set(nameof(Author), ref _Author, value); }

        /// <summary>
        /// 版权
        /// </summary>
        private string _License = "";
        /// <summary>
        /// 版权
        /// </summary>
        public string License { get => _License; set => Set(nameof(License), ref _License, value); }

        /// <summary>
        /// 联系方式
        /// </summary>
        private string _Contact = "";
        /// <summary>
        /// 联系方式
        /// </summary>
        public string Contact { get => _Contact; set => Set(nameof(Contact), ref _Contact, value); }

        /// <summary>
        /// 类型（1本地2url）
        /// </summary>
        private int _Type;
        /// <summary>
        /// 类型（1本地2url）
        /// </summary>
        public int Type { get => _Type; set => Set(nameof(Type), ref _Type, value); }

        /// <summary>
        /// 程序文件名
        /// </summary>
        private string _FileName = "";
        /// <summary>
        /// 程序文件名
        /// </summary>
        public string FileName { get => _FileName; set => Set(nameof(FileName), ref _FileName, value); }

        /// <summary>
        /// 参数列表
        /// </summary>
        private string _Arguments = "";
        /// <summary>
        /// 参数列表
        /// </summary>
        public string Arguments { get => _Arguments; set => Set(nameof(Arguments), ref _Arguments, value); }

        /// <summary>
        /// 是否为绝对路径
        /// </summary>
        private bool _IsAbsolutePath=false;
        /// <summary>
        /// 是否为绝对路径
        /// </summary>
        public bool IsAbsolutePath { get => _IsAbsolutePath; set => Set(nameof(IsAbsolutePath), ref _IsAbsolutePath, value); }

        /// <summary>
        /// 配置文件
        /// </summary>
        private string _ConfigFileName = "";
        /// <summary>
        /// 配置文件
        /// </summary>
        public string ConfigFileName { get => _ConfigFileName; set => Set(nameof(ConfigFileName), ref _ConfigFileName, value); }

        /// <summary>
        /// 配置回调方法名称
        /// </summary>
        private string _ConfigFunction = "";
        /// <summary>
        /// 配置回调方法名称
        /// </summary>
        public string ConfigFunction { get => _ConfigFunction; set => Set(nameof(ConfigFunction), ref _ConfigFunction, value); }
    }
}
