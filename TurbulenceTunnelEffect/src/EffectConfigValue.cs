/*
 * Declares an empty class that has only a parameterless constructor.
 */
using TurbulenceTunnelEffect.ViewModel;

namespace TurbulenceTunnelEffect
{
    public class EffectConfigValue
    {
        public EffectConfigValue()
        {
        }
    }
}
