/*
 * Manages the current monitor's playlist: building entries from packages, videos, web effects and
 * designs, removing or clearing them, running one, toggling automatic switching, and saving or
 * deleting named playlist files. Every entry operation goes through
 * curMonitorEffectSetting.vPlayList, so it affects only the selected monitor. Entries are
 * identified by EffectKey, and each InsertPlayList overload skips an item whose key is already in
 * the list. Saved playlists are listed in vLocalPlayListFile and matched by name without regard to
 * case.
 */
using QuameNix.Tool;
using QuameNix.UI;
using QuameNix.LibCurl;
using LANVENIXToolFuction;

using WelmeVan.TaskbarTool;
using WelmeVan.ViewModel;
using WelmeVan.Helper;

using LANVENIXMsg;
using Newtonsoft.Json.Linq;
using WelmeVanModelBase;

using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using MessageBox = System.Windows.MessageBox;

namespace WelmeVan
{
    /// <summary>
    /// 播放列表
    /// </summary>
    public partial class MainVM : ViewModelBase
    {
        /// <summary>
        /// _newPlayListWin is non-null while the naming window is open; its Closed handler sets it
        /// back to null.
        /// </summary>
        NewPlayListWindow _newPlayListWin;
        DelegateCommand _NewPlayListCmd;

        /// <summary>
        /// 新建播放列表
        /// </summary>
        public DelegateCommand NewPlayListCmd
        {
            get
            {
                return _NewPlayListCmd ?? (_NewPlayListCmd = new DelegateCommand(delegate (object o)
                {
                    try
                    {
                        // Only one naming window is created at a time; a click while it is open
                        // calls Show on the same window again.
                        if (_newPlayListWin == null)
                        {
                            _newPlayListWin = new NewPlayListWindow();
                            _newPlayListWin.Owner = Instance._mainWindow;
                            // The window reports the chosen name to NewPlayListCallback through
                            // NewPlayListAct.
                            _newPlayListWin.NewPlayListAct += NewPlayListCallback;
                            _newPlayListWin.Closed += (s, e) =>
                            {
                                try
                                {
                                    _newPlayListWin = null;
                                }
                                catch
                                {

                                }
                            };
                        }
                        _newPlayListWin.Show();
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);

                    }
                }));
            }
        }

