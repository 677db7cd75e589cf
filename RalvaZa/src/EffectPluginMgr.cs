using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LANVENIXToolFuction;

namespace RalvaZa
{
    /// <summary>
    /// The two static entry points of an effect or plug-in DLL's EffectViewImpl class.
    /// </summary>
    public class EffectPlugItem
    {
        /// <summary>
        /// CreateView(string guid, int monitorIndex, string dllPath), giving the view.
        /// </summary>
        public MethodInfo createViewMethod;
        /// <summary>
        /// NotifyEffect(Dictionary&lt;string, object&gt;), taking a command.
        /// </summary>
        public MethodInfo notifyMethod;
    }

    public class EffectPluginMgr
    {
        private static readonly Lazy<EffectPluginMgr> _instance = new Lazy<EffectPluginMgr>(() => new EffectPluginMgr());
        public static EffectPluginMgr Instance => _instance.Value;

        private readonly Dictionary<string, EffectPlugItem> _loaded = new Dictionary<string, EffectPlugItem>();

        private static string Key(string dllPath)
        {
            return Path.GetFullPath(dllPath).ToLower();
        }

        /// <summary>
        /// Loads the DLL and finds its EffectViewImpl; null when the file cannot be loaded or has
        /// no such class with both methods.
        /// </summary>
        public EffectPlugItem LoadEffect(string dllPath)
        {
            try
            {
                string key = Key(dllPath);
                if (_loaded.TryGetValue(key, out EffectPlugItem loaded))
                {
                    return loaded;
                }
                Assembly assembly = Assembly.LoadFrom(key);
                Type impl = assembly.GetTypes().FirstOrDefault(t => t.Name == "EffectViewImpl");
                EffectPlugItem item = new EffectPlugItem()
                {
                    createViewMethod = impl?.GetMethod("CreateView", BindingFlags.Public | BindingFlags.Static),
                    notifyMethod = impl?.GetMethod("NotifyEffect", BindingFlags.Public | BindingFlags.Static),
                };
                if (item.createViewMethod == null || item.notifyMethod == null)
                {
                    LogHelper.LogError($"no EffectViewImpl in {dllPath}");
                    return null;
                }
                _loaded[key] = item;
                return item;
            }
            catch (Exception e)
            {
                LogHelper.LogError($"load {dllPath}: {e}");
                return null;
            }
        }

        /// <summary>
        /// Whether this DLL has been loaded already.
        /// </summary>
        public bool IsExitsPlugin(string dllPath)
        {
            try
            {
                return _loaded.ContainsKey(Key(dllPath));
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
