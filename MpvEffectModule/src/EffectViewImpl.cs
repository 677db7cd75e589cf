/*
 * Keeps one view per guid in a static map shared by all callers: CreateView builds or reuses a
 * view, and NotifyEffect passes a config to the view whose guid the config names.
 */
using System.Collections.Generic;
using System.Windows;

namespace MpvEffectModule
{
    public class EffectViewImpl
    {
        private static Dictionary<string, EffectView> _effectManager = new Dictionary<string, EffectView>();
        
        public static FrameworkElement CreateView(string guid, int monitorIndex, string dllPath)
        {
            // A repeated guid returns the first view, and the new monitorIndex and dllPath values
            // are ignored.
            if (_effectManager.ContainsKey(guid))
            { return _effectManager[guid]; }
            _effectManager[guid] = new EffectView(monitorIndex, dllPath);
            return _effectManager[guid];
        }

        public static void NotifyEffect(Dictionary<string, object> cfg)
        {
            try
            {
                if (!cfg.ContainsKey("guid"))
                    return;
                var key= cfg["guid"].ToString();
                if (_effectManager.ContainsKey(key))
                { _effectManager[key]?.NotifyEffect(cfg); }
            }catch {
            }
        }
    }
}
