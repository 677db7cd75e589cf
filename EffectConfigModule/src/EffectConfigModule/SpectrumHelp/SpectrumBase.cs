using NAudio.CoreAudioApi;
using NAudio.Dsp;
using NAudio.Wave;
using System;
using System.Linq;
using System.Timers;

namespace EffectConfigModule.SpectrumHelp
{
    //频谱的事件
    public delegate void OnUpdateEventHandler();

    /// <summary>
    /// Single shared instance that records what the system is playing through WASAPI loopback.
    /// Every 30 ms it turns the latest buffer into a smoothed magnitude spectrum.
    /// </summary>
    public class SpectrumBase
    {
        public static SpectrumBase Instance
        {
            get
            {
                return lazyVM.Value;
            }
        }

        //捕获对象
        private WasapiCapture _capture;

        //是否初始化过
        private bool _initialize;

        private int _bitsPerSample;
        private int _sampleRate;
        private int _channelCount;

        private float[] _Samples;
        private object _SamplesLock = new object();       

        private double[] _DftData;
        private object _DftDataLock = new object();

        //每一个FFT序列对应的频率
        public double frequencyPerIndex { get => _frequencyPerIndex; }
        private double _frequencyPerIndex = 1;

        //刷新计时器
        private Timer _timer;

        public event OnUpdateEventHandler UpdateEvent;

        private SpectrumBase()
        {

        }

        ~SpectrumBase()
        {
        }

        //初始化
        public void InitializeCapture()
        {
            // Runs only once. Later calls do nothing, even after Stop, so the capture format is
            // fixed at the first call.
            if (!_initialize)
            {
                _capture?.Dispose();
                _capture = new WasapiLoopbackCapture();
                _capture.DataAvailable += SaveSamples;

                _bitsPerSample = _capture.WaveFormat.BitsPerSample;
                _sampleRate = _capture.WaveFormat.SampleRate;
                _channelCount = _capture.WaveFormat.Channels;

                _initialize = true;

                _timer = new Timer();
                // System.Timers.Timer raises Elapsed on a thread-pool thread, so UpdateEvent
                // handlers run off the UI thread.
                _timer.Interval = 30;
                _timer.Elapsed += RefreshSpectrum;
            }
        }

        public int GetSampleRate()
        {
            return _sampleRate;
        }

        public int GetBitsPerSample()
        {
            return _bitsPerSample;
        }

        public int GetChannels()
        {
            return _channelCount;
        }

        public bool Recording()
        {
            return _initialize && _capture != null && (_capture.CaptureState == CaptureState.Capturing || _capture.CaptureState == CaptureState.Starting);
        }

        public void Start()
        {
            // Does nothing until InitializeCapture has run, because _capture is still null.
            if (_capture != null && !Recording())
            {
                _capture?.StartRecording();
                _timer.Start();
            }
        }

        public void Stop()
        {
            if (_capture != null && Recording())
            {
                _capture?.StopRecording();
                _timer.Stop();
            }
        }

        private void SaveSamples(object sender, WaveInEventArgs e)
        {
            if (e.BytesRecorded == 0)
            {
                return;
            }

            int bytesPerSample = _bitsPerSample / 8;

            //float转换
            lock (_SamplesLock)
            {
                // The buffer is read as 4-byte floats, and a trailing partial sample is dropped:
                // 3528 bytes give 882 floats. Each callback replaces the previous samples instead
                // of appending to them.
                _Samples = Enumerable.Range(0, e.BytesRecorded / 4).Select(i => BitConverter.ToSingle(e.Buffer, i * 4)).ToArray();
            }
        }

        private double IndexCurvePoint(double[] curve, double index)
        {
            // Linear interpolation between neighbouring points, with both indexes clamped to the
            // last one: curve [0, 10] at 0.25 gives 2.5, and any index past the end gives 10.
            var a = (int)Math.Min(Math.Floor(index), curve.Length - 1);
            var b = (int)Math.Min(Math.Ceiling(index), curve.Length - 1);

            if (a == b) return curve[a];

            var ap = curve[a];
            var bp = curve[b];

            return ap + (bp - ap) * (index - a);
        }