        /// <summary>
        /// Case-insensitive search by name, so "Work" and "work" match; returns the index or -1.
        /// </summary>
        private int FindRepetitionPlayListFile(string Name)
        {
            for (int i = 0; i < vLocalPlayListFile.Count; i++)
            {
                if (string.Compare(vLocalPlayListFile[i].Name, Name, true) == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        public void NewPlayListCallback(string name)
        {
            // The playlist is saved first, and an empty path from SavePlayList means the save
            // failed, so nothing is listed. If the name is already listed, the file is still
            // written but no second entry is added.
            string sPath = MainSettingMgr.Instance.SavePlayList(name, curMonitorEffectSetting.vPlayList);
            if (string.IsNullOrEmpty(sPath))
            {
                return;
            }
            if (FindRepetitionPlayListFile(name) != -1)
            {
                return;
            }
            PlayListFile playList = new PlayListFile();
            playList.Name = name;
            playList.FilePath = sPath;
            vLocalPlayListFile.Add(playList);
        }

        public void DeletePlayListFile(PlayListFile item)
        {
            try
            {
                // The file is deleted before the list entry. If the delete throws, the entry stays
                // in the list and the error is logged.
                File.Delete(item.FilePath);
                vLocalPlayListFile.Remove(item);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }

        }
        DelegateCommand _SwicthPlayListItemCmd;
        private int FindPlayListRepetitionItem(LocalPlayListItem findItem)
        {
            try
            {
                // Returns the index of the first entry with the same EffectKey, or -1.
                // FindRepetition below does the same search and is the one the insert methods use.
                for (int i = 0; i < curMonitorEffectSetting.vPlayList.Count; i++)
                {
                    if (curMonitorEffectSetting.vPlayList[i].EffectKey == findItem.EffectKey)
                    {
                        return i;
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
            return -1;
        }

        private int FindRepetition(LocalPlayListItem findItem)
        {
            try
            {
                for (int i = 0; i < curMonitorEffectSetting.vPlayList.Count; i++)
                {
                    if (curMonitorEffectSetting.vPlayList[i].EffectKey == findItem.EffectKey)
                    {
                        return i;
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
            return -1;
        }

        public void InsertPlayList(LocalPackageItem effitem)
        {
            try
            {
                // Type 0 entries come from packages: the key is the package's identify key, the
                // command is empty, and the path is the package DLL.
                LocalPlayListItem lItem = new LocalPlayListItem();
                lItem.Type = 0;
                lItem.EffectKey = effitem.sIdentifyKey;
                lItem.Name = effitem.sName;
                lItem.Desc = effitem.sDesc;
                lItem.sIdentifyKey = effitem.sIdentifyKey;
                lItem.EffectName = effitem.sModelName;
                lItem.EffectPath = effitem.GetPackageDllPath();
                lItem.Command = "";
                lItem.ThumbnailPath = effitem.sThumbPicPath;

                if (FindRepetition(lItem) == -1)
                {
                    curMonitorEffectSetting.vPlayList.Add(lItem);
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }

        public void InsertPlayList(LocalVideoItem effitem)
        {
            try
            {
                LocalPlayListItem lItem = new LocalPlayListItem();
                lItem.Type = 1;
                // Type 1 entries are videos, keyed by file path and run through the video module
                // with the path as the command. Desc reads like "<duration> (1920x1080)".
                lItem.EffectKey = effitem.sPath;
                lItem.Name = effitem.sName;
                lItem.Desc = string.Format("{0} ({1}x{2})", effitem.sDuration, effitem.iVideoWidth, effitem.iVideoHeight);
                lItem.sIdentifyKey = "VideoEffectModule_v1.0";
                lItem.EffectName = "Video Effect";
                lItem.EffectPath = AppDomain.CurrentDomain.BaseDirectory + @"\mpveffectmodule.dll";
                lItem.Command = effitem.sPath;
                lItem.ThumbnailPath = effitem.sThumbPicPath;

                if (FindRepetition(lItem) == -1)
                {
                    curMonitorEffectSetting.vPlayList.Add(lItem);
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }

        public void InsertPlayList(LocalWebItem effitem)
        {
            try
            {
                LocalPlayListItem lItem = new LocalPlayListItem();
                var options = new JsonSerializerOptions
                {
                    WriteIndented = true,
                };
                // Type 2 entries are web effects. The whole LocalWebItem is serialised as indented
                // JSON, encoded as UTF-8 and then as Base64 into Command; CommandEx holds the
                // entry file path and EffectKey the lower-case descriptor path.
                string json = JsonSerializer.Serialize(effitem, options);
                string json64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
                lItem.Type = 2;
                lItem.EffectKey = effitem.EffectJsonPath;

                lItem.Desc = effitem.Desc;
                lItem.sIdentifyKey = "WebEffectModule_v1.0";
                lItem.Name = effitem.Title;
                lItem.EffectName = "Web Effect";
                lItem.EffectPath = AppDomain.CurrentDomain.BaseDirectory + @"\webeffectmodule.dll";
                lItem.Command = json64;
                lItem.CommandEx = effitem.EffectPath;
                lItem.ThumbnailPath = effitem.ThumbnailPath;

                if (FindRepetition(lItem) == -1)
                {
                    curMonitorEffectSetting.vPlayList.Add(lItem);
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }

        public void InsertPlayList(LocalDesignItem effitem)
        {
            try
            {
                LocalPlayListItem lItem = new LocalPlayListItem();
                // Type 3 entries are designs, and they need their effect package registered;
                // otherwise nothing is added. The command is the design's config path and the DLL
                // is the package's.
                if (!vExitsPackageList.ContainsKey(effitem.sEffectName))
                {
                    return;
                }
                LocalPackageItem package = vExitsPackageList[effitem.sEffectName];
                lItem.Type = 3;
                lItem.EffectKey = effitem.designPath;
                lItem.Name = effitem.sName;
                lItem.Desc = effitem.sDesc;
                lItem.sIdentifyKey = package.sIdentifyKey;
                lItem.EffectName = package.sName;
                lItem.EffectPath = package.GetPackageDllPath();
                lItem.Command = effitem.sConfigPath;
                lItem.ThumbnailPath = effitem.sThumbFile;

                if (FindRepetition(lItem) == -1)
                {
                    curMonitorEffectSetting.vPlayList.Add(lItem);
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }

        /// <summary>
        /// Empties only the current monitor's playlist; saved playlist files are untouched.
        /// </summary>
        public void CleanPlayList()
        {
            try
            {
                curMonitorEffectSetting.vPlayList.Clear();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }

        public void SwitchPlayListEffect(LocalPlayListItem item)
        {
            try
            {
                // Runs the chosen entry on the current monitor; errors are logged.
                curMonitorEffectSetting.RunPlayList(item);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }

        DelegateCommand _DeletePlayListItemCmd;
        public DelegateCommand SwicthPlayListItemCmd
        {
            get
            {
                return _SwicthPlayListItemCmd ?? (_SwicthPlayListItemCmd = new DelegateCommand(delegate (object o)
                {
                    try
                    {
                        // The parameter is matched by its runtime type name: a LocalPlayListItem
                        // is used directly, a Grid passes the item in its Tag, and any other type
                        // is ignored.
                        string sType = o.GetType().ToString();
                        if (sType == "WelmeVan.LocalPlayListItem")
                        {
                            LocalPlayListItem item = (LocalPlayListItem)o;
                            SwitchPlayListEffect(item);
                        }
                        else if (sType == "System.Windows.Controls.Grid")
                        {
                            LocalPlayListItem item = (LocalPlayListItem)((Grid)o).Tag;
                            SwitchPlayListEffect(item);
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        DelegateCommand _StartAutoSwitchCmd;

        public DelegateCommand DeletePlayListItemCmd
        {
            get
            {
                return _DeletePlayListItemCmd ?? (_DeletePlayListItemCmd = new DelegateCommand(delegate (object o)
                {
                    try
                    {
                        // Removal is by object from the current monitor's playlist; a parameter of
                        // another type throws on the cast and is logged.
                        LocalPlayListItem item = (LocalPlayListItem)o;
                        curMonitorEffectSetting.vPlayList.Remove(item);
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }

        public DelegateCommand StartAutoSwitchCmd
        {
            get
            {
                return _StartAutoSwitchCmd ?? (_StartAutoSwitchCmd = new DelegateCommand(delegate (object o)
                {
                    try
                    {
                        // Works as a toggle on the current monitor, choosing stop or start from
                        // bStartAutoSwitch.
                        if (curMonitorEffectSetting.bStartAutoSwitch)
                        {
                            curMonitorEffectSetting.StopAutoSwitch();
                        }
                        else
                        {
                            curMonitorEffectSetting.StartAutoSwitch();
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                    }
                }));
            }
        }
    }
}
