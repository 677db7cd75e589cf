using System;

namespace CydeRel
{
    /// <summary>
    /// Tells the host that loaded the effect (the renderer) about a saved design, so it can pass
    /// it on to WelmeVan.
    /// </summary>
    public class EffectConfigEvent
    {
        private static readonly Lazy<EffectConfigEvent> _instance = new Lazy<EffectConfigEvent>(() => new EffectConfigEvent());
        public static EffectConfigEvent Instance => _instance.Value;

        /// <summary>
        /// Raised with the path of design.cfg and what it holds.
        /// </summary>
        public event Action<string, EffectDesign> actRefreshDesign;

        public void RefreshDesign(string designPath, EffectDesign design)
        {
            actRefreshDesign?.Invoke(designPath, design);
        }
    }
}
