using System.Collections.Generic;

namespace CydeRel
{
    /// <summary>
    /// The kinds of EffectConfigType under the names the option code uses.
    /// </summary>
    public enum EffectType
    {
        Title = EffectConfigType.titleType,
        Split = EffectConfigType.splitType,
        Label = EffectConfigType.labelType,
        CheckBox = EffectConfigType.checkType,
        Color = EffectConfigType.colorType,
        Slider = EffectConfigType.sliderType,
        Dropdown = EffectConfigType.dropdownType,
        FolderDropdown = EffectConfigType.folderDropdownType,
        FolderSelect = EffectConfigType.folderSelect,
        Font = EffectConfigType.fontType,
        List = EffectConfigType.listType,
    }

    /// <summary>
    /// What an option set belongs to: an effect (0) or a plug-in.
    /// </summary>
    public enum EffectGenre
    {
        Plugin = 1,
    }

    /// <summary>
    /// One saved .cfg file in an effect's list: index is an id unique in this process.
    /// </summary>
    public class EffectConfigFileInfo
    {
        public uint index { get; set; }
        public string fullPath { get; set; } = "";
        public string fileName { get; set; } = "";
        public string dateTime { get; set; } = "";
    }

    /// <summary>
    /// The content of a .cfg file: every option's key and value as text.
    /// </summary>
    public class EffectConfig
    {
        public List<ConfigItem> vConfig { get; set; } = new List<ConfigItem>();
    }

    public class ConfigItem
    {
        public string sKey { get; set; } = "";
        public string sValue { get; set; } = "";
    }

    /// <summary>
    /// The content of a design's design.cfg.
    /// </summary>
    public class EffectDesign
    {
        public string author { get; set; } = "";
        public string email { get; set; } = "";
        public string sName { get; set; } = "";
        public string sDesc { get; set; } = "";
        public string sEffectName { get; set; } = "";
        public string sConfigFile { get; set; } = "";
        public string sThumbFile { get; set; } = "";
        public long lCreatTime { get; set; }
        public int iEffectType { get; set; }
        public string sDesignRatio { get; set; } = "";
        public bool bSavePlugin { get; set; }
    }
}
