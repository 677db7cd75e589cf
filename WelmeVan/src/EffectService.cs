/*
 * Runs one external effect process for a guid and monitor index, and talks to it over a named
 * pipe. Run or Start sets the running flag and creates the pipe server once. It then launches the
 * helper executable with positional arguments: process id, guid, effect path, monitor data,
 * desktop handles, command and plugin flag. While a client is connected, its connection carries
 * PrimaryProtocol packets. Requests such as config, design, switch and plugin loads go out, and
 * load-success and design-refresh notices come in. If the pipe drops while the running flag is
 * set, the process is relaunched. Stop kills the process, and StopServer separately detaches and
 * stops the pipe server.
 */
using LANVENIXMsg;
using LANVENIXToolFuction;
using NamedPipeWrapper;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Wup;

namespace WelmeVan
{
    public class EffectService
    {
        /// <summary>
        /// Called with 0 when the child reports LoadedSuccend.
        /// </summary>
        public System.Action<int> RunEffectSuccend = null;
        private string _guid = "";
		private const bool m_bSwicthEffectKillProcess = true;
        /// <summary>
        /// The current process id is captured here and later passed to the child as its first
        /// argument.
        /// </summary>
        public EffectService(string guid, int moitorIndex=0)
        {
            _guid = guid;
            _iMonitorIndex = moitorIndex;
            _processId = Process.GetCurrentProcess().Id;
        }

        /// <summary>
        /// A new path stores the path and command, and restarts the child only if it is already
        /// running; otherwise they wait for a later Run(). The same path instead sends a
        /// SwitchEffect packet carrying the command with reserve 1, so the live child switches
        /// without a restart.
        /// </summary>
        public void SetNewEffect(string dllpath, string command="")
        {
            if(_dllPath != dllpath)
            {
                _command = command;
                _dllPath = dllpath;
                Task.Run(() => {
                    try
                    {
                        // The flag is read inside the task, so it reflects the state when the task
                        // runs, not when SetNewEffect was called.
                        if (_runing)
                        {
                            Stop();
                            // The 500 ms pause gives the killed process time to exit before Run
                            // launches its replacement.
                            System.Threading.Thread.Sleep(500);
                            Run();
                        }
                    }
                    catch { }
                });
                
            }
            else
            {
                SwitchEffect(command, 1);
            }
        }

        /// <summary>
        /// The finalizer kills the child only if the running flag is still set.
        /// </summary>
        ~EffectService()
        {
            Stop();
        }

        public void Run()
        {
            // The flag guards against a second launch when Run is called while already running.
            if (!_runing)
            {
                _runing = !_runing;
                Start();
            }
        }
        /// <summary>
        /// Works like Run(), but first adopts the given path and command.
        /// </summary>
        public void Run(string newDllPath, string command)
        {
            if (!_runing)
            {
                _runing = !_runing;
                if (_dllPath != newDllPath)
                {
                    _dllPath = newDllPath;
                    // A missing file clears the path and logs an error, but Start still runs, so
                    // the child receives an empty path argument.
                    if (!File.Exists(newDllPath))
                    {
                        _dllPath = "";
                        LogHelper.LogError("找不到特效文件"+ newDllPath);
                    }
                }
                _command = command;
                Start();
            }
        }
        public void Stop()
        {
            if (_runing)
            {
                // The flag is cleared before the kill so that the pipe disconnect caused by the
                // child's death does not trigger a relaunch in
                // EffectPipeServer_ClientDisconnected.
                _runing = false;
                _effectProcess?.Kill();
                // Waits at most 3000 ms; the log line then reports whether the process has exited.
                _effectProcess?.WaitForExit(3000);
                LogHelper.LogInfo($"monitor={_iMonitorIndex},procId={_effectProcess?.Id},bKill={_effectProcess?.HasExited}, _dllPath={_dllPath}");
            }
        }
        public void StopServer()
        {
            if (m_effectPipeServer != null)
            {
                // The handlers are detached before stopping, so no connect, disconnect or message
                // callback reaches this instance afterwards.
                m_effectPipeServer.ClientConnected -= EffectPipeServer_ClientConnected;
                m_effectPipeServer.ClientDisconnected -= EffectPipeServer_ClientDisconnected;
                m_effectPipeServer.ClientMessage -= EffectPipeServer_ClientMessage;
                m_effectPipeServer.Stop();
                System.GC.Collect();
            }
        }

        public bool IsRuning()
        {
            return _runing;
        }
        public bool IsPipeConnected()
        {
            return _bPipeConnected;
        }

