/*
 * Keeps one EffectView per guid in a static registry and routes host commands to the view
 * registered under the guid carried in each command dictionary.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TurbulenceTunnelEffect
{
    public class EffectViewImpl
    {
        static Dictionary<string, EffectView> _effectManager = new Dictionary<string, EffectView>();

        /// <summary>
        /// Repeated calls with the same guid return the existing view; monitorIndex and dllPath are
        /// then ignored.
        /// </summary>
        public static FrameworkElement CreateView(string guid,int monitorIndex, string dllPath)
        {
            if (_effectManager.ContainsKey(guid))
            {
                return _effectManager[guid];
            }
            _effectManager[guid] = new EffectView(monitorIndex, dllPath);
            return _effectManager[guid];
        }

        public static void NotifyEffect(Dictionary<string, object> cfg)
        {
            try
            {
                // Commands without a "guid" key or with an unregistered guid are dropped; a null
                // cfg throws and is swallowed by the catch.
                if (!cfg.ContainsKey("guid"))
                    return;
                var effectguid = cfg["guid"].ToString();
                if (_effectManager.ContainsKey(effectguid))
                {
                    _effectManager[effectguid]?.NotifyEffect(cfg);
                }
            }
            catch
            {

            }
        }
    }
}
