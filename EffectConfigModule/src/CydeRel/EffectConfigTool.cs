/*
 * Turns an effect's JSON description of its settings into an EffectConfigInfo whose items carry a
 * type index and a current value. Each value comes from the last saved configuration when it has
 * the item's key, and from the description's default otherwise. The saved configuration is a flat
 * list of key/value pairs that GetLastConfig reads and SaveConfig writes, so a parse, edits to the
 * items and a save form a round trip keyed by each item's key. SaveDesign writes the same pairs
 * and a metadata file into a design folder on a separate thread, copying selected files in beside
 * them. SaveThumb launches an external program for the thumbnail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;


namespace CydeRel
{
    /// <summary>
    /// Static helpers only: the class keeps no fields, so every call works solely from its
    /// arguments and the files it touches.
    /// </summary>
    public class EffectConfigTool
    {
        /// <summary>
        /// 获取保存的配置值
        /// </summary>
        public static Dictionary<string, string> GetLastConfig(string configPath)
        {
            // Reads the saved pairs into a dictionary; when the file is missing the empty
            // dictionary is returned, and callers then use the defaults for every key.
            Dictionary<string, string> saveConfig = new Dictionary<string, string> { };

            if (File.Exists(configPath))
            {
                string jsonString = "";
                using (StreamReader sr = new StreamReader(configPath))
                {
                    jsonString = sr.ReadToEnd();
                }

                // Read and deserialization errors are not caught here and reach the caller; the
                // parse methods call this before their per-item try blocks, so such an error ends
                // the whole parse.
                EffectConfig config = JsonSerializer.Deserialize<EffectConfig>(jsonString);

                foreach (var item in config.vConfig)
                {
                    // Indexer assignment rather than Add: if a key appears twice in the file the
                    // later pair wins instead of throwing.
                    saveConfig[item.sKey] = item.sValue;
                }
            }

            return saveConfig;
        }



        /// <summary>
        /// 保存配置json
        /// </summary>
        public static void SaveConfig(EffectConfigInfo effectConfig, string savePath = "")
        {
            // Every failure below, including an unwritable path, is shown in a message box and
            // swallowed, so callers get no signal that the save failed.
            try
            {
               
                // An explicit path wins; otherwise the item set's own default config path is used,
                // and if that is empty too nothing is written.
                if (string.IsNullOrEmpty(savePath))
                {
                    savePath = effectConfig.effectConfigPath;
                }

                if (!string.IsNullOrEmpty(savePath))
                {

                    // Creates any missing folders on the way to the file so the first save for an
                    // effect can succeed.
                    string strDirectory = Path.GetDirectoryName(savePath);
                    if (!Directory.Exists(strDirectory))
                    {
                        Directory.CreateDirectory(strDirectory);
                    }

                    var options = new JsonSerializerOptions
                    {
                        WriteIndented = true
                    };
                    
                    // Only items with a non-negative type index are saved, in the order of
                    // effectConfig.items; each value comes from the item's GetValue and is what
                    // GetLastConfig later hands back as the restored value.
                    EffectConfig config = new EffectConfig();
                    foreach (var item in effectConfig.items)
                    {
                        if (item.typeIndex >= 0) config.vConfig.Add(new ConfigItem() { sKey = item.key, sValue = item.GetValue() });
                        
                    }

                    string json = JsonSerializer.Serialize(config, options);
                    // File.CreateText truncates an existing file, so the saved set replaces the
                    // previous one rather than merging with it; keys absent from items disappear
                    // from the file.
                    using (StreamWriter sw = File.CreateText(savePath))
                    {
                        sw.Write(json);
                        sw.Flush();
                    }
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

     

        /// <summary>
        /// Returns the folder for a named design, creating it first if needed, so SaveDesign can
        /// write and copy into it directly.
        /// </summary>
        public static string GetDesignPath(string designName)
        {
            var designPath = PathHelp.GetDesignPath(designName);
            if (!Directory.Exists(designPath))
            {
                Directory.CreateDirectory(designPath);
            }
            return designPath;
        }

        /// <summary>
        /// 保存缩略图
        /// </summary>
        public static void SaveThumb( string effectDictPath, string savePath,string configFile = "")
        {
           

            // The program is looked up in the application's base directory, not the working
            // directory; its three arguments are passed by position, and nulls become empty
            // strings so each argument keeps its place.
            ProcessStartInfo psi = new ProcessStartInfo() { FileName = AppDomain.CurrentDomain.BaseDirectory + @"\RenlevexEffectShot.exe", UseShellExecute=false };
            psi.ArgumentList.Add(effectDictPath??"");
            psi.ArgumentList.Add(savePath??"");
            psi.ArgumentList.Add(configFile??"");

            // The tool is started without waiting, so the thumbnail may not exist yet when this
            // returns; only the handle to it is released.
            Process.Start(psi)?.Dispose();
        }
        /// <summary>
        /// Writes a design as two files in its own folder: config.cfg with the setting pairs and
        /// design.cfg with metadata that names it. The work runs on a new thread and the method
        /// returns at once, so callers cannot tell from the call when or whether it finished;
        /// completion shows only through RefreshDesign.
        /// </summary>
        public static void SaveDesign(EffectConfigInfo effectConfig, string fileName, string designName, string designDesc, string author = "", string email = "",string designRatio="",bool bSavePlugin=false)
        {
            // A plain Thread is a foreground thread, so the process stays alive until this save
            // finishes even if the window closes first.
            Thread thread = new Thread(() =>
            {
                try
                {

                    string designPath = GetDesignPath(fileName) ?? "";
                    // The file name is appended directly, so the design path must end with a
                    // directory separator for config.cfg to land inside the design folder; the
                    // same holds for the copied files and design.cfg.
                    string savePath = designPath + @"config.cfg";
                    
                    if (!string.IsNullOrEmpty(savePath))
                    {

                        string strDirectory = Path.GetDirectoryName(savePath);
                        if (!Directory.Exists(strDirectory))
                        {
                            Directory.CreateDirectory(strDirectory);
                        }

                        var options = new JsonSerializerOptions
                        {
                            WriteIndented = true
                        };

                        // Same filter as SaveConfig (only non-negative type indexes), but selected
                        // files are handled specially so the design does not depend on paths
                        // outside its folder.
                        EffectConfig config = new EffectConfig();
                        foreach (var item in effectConfig.items)
                        {
                            if (item.typeIndex >= 0)
                            {
                                if (item.typeIndex == (int)EffectType.FolderSelect)
                                {
                                    // Example: a selection of pics\bg.png is copied into the
                                    // design folder as bg.png and stored as just "bg.png", so the
                                    // saved value is a file name within the design folder.
                                    string selFile = item.GetValue();
                                    string fileCopy = "";
                                    try
                                    {
                                        if (!string.IsNullOrEmpty(selFile))
                                        {
                                           // An empty selection, or one naming a file that no
                                           // longer exists, is stored as an empty value.
                                           if(File.Exists(selFile))
                                            {
                                                fileCopy = Path.GetFileName(selFile);
                                                string saveCopy = designPath + fileCopy;
                                                // Paths are compared ignoring case; when the
                                                // selection already is the copy in this folder,
                                                // copying a file onto itself would fail, so the copy
                                                // is skipped and only the name is stored.
                                                if (string.Compare(selFile, saveCopy, true) != 0)
                                                {
                                                    // Overwrite is allowed, so a same-named file already
                                                    // in the design folder is replaced; two selections
                                                    // with the same file name from different folders end
                                                    // up sharing one copy.
                                                    File.Copy(selFile, saveCopy, true);
                                                }
                                            } 
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A file that could not be copied is not named in the design.
                                        fileCopy = "";
                                        MessageBox.Show(ex.ToString());
                                    }
                                    config.vConfig.Add(new ConfigItem() { sKey = item.key, sValue = fileCopy });
                                }
                                else
                                {
                                    config.vConfig.Add(new ConfigItem() { sKey = item.key, sValue = item.GetValue() });
                                }
                                
                            }
                        }

                        string json = JsonSerializer.Serialize(config, options);
                        // config.cfg is written in full first; any exception here jumps to the
                        // catch, so design.cfg is only written once its config file exists.
                        using (StreamWriter sw = File.CreateText(savePath))
                        {
                            sw.Write(json);
                            sw.Flush();
                        }


                        savePath = designPath + @"design.cfg";
                        EffectDesign design = new EffectDesign();
                        design.author = author;
                        design.email = email;
                        design.sName = designName;
                        design.sDesc = designDesc;
                        design.sEffectName = effectConfig.effectName;
                        // The metadata names its companion files by fixed names in the design
                        // folder; this method does not create the thumbnail itself.
                        design.sConfigFile = "config.cfg";
                        design.sThumbFile = "thumb.jpg";
                        // Creation time is taken from local time and stored as a long through
                        // AssistHelp.ConvertDateTimeToLong.
                        design.lCreatTime = AssistHelp.ConvertDateTimeToLong(DateTime.Now);
                        design.iEffectType = effectConfig.effectType;
                        design.sDesignRatio = designRatio;
                        design.bSavePlugin = bSavePlugin;

                        json = JsonSerializer.Serialize(design, options);
                        using (StreamWriter sw = File.CreateText(savePath))
                        {
                            sw.Write(json);
                            sw.Flush();
                        }

                        // Runs on the worker thread, after both files are written, and receives
                        // the design.cfg path and the metadata object just serialized.
                        EffectConfigEvent.Instance.RefreshDesign(savePath, design);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure ends the save at that point, leaving whatever files were already
                    // written, and is reported in a message box from the worker thread.
                    MessageBox.Show(ex.ToString());
                }
            });
            thread.Start();
        }

        /// <summary>
        /// dirPath is treated as a file path: it is stored as effectFullPath and then replaced by
        /// its parent folder for effectDictPath, against which folderDropdown items resolve their
        /// folders. The result has effectType 0; the next overload differs only in taking that type
        /// as an argument.
        /// </summary>
        public static EffectConfigInfo EffectConfigParseString(string jsonString, string dirPath, string effectName, int iMonitor)
        {
            // Trailing commas and comments are tolerated in the description; MaxDepth 0 selects
            // the library's default nesting limit of 64.
            JsonDocumentOptions options = new JsonDocumentOptions
            {

                AllowTrailingCommas = true,
                CommentHandling = JsonCommentHandling.Skip,
                MaxDepth = 0
            };

            EffectConfigInfo effectConfig = new EffectConfigInfo();
            effectConfig.effectName = effectName;
            effectConfig.effectFullPath = dirPath;
            effectConfig.effectType = 0;

            dirPath = Path.GetDirectoryName(dirPath);
            AssistHelp.GetStringMD5(dirPath);
            effectConfig.effectDictPath = dirPath;
            // The saved-values file and the folder of alternative configurations are chosen
            // through PathHelp by effect name (and, for the former, by monitor index), not by
            // dirPath.
            effectConfig.effectConfigPath = PathHelp.GetDefaultConfig(effectName, iMonitor);
            effectConfig.effectConfigFolder = PathHelp.GetConfigListFolder(effectName);
            effectConfig.configFileItems = PathHelp.GetConfigList(effectConfig.effectConfigFolder);

            // Loaded before parsing so each item can take its last saved value by key; see
            // GetLastConfig for a missing or unreadable file.
            var lastConfig = GetLastConfig(effectConfig.effectConfigPath);

            using (JsonDocument doc = JsonDocument.Parse(jsonString, options))
            {
                JsonElement root = doc.RootElement;

                // Each top-level property is one setting: its name becomes the key and the
                // property order becomes the item order. A root that is not an object makes
                // EnumerateObject throw outside the per-item try, ending the parse.
                foreach (var item in root.EnumerateObject())
                {
                    // Per-item guard: a setting missing type, text, value or a field its type
                    // needs, or whose value fails to parse, is dropped silently and the next
                    // setting is still read.
                    try
                    {
                        EffectConfigItem configItem = new EffectConfigItem();

                        configItem.key = item.Name;
                        configItem.type =  item.Value.GetProperty("type").ToString();
                        configItem.text = item.Value.GetProperty("text").ToString();
                        configItem.defaultValue = item.Value.GetProperty("value").ToString();

                        string value = configItem.defaultValue;

                        // The saved value replaces the default as a string and is then parsed by
                        // type: a saved "80" for a slider whose default is "50" gives a value of
                        // 80. A saved value that no longer parses for the type drops the whole
                        // item rather than falling back to the default.
                        if (lastConfig.ContainsKey(configItem.key))
                        {
                            value = lastConfig[configItem.key];
                        }

                        // Unknown type strings fall through to a label that shows the value; title
                        // and split store no value.
                        switch (configItem.type)
                        {
                            case "list":
                                configItem.typeIndex = (int)EffectType.List;
                                configItem.listItem.separator = item.Value.GetProperty("separator").ToString();
                                configItem.listItem.SetValue(value);
                                break;
                            case "title":
                                configItem.typeIndex = (int)EffectType.Title;
                                break;
                            case "split":
                                configItem.typeIndex = (int)EffectType.Split;
                                break;
                            case "checkbox":
                                configItem.typeIndex = (int)EffectType.CheckBox;
                                // bool.Parse accepts "true" or "false" in any letter case;
                                // anything else, such as "1", throws and drops the item.
                                configItem.checkboxItem.value = bool.Parse(value);
                                break;
                            case "color":
                                configItem.typeIndex = (int)EffectType.Color;
                                configItem.colorItem.value = value;
                                break;
                            case "slider":
                                configItem.typeIndex = (int)EffectType.Slider;
                                // Bounds and step must be integer text; min, max and value are not
                                // checked against each other here, so a saved value outside the
                                // range is kept as it is.
                                configItem.sliderItem.min = int.Parse(item.Value.GetProperty("min").ToString());
                                configItem.sliderItem.max = int.Parse(item.Value.GetProperty("max").ToString());
                                configItem.sliderItem.tick = int.Parse(item.Value.GetProperty("tick").ToString());
                                configItem.sliderItem.value = int.Parse(value);
                                break;
                            case "dropdown":
                                configItem.typeIndex = (int)EffectType.Dropdown;
                                // The value is an index into items, parsed as an integer but not
                                // checked against the item count; items is then filled from the
                                // JSON array in order.
                                configItem.dropdownItem.value = int.Parse(value);
                                configItem.dropdownItem.items.Clear();
                                var dropdown = item.Value.GetProperty("items");
                                // EnumerateArray throws if items is not an array, which drops the
                                // setting.
                                foreach (var drop in dropdown.EnumerateArray())
                                {
                                    configItem.dropdownItem.items.Add(drop.ToString());
                                }                                
                                break;
                            case "folderDropdown":
                                configItem.typeIndex = (int)EffectType.FolderDropdown;
                                configItem.folderItem.filter = item.Value.GetProperty("filter").ToString();
                                configItem.folderItem.folder = item.Value.GetProperty("folder").ToString();
                                configItem.folderItem.value = value;
                                // The folder is resolved under the effect's own folder with a
                                // backslash joiner: folder "images" under effectDictPath X gives
                                // X\images.
                                configItem.folderItem.path = effectConfig.effectDictPath+"\\"+configItem.folderItem.folder;
                                configItem.folderItem.items.Clear();
                                // The folder scan runs in the background and is not awaited, so
                                // the method returns, and callers may read folderItem.items,
                                // before the list is filled; scan errors are swallowed and leave
                                // the list partly or wholly empty.
                                Task.Run(() =>
                                {
                                    try
                                    {
                                        if (Directory.Exists(configItem.folderItem.path))
                                        {
                                            // Directory.GetFiles lists only the folder's own
                                            // files, not those in subfolders.
                                            foreach (var file in Directory.GetFiles(configItem.folderItem.path))
                                            {
                                                // An empty filter accepts every file.
                                                if (string.IsNullOrEmpty(configItem.folderItem.filter))
                                                    configItem.folderItem.items.Add(Path.GetFileName(file));
                                                else
                                                {
                                                    // Each entry of the filter is matched whole,
                                                    // in any letter case, so "*.png;*.jpg" accepts
                                                    // "a.PNG" but not "a.pn" or a file with no
                                                    // extension.
                                                    string ext = "*" +Path.GetExtension(file);
                                                    if (Array.Exists(configItem.folderItem.filter.Split(';'), f => string.Equals(f.Trim(), ext, StringComparison.OrdinalIgnoreCase)))
                                                    {
                                                        configItem.folderItem.items.Add(Path.GetFileName(file));

                                                    }

                                                }
                                            }
                                        }
                                    }
                                    catch { }

                                }
                                );
                                break;
                            case "folderSelect":
                                configItem.typeIndex = (int)EffectType.FolderSelect;
                                // Only the raw path is stored; SaveDesign later copies the file it
                                // names into the design folder.
                                configItem.folderSelItem.value = value;
                                break; 
                            case "font":
                                configItem.typeIndex = (int)EffectType.Font;
                                configItem.fontItem.value = value;
                                break;
                            default:
                                configItem.typeIndex = (int)EffectType.Label;
                                configItem.labelItem.value = value;
                                break;
                        }



                        effectConfig.items.Add(configItem);



                    }
                    catch { }

                }
            }

            return effectConfig;
        }

        /// <summary>
        /// Same parse as the overload above, except that effectType is set from iEffectType instead
        /// of 0; the two bodies must be changed together when a setting type is added.
        /// </summary>
        public static EffectConfigInfo EffectConfigParseString(string jsonString, string dirPath, string effectName, int iMonitor,int iEffectType)
        {
            JsonDocumentOptions options = new JsonDocumentOptions
            {

                AllowTrailingCommas = true,
                CommentHandling = JsonCommentHandling.Skip,
                MaxDepth = 0
            };

            EffectConfigInfo effectConfig = new EffectConfigInfo();
            effectConfig.effectName = effectName;
            effectConfig.effectFullPath = dirPath;
            effectConfig.effectType = iEffectType;

            dirPath = Path.GetDirectoryName(dirPath);
            AssistHelp.GetStringMD5(dirPath);
            effectConfig.effectDictPath = dirPath;
            effectConfig.effectConfigPath = PathHelp.GetDefaultConfig(effectName, iMonitor);
            effectConfig.effectConfigFolder = PathHelp.GetConfigListFolder(effectName);
            effectConfig.configFileItems = PathHelp.GetConfigList(effectConfig.effectConfigFolder);

            // As above, a failure reading the saved values is not caught here and ends this parse.
            var lastConfig = GetLastConfig(effectConfig.effectConfigPath);

            using (JsonDocument doc = JsonDocument.Parse(jsonString, options))
            {
                JsonElement root = doc.RootElement;

                foreach (var item in root.EnumerateObject())
                {
                    try
                    {
                        EffectConfigItem configItem = new EffectConfigItem();

                        configItem.key = item.Name;
                        configItem.type = item.Value.GetProperty("type").ToString();
                        configItem.text = item.Value.GetProperty("text").ToString();
                        configItem.defaultValue = item.Value.GetProperty("value").ToString();

                        string value = configItem.defaultValue;

                        if (lastConfig.ContainsKey(configItem.key))
                        {
                            value = lastConfig[configItem.key];
                        }

                        switch (configItem.type)
                        {
                            case "list":
                                configItem.typeIndex = (int)EffectType.List;
                                configItem.listItem.separator = item.Value.GetProperty("separator").ToString();
                                configItem.listItem.SetValue(value);
                                break;

                            case "title":
                                configItem.typeIndex = (int)EffectType.Title;
                                break;
                            case "split":
                                configItem.typeIndex = (int)EffectType.Split;
                                break;
                            case "checkbox":
                                configItem.typeIndex = (int)EffectType.CheckBox;
                                configItem.checkboxItem.value = bool.Parse(value);
                                break;
                            case "color":
                                configItem.typeIndex = (int)EffectType.Color;
                                configItem.colorItem.value = value;
                                break;
                            case "slider":
                                configItem.typeIndex = (int)EffectType.Slider;
                                configItem.sliderItem.min = int.Parse(item.Value.GetProperty("min").ToString());
                                configItem.sliderItem.max = int.Parse(item.Value.GetProperty("max").ToString());
                                configItem.sliderItem.tick = int.Parse(item.Value.GetProperty("tick").ToString());
                                configItem.sliderItem.value = int.Parse(value);
                                break;
                            case "dropdown":
                                configItem.typeIndex = (int)EffectType.Dropdown;
                                configItem.dropdownItem.value = int.Parse(value);
                                configItem.dropdownItem.items.Clear();
                                var dropdown = item.Value.GetProperty("items");
                                foreach (var drop in dropdown.EnumerateArray())
                                {
                                    configItem.dropdownItem.items.Add(drop.ToString());
                                }
                                break;
                            case "folderDropdown":
                                configItem.typeIndex = (int)EffectType.FolderDropdown;
                                configItem.folderItem.filter = item.Value.GetProperty("filter").ToString();
                                configItem.folderItem.folder = item.Value.GetProperty("folder").ToString();
                                configItem.folderItem.value = value;
                                configItem.folderItem.path = effectConfig.effectDictPath + "\\" + configItem.folderItem.folder;
                                configItem.folderItem.items.Clear();
                                // Each folderDropdown item gets its own detached task, so several
                                // such items in one description scan concurrently.
                                Task.Run(() =>
                                {
                                    try
                                    {
                                        if (Directory.Exists(configItem.folderItem.path))
                                        {
                                            foreach (var file in Directory.GetFiles(configItem.folderItem.path))
                                            {
                                                if (string.IsNullOrEmpty(configItem.folderItem.filter))
                                                    configItem.folderItem.items.Add(Path.GetFileName(file));
                                                else
                                                {
                                                    string ext = "*" + Path.GetExtension(file);
                                                    // Exact, case-insensitive match of "*" plus the
                                                    // extension against each filter entry; a file with
                                                    // no extension yields "*" and matches only a bare
                                                    // "*" entry.
                                                    if (Array.Exists(configItem.folderItem.filter.Split(';'), f => string.Equals(f.Trim(), ext, StringComparison.OrdinalIgnoreCase)))
                                                    {
                                                        configItem.folderItem.items.Add(Path.GetFileName(file));
                                                    }

                                                }
                                            }
                                        }
                                    }
                                    catch { }

                                }
                                );
                                break;
                            case "folderSelect":
                                configItem.typeIndex = (int)EffectType.FolderSelect;
                                configItem.folderSelItem.value = value;
                                break;
                            case "font":
                                configItem.typeIndex = (int)EffectType.Font;
                                configItem.fontItem.value = value;
                                break;
                            default:
                                configItem.typeIndex = (int)EffectType.Label;
                                configItem.labelItem.value = value;
                                break;
                        }



                        effectConfig.items.Add(configItem);



                    }
                    catch { }

                }
            }

            return effectConfig;
        }

        /// <summary>
        /// Reads a description file from disk and parses it as the string overloads do, marking the
        /// result as a plugin; unlike them it leaves effectFullPath unset and uses the file's own
        /// folder as effectDictPath. If the file does not exist, the result has only its effect
        /// type set and no items.
        /// </summary>
        public static EffectConfigInfo EffectConfigParseFile(string strFile, string effectName, int iMonitor = 0)
        {
            
            EffectConfigInfo effectConfig = new EffectConfigInfo();
            // The plugin genre is set before the existence check, so even the empty result for a
            // missing file carries it.
            effectConfig.effectType = (int)EffectGenre.Plugin;

            if (File.Exists(strFile))
            {
                JsonDocumentOptions options = new JsonDocumentOptions
                {

                    AllowTrailingCommas = true,
                    CommentHandling = JsonCommentHandling.Skip,
                    MaxDepth = 0
                };

                string jsonString = "";
                // Read and parse errors for the file as a whole are not caught and reach the
                // caller; only per-setting errors are swallowed below.
                using (StreamReader sr = new StreamReader(strFile))
                {
                    jsonString = sr.ReadToEnd();
                }
                string strDir = Path.GetDirectoryName(strFile);
                effectConfig.effectDictPath = strDir;
                effectConfig.effectName = effectName;
                effectConfig.effectConfigPath = PathHelp.GetDefaultConfig(effectName, iMonitor);
                effectConfig.effectConfigFolder = PathHelp.GetConfigListFolder(effectName);
                effectConfig.configFileItems = PathHelp.GetConfigList(effectConfig.effectConfigFolder);

                var lastConfig = GetLastConfig(effectConfig.effectConfigPath);

                using (JsonDocument doc = JsonDocument.Parse(jsonString, options))
                {
                    JsonElement root = doc.RootElement;

                    foreach (var item in root.EnumerateObject())
                    {
                        try
                        {
                            EffectConfigItem configItem = new EffectConfigItem();

                            configItem.key = item.Name;
                            configItem.type = item.Value.GetProperty("type").ToString();
                            configItem.text = item.Value.GetProperty("text").ToString();
                            configItem.defaultValue = item.Value.GetProperty("value").ToString();

                            string value = configItem.defaultValue;

                            if (lastConfig.ContainsKey(configItem.key))
                            {
                                value = lastConfig[configItem.key];
                            }

                            switch (configItem.type)
                            {
                                case "list":
                                    configItem.typeIndex = (int)EffectType.List;
                                    configItem.listItem.separator = item.Value.GetProperty("separator").ToString();
                                    configItem.listItem.SetValue(value);
                                    break;

                                case "title":
                                    configItem.typeIndex = (int)EffectType.Title;
                                    break;
                                case "split":
                                    configItem.typeIndex = (int)EffectType.Split;
                                    break;
                                case "checkbox":
                                    configItem.typeIndex = (int)EffectType.CheckBox;
                                    configItem.checkboxItem.value = bool.Parse(value);
                                    break;
                                case "color":
                                    configItem.typeIndex = (int)EffectType.Color;
                                    configItem.colorItem.value = value;
                                    break;
                                case "slider":
                                    configItem.typeIndex = (int)EffectType.Slider;
                                    configItem.sliderItem.min = int.Parse(item.Value.GetProperty("min").ToString());
                                    configItem.sliderItem.max = int.Parse(item.Value.GetProperty("max").ToString());
                                    configItem.sliderItem.tick = int.Parse(item.Value.GetProperty("tick").ToString());
                                    configItem.sliderItem.value = int.Parse(value);
                                    break;
                                case "dropdown":
                                    configItem.typeIndex = (int)EffectType.Dropdown;
                                    configItem.dropdownItem.value = int.Parse(value);
                                    configItem.dropdownItem.items.Clear();
                                    var dropdown = item.Value.GetProperty("items");
                                    foreach (var drop in dropdown.EnumerateArray())
                                    {
                                        configItem.dropdownItem.items.Add(drop.ToString());
                                    }
                                    break;
                                case "folderDropdown":
                                    configItem.typeIndex = (int)EffectType.FolderDropdown;
                                    configItem.folderItem.filter = item.Value.GetProperty("filter").ToString();
                                    configItem.folderItem.folder = item.Value.GetProperty("folder").ToString();
                                    configItem.folderItem.value = value;
                                    // Resolved against the description file's folder, so a
                                    // folderDropdown folder is looked up next to that file.
                                    configItem.folderItem.path = effectConfig.effectDictPath + "\\" + configItem.folderItem.folder;
                                    configItem.folderItem.items.Clear();
                                    Task.Run(() =>
                                    {
                                        try
                                        {
                                            if (Directory.Exists(configItem.folderItem.path))
                                            {
                                                foreach (var file in Directory.GetFiles(configItem.folderItem.path))
                                                {
                                                    if (string.IsNullOrEmpty(configItem.folderItem.filter))
                                                        configItem.folderItem.items.Add(Path.GetFileName(file));
                                                    else
                                                    {
                                                        string ext = "*" + Path.GetExtension(file);
                                                        if (Array.Exists(configItem.folderItem.filter.Split(';'), f => string.Equals(f.Trim(), ext, StringComparison.OrdinalIgnoreCase)))
                                                        {
                                                            configItem.folderItem.items.Add(Path.GetFileName(file));

                                                        }

                                                    }
                                                }
                                            }
                                        }
                                        catch { }

                                    }
                                    );
                                    break;
                                case "folderSelect":
                                    configItem.typeIndex = (int)EffectType.FolderSelect;
                                    configItem.folderSelItem.value = value;
                                    break;
                                case "font":
                                    configItem.typeIndex = (int)EffectType.Font;
                                    configItem.fontItem.value = value;
                                    break;
                                default:
                                    configItem.typeIndex = (int)EffectType.Label;
                                    configItem.labelItem.value = value;
                                    break;
                            }



                            // Reached only if every step for this setting succeeded; a
                            // folderDropdown item is added while its scan may still be running.
                            effectConfig.items.Add(configItem);



                        }
                        catch { }

                    }
                }
            }

            return effectConfig;
        }
    }
}