        /// <summary>
        /// Launches the child once no earlier instance holds the guid-named mutex. The mutex is
        /// checked up to three times; if it is seen all three times, the loop ends without starting
        /// anything.
        /// </summary>
        private void RunEffectClient()
        {
            // Start and the disconnect handler can both call this, so a call made while another is
            // in progress returns at once.
            if (_tryRuning)
            {
                return;
            }
            _tryRuning = true;
            Mutex existingMutex = default;
            int tryCount = 0;
            while (tryCount < 3)
            {
                bool isOpened = Mutex.TryOpenExisting($"____MUTEX_RalvaZa_EXE_NAMEPIPE_{_guid}__", out existingMutex);
                if (isOpened)
                {
                    // This handle alone would keep the mutex alive, so it is let go at once.
                    existingMutex.Dispose();
                    // If the known process is still alive it is killed with a 1 s wait; otherwise
                    // a 2 s sleep lets whatever holds the mutex release it before the next check.
                    if (_effectProcess?.HasExited == false)
                    {
                        _effectProcess?.Kill();
                        _effectProcess?.WaitForExit(1000);
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(2000);
                    }
                    tryCount++;
                    LogHelper.LogInfo($"TryOpenExisting monitor={_iMonitorIndex}, procId={_effectProcess?.Id}, _dllPath={_dllPath}");
                }
                else
                {
                    try
                    {
                        // The flag is 1 when the type setting is non-zero. At type 0 it is 1 only
                        // if the effect file's base name matches either module name, ignoring
                        // case. For example, "D:\fx\WebEffectModule.dll" gives 1 and
                        // "D:\fx\rain.dll" gives 0.
                        if (MainVM.Instance.iPluginIndepType == 0)
                        {
                            _pluginfloat = 0;
                            if ((string.Compare(Path.GetFileNameWithoutExtension(_dllPath), "webeffectmodule", true) == 0) ||
                                (string.Compare(Path.GetFileNameWithoutExtension(_dllPath), "mpveffectmodule", true) == 0))
                            {
                                _pluginfloat = 1;
                            }
                        }
                        else
                        {
                            _pluginfloat = 1;
                        }

                        _moitorHwnd = MonitorToolFunction.Instance.GetMonitorHandle(_iMonitorIndex);
                        // The window handles are cast to int so they can be passed as decimal text
                        // arguments.
                        int workerHandle = (int)DesktopWindowManger.Instance.WorkerwHandle;
                        int progmanHandle = (int)DesktopWindowManger.Instance.ProgmanHandle;
                        System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo()
                        {
                            FileName = AppDomain.CurrentDomain.BaseDirectory + "\\RalvaZa.exe",
                            UseShellExecute = false,
                            ArgumentList = { $"{_processId}", _guid??"", _dllPath??"", _iMonitorIndex.ToString(), ((int)_moitorHwnd).ToString(), $"{workerHandle}", $"{progmanHandle}", _command??"", $"{_pluginfloat}" },
                        };
                        _effectProcess = System.Diagnostics.Process.Start(startInfo);
                        LogHelper.LogInfo($"monitor={_iMonitorIndex}, procId={_effectProcess?.Id}, _dllPath={_dllPath}, process={_effectProcess}");
                    }
                    catch
                    {
                        _effectProcess = null;
                        tryCount++;
                    }
                    break;
                }
            }
            if(_effectProcess == null)
            {
                LogHelper.LogError($"start process failed");
            }
            // Cleared on every exit path except an exception, which Start's handler swallows.
            _tryRuning = false;
        }

        bool _runing = false;
        /// <summary>
        /// Runs on the thread pool and returns immediately. The pipe server is created on the first
        /// call and reused on later starts, then the child is launched and MainVM is told the
        /// effect changed.
        /// </summary>
        internal void Start(string sKey="")
        {
            _ = Task.Run(()=> {
                try
                {
                    if (m_effectPipeServer == null)
                    {
                        // The pipe name includes the same guid that is passed to the child as an
                        // argument.
                        m_effectPipeServer = new NamedPipeServer<byte[]>($"HYWalpper{_guid}");
                        m_effectPipeServer.ClientConnected += EffectPipeServer_ClientConnected;
                        m_effectPipeServer.ClientDisconnected += EffectPipeServer_ClientDisconnected;
                        m_effectPipeServer.ClientMessage += EffectPipeServer_ClientMessage;
                        m_effectPipeServer.Start();
                    }
                    RunEffectClient();
                    MainVM.Instance.OnEffectChanged();
                }
                catch
                {

                }
            });
        }
        /// <summary>
        /// Like ShowDesign below, this sends a bare packet type; if no client is connected, nothing
        /// is sent.
        /// </summary>
        internal void ShowConfig()
        {
            ToSendClient(PrimaryPackType.Config);
        }
        internal void ShowDesign()
        {
            ToSendClient(PrimaryPackType.ShowDesign);
        }
        /// <summary>
        /// From SetNewEffect this carries the command string in strPath with reserve 1; other
        /// callers get reserve 0 by default.
        /// </summary>
        internal void SwitchEffect(string strPath, int iReserve=0)
        {
            SwitchProtocol packData = new SwitchProtocol();
            packData.strPath = strPath;
            packData.iReserve = iReserve;
            ToSendClient(packData, PrimaryPackType.SwitchEffect);
        }

