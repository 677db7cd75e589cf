using System;
using QuameNix.UI;

namespace MetalBallEffect.ViewModel
{
    /// <summary>
    /// The one view model every EffectView shares as its DataContext.
    /// </summary>
    class EffectViewModel : ViewModelBase
    {
        static Lazy<EffectViewModel> lazyVM = new Lazy<EffectViewModel>(() => new EffectViewModel());

        public static EffectViewModel Instance { get { return lazyVM.Value; } }
    }
}
