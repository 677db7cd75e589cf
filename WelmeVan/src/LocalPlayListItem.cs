/*
 * Represents one entry of a play list as a ViewModelBase subclass. Every property is a backing
 * field written through the base class Set, and no logic ties the properties together.
 */
using System;

namespace WelmeVan
{
    /// <summary>
    /// 1专辑 2参数 3效果 4视频 5web  元素内容只填 对应类型，如果需要进编辑器、属性控制则需要全部填写。
    /// </summary>
    public class LocalPlayListItem : QuameNix.UI.ViewModelBase
    {
        #region property

        /// <summary>
        /// index is a plain value that defaults to 0; nothing in this type keeps it unique or
        /// matched to the item's place in a list.
        /// </summary>
        private int _index = 0;

        public int index { get => _index; set => Set(nameof(index), ref _index, value); }

        private string _EffectKey = "";

        public string EffectKey { get => _EffectKey; set => Set(nameof(EffectKey), ref _EffectKey, value); }

        /// <summary>
        /// Type starts at 0, which is none of the kinds listed on the class, so a fresh entry has
        /// no kind until one is set.
        /// </summary>
        private int _Type = 0;

        public int Type { get => _Type; set => Set(nameof(Type), ref _Type, value); }

        private string _Name = "";

        public string Name { get => _Name; set => Set(nameof(Name), ref _Name, value); }

        private string _Desc = "";

        public string Desc { get => _Desc; set => Set(nameof(Desc), ref _Desc, value); }

        /// <summary>
        /// sIdentifyKey, EffectKey and EffectName are independent strings; setting one does not
        /// fill the others.
        /// </summary>
        private string _sIdentifyKey = "";

        public string sIdentifyKey { get => _sIdentifyKey; set => Set(nameof(sIdentifyKey), ref _sIdentifyKey, value); }

        private string _EffectName = "";

        public string EffectName { get => _EffectName; set => Set(nameof(EffectName), ref _EffectName, value); }

        private string _EffectPath = "";
        /// <summary>
        /// 绝对路径 装载的是插件的目录，如电波是cache\\Dynamics\\f054adca9f2fc3be682bce88dd3ea1c1\\0001
        /// </summary>
        public string EffectPath { get => _EffectPath; set => Set(nameof(EffectPath), ref _EffectPath, value); }

        private string _Command = "";
        /// <summary>
        /// 路径只在Web中使用 装载的是url或绝对路径的运行程序文件名
        /// </summary>
        public string Command { get => _Command; set => Set(nameof(Command), ref _Command, value); }

        private string _CommandEx = "";

        /// <summary>
        /// 路径只在Web中使用 装载的是绝对路径运行参数列表，相对路径的配置文件
        /// </summary>
        public string CommandEx { get => _CommandEx; set => Set(nameof(CommandEx), ref _CommandEx, value); }

        private string _ThumbnailPath = "";

        /// <summary>
        /// 绝对路径
        /// </summary>
        public string ThumbnailPath { get => _ThumbnailPath; set => Set(nameof(ThumbnailPath), ref _ThumbnailPath, value); }

        #endregion
    }

}
