using System.Collections.Generic;
using System.Windows;

namespace MetalBallEffect
{
    /// <summary>
    /// The entry points the renderer looks up: one view per guid, and commands passed to it.
    /// </summary>
    public class EffectViewImpl
    {
        static Dictionary<string, EffectView> _effectManager = new Dictionary<string, EffectView>();

        public static FrameworkElement CreateView(string guid, int monitorIndex, string dllPath)
        {
            if (!_effectManager.ContainsKey(guid))
            {
                _effectManager[guid] = new EffectView(monitorIndex, dllPath);
            }
            return _effectManager[guid];
        }

        public static void NotifyEffect(Dictionary<string, object> cfg)
        {
            try
            {
                if (cfg.TryGetValue("guid", out object guid) && _effectManager.TryGetValue(guid.ToString(), out EffectView view))
                {
                    view?.NotifyEffect(cfg);
                }
            }
            catch
            {
            }
        }
    }
}
