using System.Collections.Generic;

namespace WelmeVan
{
    /// <summary>
    /// A design's design.cfg, as the effect settings library writes it.
    /// </summary>
    public class EffectDesignJson
    {
        public string author { get; set; } = "";
        public string email { get; set; } = "";
        public string sName { get; set; } = "";
        public string sDesc { get; set; } = "";
        public string sEffectName { get; set; } = "";
        public string sConfigFile { get; set; } = "";
        public string sThumbFile { get; set; } = "";
        public long lCreatTime { get; set; }
        public string sDesignRatio { get; set; } = "";
    }

    /// <summary>
    /// Root of the design list file, design.json.
    /// </summary>
    public class DesignItemConfig
    {
        public List<LocalDesignItem> vDesginList { get; set; }
    }

    /// <summary>
    /// The update manifest: type 0 or 1 offers the update, 2 downloads it at once, 99 makes the
    /// program quit.
    /// </summary>
    public class UpdataInfo
    {
        public int type { get; set; }
        public string version { get; set; } = "";
        public string desc { get; set; } = "";
        public string url { get; set; } = "";
        public string md5 { get; set; } = "";
    }
}
