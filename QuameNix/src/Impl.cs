/*
 * Manages a shortcut in the current user's Startup folder so that a program starts at logon.
 * SetStartUp creates or removes the .lnk file, and IsStartUp reports whether it exists. Both build
 * the same path from lnkName, so callers must pass the same name to each.
 */
using System;
using System.IO;

namespace QuameNix.Tool
{
    public class Impl
    {
        /// <summary>
        /// 开机启动
        /// </summary>
        /// <param name="exeDir">程序所在目录</param>
        /// <param name="exeName">程序名称</param>
        /// <param name="lnkName">快捷方式名称</param>
        /// <param name="bStartUp">是否开机启动</param>
        /// <param name="iconPath">图标地址</param>
        /// <param name="arguments">附带参数</param>
        /// <param name="Description">描述</param>
        public static bool SetStartUp(string exeDir, string exeName, string lnkName, bool bStartUp = true, string iconPath = "", string arguments = "", string Description = "酷壁PC客户端")
        {
            // The path is joined with a literal backslash, so lnkName "App" gives
            // "...\Startup\App.lnk". IsStartUp builds it the same way.
            string fileName = Environment.GetFolderPath(Environment.SpecialFolder.Startup) + $@"\{lnkName}.lnk";
            if (bStartUp)
            {
                string openPath;
                try
                {
                    // The old shortcut is removed first so the new one is built from these
                    // arguments alone.
                    if (File.Exists(fileName))
                        File.Delete(fileName);
                    openPath = System.IO.Path.Combine(exeDir, exeName);
                    // The shortcut is created through the Windows Script Host COM object and is
                    // only written to disk by Save.
                    var wshShell = new IWshRuntimeLibrary.WshShell();
                    var shortcut = (IWshRuntimeLibrary.IWshShortcut)wshShell.CreateShortcut(fileName);
                    shortcut.TargetPath = openPath;
                    shortcut.WorkingDirectory = exeDir;
                    // A WindowStyle of 1 opens the program in a normal window.
                    shortcut.WindowStyle = 1;
                    shortcut.Description = Description;
                    shortcut.IconLocation = iconPath;
                    shortcut.Arguments = arguments;
                    shortcut.Save();
                    return true;
                }
                catch (Exception)
                {
                    // Any failure, including the delete or the save, becomes false.
                    return false;
                }
            }
            else
            {
                // This delete sits outside any try, so an error here throws instead of returning
                // false. False means that no shortcut existed.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 开机启动是否已设置
        /// </summary>
        /// <returns>开机启动已设置</returns>
        public static bool IsStartUp(string lnkName)
        {
            string fileName = Environment.GetFolderPath(Environment.SpecialFolder.Startup) + $@"\{lnkName}.lnk";
            return File.Exists(fileName);
        }
    }
}