        private double GetCurvePoint(double[] sequence, double percent)
        {
            // percent runs from 0 to 1 and is scaled to a position in sequence.
            return IndexCurvePoint(sequence, percent * sequence.Length);
        }

        public void Refresh()
        {
            if (_Samples == null)
            {
                return;
            }

            //以通道进行分组 里面调用
            float[][] chanelSamples;
            lock (_SamplesLock)
            {
                // Samples are interleaved, so sample j of channel i sits at i + j * channels. With
                // 2 channels, 882 floats become two arrays of 441.
                chanelSamples = Enumerable.Range(0, _channelCount)
                    .Select(i => Enumerable.Range(0, _Samples.Length / _channelCount).Select(j => _Samples[i + j * _channelCount]).ToArray()).ToArray();
            }

            //计算平均值 统一所有通道
            float[] averageSamples = Enumerable.Range(0, chanelSamples[0].Length).Select(i => Enumerable.Range(0, _channelCount).Average(j => chanelSamples[j][i])).ToArray();

            //计算需要处理的数据长度 转换到2倍数
            int wantLengthRaise = (int)Math.Floor(Math.Log(averageSamples.Length, 2));
            // The FFT takes a power-of-two length given as its exponent, so the length is rounded
            // down and the rest dropped: 441 gives exponent 8 and 256 points.
            int wantLength = (int)Math.Pow(2, wantLengthRaise);

            //数组转换
            float[] wantFloatData = new float[wantLength];
            Array.Copy(averageSamples, wantFloatData, Math.Min(averageSamples.Length, wantFloatData.Length));

            //进行FFT变换到频域
            Complex[] realWantValues = wantFloatData.Select((v, i) => new Complex() { X = v }).ToArray();
            FastFourierTransform.FFT(false, wantLengthRaise, realWantValues);

            //计算频域的模值
            double[] realValues = realWantValues.Select(v => Math.Sqrt(v.X * v.X + v.Y * v.Y)).ToArray();

            //只有一半有效数据
            double[] halfSideLogV = realValues.Take(realValues.Length / 2).ToArray();

            //保存每一个FFT序列对应的频率
            _frequencyPerIndex = (double)_sampleRate / wantFloatData.Length;

            // Rises move 80% of the way to the new value and falls 50%, so peaks drop slowly. From
            // 10, a new 20 gives 18, and a new 0 gives 5.
            UpdateDftData(halfSideLogV, 0.8, 0.5);
        }

        //更新Dft数据
        private double[] UpdateDftData(double[] newData, double upParam = 1, double downParam = 1)
        {
            if (_DftData == null || _DftData.Length == 0)
            {
                // The first frame is stored scaled by upParam.
                _DftData = newData.Select(v => v * upParam).ToArray();
                return _DftData;
            }

            lock (_DftDataLock)
            {
                try
                {
                    //下落效果
                    _DftData = newData.Select((v, i) =>
                    {
                        // Frame lengths can differ, so the old curve is sampled at the same
                        // relative position rather than the same index.
                        var d = GetCurvePoint(_DftData, (double)i / newData.Length);
                        var delta = v - d;

                        return d + delta * (delta > 0 ? upParam : downParam);
                    }).ToArray();
                    return _DftData;
                }
                catch (IndexOutOfRangeException)
                {
                    // On this error _DftData keeps its previous frame.
                    return null;
                }
            }
        }

        public double[] GetDftData(int size)
        {
            if (_DftData == null) return null;
            if (_DftData.Count() == 0) return null;

            // Returns a copy of at most size entries, or null before any spectrum exists.
            return _DftData.Take(size).ToArray();
        }

        public double[] GetDftData()
        {
            if (_DftData == null) return null;
            if (_DftData.Count() == 0) return null;

            return _DftData.Take(_DftData.Count()).ToArray();
        }

        private void RefreshSpectrum(Object s, EventArgs args)
        {
            Refresh();

            //触发刷新事件
            UpdateEvent?.Invoke();
        }

        private static Lazy<SpectrumBase> lazyVM = new Lazy<SpectrumBase>(() =>
        {
            return new SpectrumBase();
        });
    }
}
