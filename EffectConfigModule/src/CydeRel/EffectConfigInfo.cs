/*
 * Keeps the view-model state for one effect: its paths, its editable items and a list of saved
 * config files, and it can cycle through those files on a timer. AddConfigPath registers a file
 * under its lowercased path and a numeric id. SelectConfigPath and DeleteConfig find entries by
 * that id, and LoadConfigPath copies a file's key/value pairs into the matching items. StartSwtich
 * and StopSwtich run a one-second timer; once effectAutoSwitchSpan minutes have passed, it moves
 * curSwitchIndex to the next entry with wrap-around on the UI dispatcher and loads that file.
 * curSwitchIndex, curIndexName and innerFileIndex describe the current file and are always set
 * together.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Timers;
using System.Windows;
using LANVENIXCplusplus;
using LANVENIXToolFuction;
using QuameNix.UI;
using static CydeRel.EffectConfigItem;

namespace CydeRel
{
    public class EffectConfigInfo : ViewModelBase
    {
        private string _effectName = "";
        private int _effectType = 0;
        private string _effectFullPath = "";
        private string _effectDictPath = "";
        private string _effectConfigPath = "";
        private string _effectConfigFolder = "";
        private ObservableCollection<EffectConfigItem> _items = new ObservableCollection<EffectConfigItem>();
        private int _effectConfigShowMore = 0;
        private ObservableCollection<EffectConfigFileInfo> _configFileItems = new ObservableCollection<EffectConfigFileInfo>();
        private int _effectAutoSwitchConfig = 0;
        /// <summary>
        /// Auto-switch interval in minutes; OnSwichTimer multiplies it by 60000 to get milliseconds
        /// and by 60 to get the countdown in seconds.
        /// </summary>
        private int _effectAutoSwitchSpan = 1;
        /// <summary>
        /// Seconds left until the next switch, refreshed on each timer tick while the interval
        /// runs.
        /// </summary>
        private int _effectAutoSwitchLeftSec = 1;
        /// <summary>
        /// Position in configFileItems of the current config file, or -1 when none is selected, in
        /// which case StartSwtich begins from the first entry.
        /// </summary>
        private int _curSwitchIndex = -1;
        private uint _hoverSwitchIndex = 0;
        private string _curIndexName = "";
        /// <summary>
        /// Id of the current file, copied from its EffectConfigFileInfo.index.
        /// </summary>
        private uint _innerFileIndex = 0;
        /// <summary>
        /// Tick from which the current switch interval is measured; it is reset on each start and
        /// on each switch.
        /// </summary>
        private ulong _curTick = 0;
        /// <summary>
        /// Created on the first StartSwtich and reused afterwards, so the Elapsed handler is
        /// attached once.
        /// </summary>
        private Timer _timer = null;
        private ConfigCommand _ResetCommand = null;

        public string effectName
        {
            get => _effectName;
            set => Set(nameof(effectName), ref _effectName, value);
        }

        public int effectType
        {
            get => _effectType;
            set => Set(nameof(effectType), ref _effectType, value);
        }

        public string effectFullPath
        {
            get => _effectFullPath;
            set => Set(nameof(effectFullPath), ref _effectFullPath, value);
        }

        public string effectDictPath
        {
            get => _effectDictPath;
            set => Set(nameof(effectDictPath), ref _effectDictPath, value);
        }
        public string effectConfigPath
        {
            get => _effectConfigPath;
            set => Set(nameof(effectConfigPath), ref _effectConfigPath, value);
        }

        public string effectConfigFolder
        {
            get => _effectConfigFolder;
            set => Set(nameof(effectConfigFolder), ref _effectConfigFolder, value);
        }

        public ObservableCollection<EffectConfigItem> items
        {
            get => _items;
            set => Set(nameof(items), ref _items, value);
        }

        public int effectConfigShowMore
        {
            get => _effectConfigShowMore;
            set => Set(nameof(effectConfigShowMore), ref _effectConfigShowMore, value);
        }

        public ObservableCollection<EffectConfigFileInfo> configFileItems
        {
            get => _configFileItems;
            set => Set(nameof(configFileItems), ref _configFileItems, value);
        }

        public int effectAutoSwitchConfig
        {
            get => _effectAutoSwitchConfig;
            set => Set(nameof(effectAutoSwitchConfig), ref _effectAutoSwitchConfig, value);
        }

        public int effectAutoSwitchSpan
        {
            get => _effectAutoSwitchSpan;
            set => Set(nameof(effectAutoSwitchSpan), ref _effectAutoSwitchSpan, value);
        }

        public int effectAutoSwitchLeftSec
        {
            get => _effectAutoSwitchLeftSec;
            set => Set(nameof(effectAutoSwitchLeftSec), ref _effectAutoSwitchLeftSec, value);
        }

        public int curSwitchIndex
        {
            get => _curSwitchIndex;
            set => Set(nameof(curSwitchIndex), ref _curSwitchIndex, value);
        }

        public uint hoverSwitchIndex
        {
            get => _hoverSwitchIndex;
            set => Set(nameof(hoverSwitchIndex), ref _hoverSwitchIndex, value);
        }

        public string curIndexName
        {
            get => _curIndexName;
            set => Set(nameof(curIndexName), ref _curIndexName, value);
        }

        public uint innerFileIndex
        {
            get => _innerFileIndex;
            set => Set(nameof(innerFileIndex), ref _innerFileIndex, value);
        }

        public ConfigCommand ResetCommand
        {
            get
            {
                // Created on first access and cached, so every binding shares one command
                // instance.
                return _ResetCommand ?? (_ResetCommand = new ConfigCommand(obj =>
                   {
                       try
                       {
                           // The parameter is the item to reset; anything else is ignored, and
                           // exceptions from SetValue are swallowed.
                           if (obj != null && obj is EffectConfigItem)
                           {
                               EffectConfigItem it = obj as EffectConfigItem;
                               if (it == null)
                               {
                                   return;
                               }
                               it.SetValue(it.defaultValue);
                           }
                       }
                       catch
                       {

                       }
                   }));
            }
        }

        public bool GetExitsConfig(string path)
        {
            //所有配置全部使用小写进行索引，避免区分大小写
            path = path.ToLower();
            // Matches work because AddConfigPath lowercases paths before storing them; ToLower
            // uses the current culture.
            foreach (EffectConfigFileInfo it in configFileItems)
            {
                if (it.fullPath == path)
                {
                    return true;
                }
            }
            return false;
        }

        public int FindExitsConfigIndex(string path)
        {
            //所有配置全部使用小写进行索引，避免区分大小写
            path = path.ToLower();
            for (int i = 0; i < configFileItems.Count; i++)
            {
                if (configFileItems[i].fullPath == path)
                {
                    return i;
                }
            }
            // -1 tells the caller that the path is not in the list.
            return -1;
        }

        public void CleanStopSwich()
        {
            // Stops switching and forgets the current file, so the next StartSwtich restarts at
            // entry 0 and loads it at once.
            StopSwtich();
            curSwitchIndex = -1;
            curIndexName = "";
            innerFileIndex = 0;
        }
        public void StartSwtich()
        {
            // With no files there is nothing to cycle, so the timer is neither created nor started
            // and effectAutoSwitchConfig stays unchanged.
            if (configFileItems.Count == 0)
            {
                return;
            }

            if (_timer == null)
            {
                _timer = new Timer();
                _timer.AutoReset = true;
                // Ticks every second so that effectAutoSwitchLeftSec can count down; the actual
                // switch waits for the full span.
                _timer.Interval = 1000;
                _timer.Elapsed += OnSwichTimer;
            }
            // Each start measures a fresh full span from now, even when resuming after StopSwtich.
            _curTick = TimeHelp.GetTickCount64();
            if (curSwitchIndex == -1)
            {
                //重新开始配置
                curSwitchIndex = 0;
                string path = configFileItems[curSwitchIndex].fullPath;
                curIndexName = configFileItems[curSwitchIndex].fileName;
                innerFileIndex = configFileItems[curSwitchIndex].index;
                // When resuming with an index already set, the current file is not reloaded; only
                // a fresh start loads entry 0 right away.
                LoadConfigPath(path);
            }
            _timer?.Start();
            effectAutoSwitchConfig = 1;
        }

        public void StopSwtich()
        {
            // Only pauses: curSwitchIndex is kept, so StartSwtich resumes from the same file.
            _timer?.Stop();
            effectAutoSwitchConfig = 0;
        }

        private void OnSwichTimer(object source, ElapsedEventArgs e)
        {
            try
            {

                int leftSec = 0;
                // Example: a span of 5 minutes passes 300000 ms here, and once it has elapsed the
                // countdown below is reset to 300 seconds.
                ulong lastTick = TimeHelp.CheckIntervalLeft(_curTick, (ulong)effectAutoSwitchSpan * 60000ul, ref leftSec);
                // A zero result means the interval has not yet elapsed, and leftSec holds the
                // seconds remaining for display.
                if (lastTick == 0)
                {
                    //没有到达切换间隔
                    effectAutoSwitchLeftSec = leftSec;
                    return;
                }
                //到达切换间隔
                effectAutoSwitchLeftSec = effectAutoSwitchSpan * 60;
                // The next interval is measured from the tick the helper returned, not from the
                // moment this handler ran.
                _curTick = lastTick;
                //切换时候需要使用主线程去进行，否者根据目录加载文件会崩溃
                Application.Current.Dispatcher.InvokeAsync(() =>
                {

                    // The list is checked again here because it can change between the timer tick
                    // and this dispatched call.
                    if (configFileItems.Count == 0)
                    {
                        StopSwtich();
                        return;
                    }
                    // Wraps to the start. With 3 files, index 2 goes to 0 and index 0 goes to 1.
                    // The >= also sends an index left past the end after removals back to 0, and
                    // -1 becomes 0 through the increment.
                    if (curSwitchIndex >= configFileItems.Count - 1)
                    {
                        curSwitchIndex = 0;
                    }
                    else
                    {
                        curSwitchIndex++;
                    }
                    string path = configFileItems[curSwitchIndex].fullPath;
                    curIndexName = configFileItems[curSwitchIndex].fileName;
                    innerFileIndex = configFileItems[curSwitchIndex].index;
                    LoadConfigPath(path);
                });
            }
            catch
            {

            }
        }

        public void AddConfigPath(string path)
        {
            // Any exception, for example from a null path, is swallowed and nothing is added.
            try
            {
                //所有配置全部使用小写进行索引，避免区分大小写
                path = path.ToLower();
                // Already-listed paths are skipped, so adding one file twice in different letter
                // case keeps a single entry.
                if (!GetExitsConfig(path))
                {
                    EffectConfigFileInfo fileInfo = new EffectConfigFileInfo();
                    // SelectConfigPath and DeleteConfig look entries up by this id.
                    fileInfo.index = AssistHelp.GetInnerCfgIndex();
                    fileInfo.fullPath = path;
                    fileInfo.fileName = Path.GetFileName(path);
                    DateTime time = File.GetLastWriteTime(path);
                    // Write time formatted as a two-digit year, month and day, followed by a
                    // 24-hour time.
                    fileInfo.dateTime = time.ToString("yyMMdd-HH:mm:ss");
                    configFileItems.Add(fileInfo);
                }
            }
            catch
            {

            }
        }

        public bool SelectConfigPath(uint innerId, bool load = false)
        {
            bool bFind = false;
            // The loop does not stop on a match, so if several entries share the id, the last one
            // becomes current.
            for (int i = 0; i < configFileItems.Count; i++)
            {
                if (configFileItems[i].index == innerId)
                {
                    bFind = true;
                    curSwitchIndex = i;
                    curIndexName = configFileItems[i].fileName;
                    innerFileIndex = configFileItems[curSwitchIndex].index;
                    // Without load only the selection moves; the items keep their values until
                    // LoadConfigPath runs.
                    if (load)
                    {
                        LoadConfigPath(configFileItems[i].fullPath);
                    }
                }
            }
            return bFind;
        }

        public bool DeleteConfig(uint innerId)
        {
            for (int i = 0; i < configFileItems.Count; i++)
            {
                if (configFileItems[i].index == innerId)
                {

                    // The file is deleted before the entry is removed, so an exception from
                    // File.Delete leaves the entry listed and reaches the caller, since nothing
                    // here catches it.
                    File.Delete(configFileItems[i].fullPath);
                    configFileItems.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        public void LoadConfigPath(string path)
        {
            try
            {
                Dictionary<string, string> dict = EffectConfigTool.GetLastConfig(path);
                // An empty result leaves every item untouched.
                if (dict.Count == 0)
                {
                    return;
                }
                foreach (EffectConfigItem item in items)
                {
                    if (dict != null)
                    {
                        // Items whose key is absent from the file keep their current values.
                        if (dict.ContainsKey(item.key))
                        {
                            if (item.typeIndex == (int)EConfigType.TYPE_FILE_PATH)
                            {
                                string filePath = dict[item.key];
                                // A value with no colon is taken as relative to the config file's
                                // folder: path c:\cfg\a.ini with value tex\b.png gives
                                // c:\cfg\tex\b.png.
                                if (filePath.IndexOf(":", 0) == -1)
                                {
                                    filePath = Path.GetDirectoryName(path) + "\\" + filePath;
                                }
                                item.SetValue(filePath);
                            }
                            else
                            {
                                item.SetValue(dict[item.key]);
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }
    }
}
