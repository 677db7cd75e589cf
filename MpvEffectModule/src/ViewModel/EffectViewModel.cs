/*
 * Holds one shared set of playback and picture settings for the effect view. Each setting is a
 * property whose setter passes its name, its backing field and the new value to the base class Set
 * method. Refresh signals any listeners attached to RefreshVideo.
 */
using System;
using System.Collections.Generic;
using QuameNix.UI;

namespace MpvEffectModule.ViewModel
{
    class EffectViewModel : ViewModelBase
    {
        #region Singleton
        /// <summary>
        /// Lazy builds the instance on the first read of Instance and, in its default mode, builds
        /// it only once across threads. The public constructor still lets code create separate
        /// instances that do not share this state.
        /// </summary>
        private static readonly Lazy<EffectViewModel> lazyVM = new Lazy<EffectViewModel>(() => new EffectViewModel());
        public static EffectViewModel Instance { get { return lazyVM.Value; } }
        #endregion

        #region Property
        /// <summary>
        /// This public map is separate from the static map in EffectViewImpl, so entries added to
        /// one are not seen in the other.
        /// </summary>
        public Dictionary<string, EffectView> _effectManager = new Dictionary<string, EffectView>();
        private string _dllPath = "";
        public string dllPath
        {
            get
            {
                return _dllPath;
            }
            set
            {
                // The string passed to Set matches the property name exactly, so renaming a
                // property means updating both.
                Set<string>("dllPath", ref _dllPath, value);
            }
        }
        private string _sVideoPath = @"\Resources\Default\vd.mp4";
        public string sVideoPath
        {
            get
            {
                return _sVideoPath;
            }
            set
            {
                Set<string>("sVideoPath", ref _sVideoPath, value);
            }
        }
        private string _sTmpVideoPath = "";
        public string sTmpVideoPath
        {
            get
            {
                return _sTmpVideoPath;
            }
            set
            {
                Set<string>("sTmpVideoPath", ref _sTmpVideoPath, value);
            }
        }

        private bool _isMuted = true;
        public bool isMuted
        {
            get
            {
                return _isMuted;
            }
            set
            {
                Set<bool>("isMuted", ref _isMuted, value);
            }
        }

        private bool _isDirection = true;
        public bool isDirection
        {
            get
            {
                return _isDirection;
            }
            set
            {
                Set<bool>("isDirection", ref _isDirection, value);
            }
        }

        private int _strechMode = 1;
        public int strechMode
        {
            get
            {
                return _strechMode;
            }
            set
            {
                Set<int>("strechMode", ref _strechMode, value);
            }
        }

        private int _iDrakVal = 100;
        public int iDrakVal
        {
            get
            {
                return _iDrakVal;
            }
            set
            {
                Set<int>("iDrakVal", ref _iDrakVal, value);
            }
        }
        private double _Hue = 0.0;
        public double Hue
        {
            get
            {
                return _Hue;
            }
            set
            {
                Set<double>("Hue", ref _Hue, value);
            }
        }
        /// <summary>
        /// Saturation starts at 1000 while Hue and Luminosity start at 0, so restoring defaults
        /// must bring back 1000 here, not zero.
        /// </summary>
        private double _Saturation = 1000;
        public double Saturation
        {
            get
            {
                return _Saturation;
            }
            set
            {
                Set<double>("Saturation", ref _Saturation, value);
            }
        }
        private double _Luminosity = 0;
        public double Luminosity
        {
            get
            {
                return _Luminosity;
            }
            set
            {
                Set<double>("Luminosity", ref _Luminosity, value);
            }
        }

        /// <summary>
        /// A public delegate field rather than an event, so any code can invoke or replace it, and
        /// assigning with = drops handlers that were already added.
        /// </summary>
        public EventHandler RefreshVideo;
        #endregion
        public EffectViewModel() { }

        public void Refresh()
        {
            // Passes null as the EventArgs, so handlers must not read from it; with no handler
            // attached, the call does nothing.
            RefreshVideo?.Invoke(this, null);
        }
    }
}