        private void EffectPipeServer_ClientConnected(NamedPipeConnection<byte[], byte[]> connection)
        {
            try
            {
                _bPipeConnected = true;
                // Only the latest connection is kept, and every outgoing packet goes through it.
                m_pipeConnection = connection;
                ToSendClient(PrimaryPackType.Connected);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Clearing the connection makes later sends no-ops until the child reconnects. If the
        /// running flag is still set, a new child is launched.
        /// </summary>
        private void EffectPipeServer_ClientDisconnected(NamedPipeConnection<byte[], byte[]> connection)
        {
            try
            {
                m_pipeConnection = null;
                _bPipeConnected = false;
                if (_runing)
                {
                    RunEffectClient();
                }
            }
            catch
            {

            }
        }
        private void EffectPipeServer_ClientMessage(NamedPipeConnection<byte[], byte[]> connection, byte[] message)
        {
            try
            {
                // iUrl selects the packet type and vData holds the serialized inner payload; types
                // other than the two below are ignored.
                PrimaryProtocol pckResp = WupHelper.ByteToResp<PrimaryProtocol>(message);
                var packType = (PrimaryPackType)pckResp.iUrl;
                switch (packType)
                {
                    case PrimaryPackType.LoadedSuccend:
                        {
                            RunEffectSuccend?.Invoke(0);
                        }
                        break;
                    case PrimaryPackType.RefreshDesign:
                        {
                            RefreshDesignProtocol refreshData = WupHelper.ByteToResp<RefreshDesignProtocol>(pckResp.vData.ToArray());
                            MainVM.Instance?.RefreshDesign(refreshData);
                        }
                        break;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Even payload-free packets carry an empty ReserveProtocol, so every packet has the same
        /// outer shape. sSecPck names the inner type.
        /// </summary>
        public void ToSendClient(PrimaryPackType packType)
        {
            try
            {
                ReserveProtocol reservePck = new ReserveProtocol();
                PrimaryProtocol primaryPck = new PrimaryProtocol();
                primaryPck.iUrl = (int)packType;
                primaryPck.sSecPck = reservePck.GetType().ToString();
                primaryPck.vData = WupHelper.RespToBytes(reservePck).ToList();
                m_pipeConnection?.PushMessage(WupHelper.RespToBytes(primaryPck));
            }
            catch
            {

            }
        }
        /// <summary>
        /// Wraps any serializable struct as the inner payload of a PrimaryProtocol of the given
        /// type.
        /// </summary>
        public void ToSendClient(Wup.Jce.JceStruct jce, PrimaryPackType packType)
        {
            try
            {
                PrimaryProtocol primaryPck = new PrimaryProtocol();
                primaryPck.iUrl = (int)packType;
                primaryPck.sSecPck = jce.GetType().ToString();
                primaryPck.vData = WupHelper.RespToBytes(jce).ToList();
                m_pipeConnection?.PushMessage(WupHelper.RespToBytes(primaryPck));
            }
            catch
            {

            }
        }
        /// <summary>
        /// The dll path is lowercased. The stored command is attached only when the plugin flag
        /// from the last launch is not 1. bPowerOn carries whether to run the plugin.
        /// </summary>
        public void RunPlugin(LocalPluginItem pluginItem, bool run)
        {
            try
            {
                PluginLoadInfo packData = new PluginLoadInfo();
                packData.sKey = pluginItem.sIdentifyKey;
                packData.sPath = pluginItem.GetPackageDllPath().ToLower();
                if(_pluginfloat != 1)
                {
                    packData.sCommand = _command;
                }
                packData.bPowerOn = run;
                ToSendClient(packData, PrimaryPackType.PluginLoad);
            }
            catch
            {

            }
        }

        public void ShowPluginConfig(string key)
        {
            try
            {
                PluginShowConfig packData = new PluginShowConfig();
                packData.sKey = key;
                ToSendClient(packData, PrimaryPackType.PluginConfig);
            }
            catch
            {

            }
        }
        public void SwitchPluginConfig(string key, string dir)
        {
            try
            {
                PluginSwitchConfig packData = new PluginSwitchConfig();
                packData.sKey = key;
                // For example, dir "D:\cfg" and key "abc" give "D:\cfg\abc.cfg".
                packData.sInfo = dir+"\\"+key+".cfg";
                ToSendClient(packData, PrimaryPackType.PluginSwitch);
            }
            catch
            {

            }
        }

        int _iMonitorIndex = 0;
        string _dllPath = "";
        string _command = "";
        /// <summary>
        /// The last launched child, which may already have exited; it is replaced on each launch.
        /// </summary>
        Process _effectProcess = null;
        long _processId = 0;
        IntPtr _moitorHwnd = IntPtr.Zero;
        bool _bPipeConnected = false;
    #region Server
        /// <summary>
        /// Recomputed on each launch and read by RunPlugin.
        /// </summary>
        int _pluginfloat = 0;
        NamedPipeServer<byte[]> m_effectPipeServer = null;
        /// <summary>
        /// Null whenever no client is connected.
        /// </summary>
        NamedPipeConnection<byte[], byte[]> m_pipeConnection = null;
        bool _tryRuning = false;
        #endregion
    }
}
