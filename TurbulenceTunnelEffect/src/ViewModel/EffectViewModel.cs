/*
 * Provides one lazily created shared EffectViewModel, which each EffectView sets as its
 * DataContext.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace TurbulenceTunnelEffect.ViewModel
{
    class EffectViewModel : ViewModelBase
    {
        public Dictionary<string, EffectView> _effectManager = new Dictionary<string, EffectView>();

        /// <summary>
        /// Lazy's default mode creates the instance once, even when Instance is first read from
        /// several threads.
        /// </summary>
        static Lazy<EffectViewModel> lazyVM = new Lazy<EffectViewModel>(() =>
        {
            return new EffectViewModel();
        });

        public EffectViewModel()
        {

        }

        public static EffectViewModel Instance { get { return lazyVM.Value; } }
    }
}
