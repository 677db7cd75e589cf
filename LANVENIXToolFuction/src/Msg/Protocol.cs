using System.Collections.Generic;
using Wup.Jce;

namespace LANVENIXMsg
{
    /// <summary>
    /// The kind of a PrimaryProtocol envelope sent between WelmeVan and a RalvaZa renderer.
    /// </summary>
    public enum PrimaryPackType
    {
        /// <summary>WelmeVan to renderer: the pipe is connected.</summary>
        Connected = 1,
        /// <summary>Renderer to WelmeVan: the effect and its plug-in host are loaded.</summary>
        LoadedSuccend = 2,
        /// <summary>Renderer to WelmeVan: a design was saved (RefreshDesignProtocol).</summary>
        RefreshDesign = 3,
        /// <summary>WelmeVan to renderer: open the effect's settings.</summary>
        Config = 4,
        /// <summary>WelmeVan to renderer: open the effect's design window.</summary>
        ShowDesign = 5,
        /// <summary>WelmeVan to renderer: switch the effect's content (SwitchProtocol).</summary>
        SwitchEffect = 6,
        /// <summary>WelmeVan to renderer: load or unload a plug-in (PluginLoadInfo).</summary>
        PluginLoad = 7,
        /// <summary>WelmeVan to renderer: open a plug-in's settings (PluginShowConfig).</summary>
        PluginConfig = 8,
        /// <summary>WelmeVan to renderer: load a plug-in's saved settings (PluginSwitchConfig).</summary>
        PluginSwitch = 9,
    }

    /// <summary>
    /// The envelope of every message: iUrl is the PrimaryPackType, vData the packed inner message
    /// and sSecPck its type name.
    /// </summary>
    public class PrimaryProtocol : JceStruct
    {
        public int iUrl { get; set; }
        public string sSecPck { get; set; } = "";
        public List<byte> vData { get; set; } = new List<byte>();
    }

    /// <summary>
    /// The empty inner message of the kinds that carry nothing.
    /// </summary>
    public class ReserveProtocol : JceStruct
    {
    }

    public class SwitchProtocol : JceStruct
    {
        public string strPath { get; set; } = "";
        public int iReserve { get; set; }
    }

    public class PluginLoadInfo : JceStruct
    {
        public int iReserve { get; set; }
        public string sKey { get; set; } = "";
        public string sPath { get; set; } = "";
        public string sCommand { get; set; } = "";
        public bool bPowerOn { get; set; }
    }

    public class PluginShowConfig : JceStruct
    {
        public string sKey { get; set; } = "";
    }

    public class PluginSwitchConfig : JceStruct
    {
        public string sKey { get; set; } = "";
        public string sInfo { get; set; } = "";
    }

    /// <summary>
    /// A saved design: strPath is its design.cfg, the rest is what design.cfg holds.
    /// </summary>
    public class RefreshDesignProtocol : JceStruct
    {
        public string strPath { get; set; } = "";
        public string sEffectName { get; set; } = "";
        public string author { get; set; } = "";
        public string email { get; set; } = "";
        public string sName { get; set; } = "";
        public string sDesc { get; set; } = "";
        public string sConfigFile { get; set; } = "";
        public long lCreatTime { get; set; }
        public string sThumbFile { get; set; } = "";
        public string sDesignRatio { get; set; } = "";
    }
}
