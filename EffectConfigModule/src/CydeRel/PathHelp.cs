using System;
using System.Collections.ObjectModel;
using System.IO;

namespace CydeRel
{
    /// <summary>
    /// Where option values, saved option files and designs are kept, under
    /// %AppData%\WelmeVan.
    /// </summary>
    public static class PathHelp
    {
        public static string GetAppdataPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }

        /// <summary>
        /// The design folder of that name, ending with a separator.
        /// </summary>
        public static string GetDesignPath(string designName)
        {
            return Path.Combine(GetAppdataPath(), "WelmeVan", "Design", designName) + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// The file holding an effect's current option values on one monitor.
        /// </summary>
        public static string GetDefaultConfig(string effectName, int iMonitor)
        {
            return Path.Combine(GetAppdataPath(), "WelmeVan", "EffectConfig", effectName, $"monitor{iMonitor}.cfg");
        }

        /// <summary>
        /// The folder of an effect's saved option files, ending with a separator.
        /// </summary>
        public static string GetConfigListFolder(string effectName)
        {
            return Path.Combine(GetAppdataPath(), "WelmeVan", "EffectConfig", effectName, "list") + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// The .cfg files in the folder, as EffectConfigInfo lists them.
        /// </summary>
        public static ObservableCollection<EffectConfigFileInfo> GetConfigList(string folder)
        {
            EffectConfigInfo list = new EffectConfigInfo();
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*.cfg"))
                {
                    list.AddConfigPath(file);
                }
            }
            return list.configFileItems;
        }
    }
}
