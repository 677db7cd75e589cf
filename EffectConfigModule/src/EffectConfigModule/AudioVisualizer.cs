using System;
using EffectConfigModule.SpectrumHelp;

namespace EffectConfigModule
{
    /// <summary>
    /// The system-audio spectrum of SpectrumBase for one listener, which is called after every
    /// refresh.
    /// </summary>
    public class AudioVisualizer
    {
        private static readonly Lazy<AudioVisualizer> _instance = new Lazy<AudioVisualizer>(() => new AudioVisualizer());
        public static AudioVisualizer Instance => _instance.Value;

        private Action _update;

        public void Initialize(Action update)
        {
            SpectrumBase.Instance.InitializeCapture();
            if (_update == null)
            {
                SpectrumBase.Instance.UpdateEvent += () => _update?.Invoke();
            }
            _update = update;
        }

        public void StartRecording()
        {
            SpectrumBase.Instance.Start();
        }

        public void Stop()
        {
            SpectrumBase.Instance.Stop();
        }

        /// <summary>
        /// The magnitudes of the latest spectrum, or null before there is one.
        /// </summary>
        public double[] GetSpectrum()
        {
            return SpectrumBase.Instance.GetDftData();
        }

        /// <summary>
        /// The frequency, in Hz, of one step of GetSpectrum.
        /// </summary>
        public double FrequencyPerIndex => SpectrumBase.Instance.frequencyPerIndex;
    }

    /// <summary>
    /// How a bar's magnitude is scaled into 0..1.
    /// </summary>
    public enum ScalingStrategy
    {
        Decibel,
        Linear,
        Sqrt,
    }

    /// <summary>
    /// Turns the spectrum into BarCount values from 0 to 1 between MinimumFrequency and
    /// MaximumFrequency, for a web page's audio listener.
    /// </summary>
    public class WebLineSpectrum
    {
        public WebLineSpectrum(int barCount)
        {
            BarCount = barCount;
        }

        public AudioVisualizer SpectrumProvider { get; set; }
        /// <summary>
        /// A bar takes the mean of its frequencies when true, their peak when false.
        /// </summary>
        public bool UseAverage { get; set; }
        public int BarCount { get; set; }
        public double BarSpacing { get; set; }
        /// <summary>
        /// Bars split the frequency range evenly on a log scale when true.
        /// </summary>
        public bool IsXLogScale { get; set; }
        public ScalingStrategy ScalingStrategy { get; set; } = ScalingStrategy.Linear;
        public int MaximumFrequency { get; set; } = 20000;
        public int MinimumFrequency { get; set; } = 20;

        public float[] livelyGetSystemAudioSpectrum()
        {
            double[] spectrum = SpectrumProvider?.GetSpectrum();
            if (spectrum == null || BarCount <= 0)
            {
                return null;
            }
            // A full-scale sine gives a magnitude of half the FFT length, which is the length of
            // the spectrum.
            double fullScale = Math.Max(1, spectrum.Length);
            double step = SpectrumProvider.FrequencyPerIndex;
            float[] bars = new float[BarCount];
            for (int i = 0; i < BarCount; i++)
            {
                int from = Math.Clamp((int)(Frequency(i) / step), 0, spectrum.Length - 1);
                int to = Math.Clamp((int)(Frequency(i + 1) / step), from + 1, spectrum.Length);
                double value = 0;
                for (int j = from; j < to; j++)
                {
                    value = UseAverage ? value + spectrum[j] / (to - from) : Math.Max(value, spectrum[j]);
                }
                value /= fullScale;
                value = ScalingStrategy == ScalingStrategy.Sqrt ? Math.Sqrt(value)
                    : ScalingStrategy == ScalingStrategy.Decibel ? (20 * Math.Log10(Math.Max(value, 1e-5)) + 90) / 90
                    : value;
                bars[i] = (float)Math.Clamp(value, 0, 1);
            }
            return bars;
        }

        /// <summary>
        /// The lower frequency of bar i, so Frequency(BarCount) is the maximum.
        /// </summary>
        private double Frequency(int i)
        {
            double part = (double)i / BarCount;
            return IsXLogScale
                ? MinimumFrequency * Math.Pow((double)MaximumFrequency / MinimumFrequency, part)
                : MinimumFrequency + (MaximumFrequency - MinimumFrequency) * part;
        }
    }
}
