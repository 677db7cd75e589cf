using System;
using System.Linq;
using System.Windows;
using CydeRel;
using LANVENIXMsg;
using LANVENIXToolFuction;
using NamedPipeWrapper;
using Wup;

namespace RalvaZa
{
    /// <summary>
    /// The renderer's end of the pipe "HYWalpper" + guid: WelmeVan's commands go to MainWindow,
    /// and the renderer's reports (loaded, a saved design) go back.
    /// </summary>
    public class EffectClient
    {
        /// <summary>
        /// Lazy builds the single instance on first use, thread-safely by default.
        /// </summary>
        private static readonly Lazy<EffectClient> _instance = new Lazy<EffectClient>(() => new EffectClient());
        public static EffectClient Instance => _instance.Value;

        private NamedPipeClient<byte[]> _client;

        public void Start(string guid)
        {
            // The pipe name carries the guid, so each renderer reaches only the server made for
            // it.
            _client = new NamedPipeClient<byte[]>("HYWalpper" + guid);
            _client.ServerMessage += OnServerMessage;
            // Without its controller the renderer has nothing to do.
            _client.Disconnected += connection => Application.Current.Dispatcher.InvokeAsync(() => MainVM.Instance.MainWindow?.Close());
            _client.Start();
            // Each design saved in the renderer is forwarded to the controller as a RefreshDesign
            // message.
            EffectConfigEvent.Instance.actRefreshDesign += OnRefreshDesign;
        }

        /// <summary>
        /// The window methods called here queue their work on the UI dispatcher themselves, so this
        /// handler does no dispatching.
        /// </summary>
        private void OnServerMessage(NamedPipeConnection<byte[], byte[]> connection, byte[] message)
        {
            try
            {
                PrimaryProtocol primary = WupHelper.ByteToResp<PrimaryProtocol>(message);
                byte[] data = primary.vData.ToArray();
                MainWindow window = MainVM.Instance.MainWindow;
                // Unknown types fall through and are ignored. The window is null until
                // Window_Initialized registers it, so earlier commands are dropped.
                switch ((PrimaryPackType)primary.iUrl)
                {
                    case PrimaryPackType.Config:
                        window?.ShowConfig();
                        break;
                    case PrimaryPackType.ShowDesign:
                        window?.ShowDesign();
                        break;
                    case PrimaryPackType.SwitchEffect:
                        SwitchProtocol switchData = WupHelper.ByteToResp<SwitchProtocol>(data);
                        window?.SwitchEffect(switchData.strPath, switchData.iReserve);
                        break;
                    case PrimaryPackType.PluginLoad:
                        window?.LoadPlugininfo(WupHelper.ByteToResp<PluginLoadInfo>(data));
                        break;
                    case PrimaryPackType.PluginConfig:
                        window?.ShowPluginConfig(WupHelper.ByteToResp<PluginShowConfig>(data));
                        break;
                    case PrimaryPackType.PluginSwitch:
                        window?.SwitchPluginConfig(WupHelper.ByteToResp<PluginSwitchConfig>(data));
                        break;
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.ToString());
            }
        }

        private void OnRefreshDesign(string designPath, EffectDesign design)
        {
            ToSendClient(new RefreshDesignProtocol()
            {
                strPath = designPath,
                sEffectName = design.sEffectName,
                author = design.author,
                email = design.email,
                sName = design.sName,
                sDesc = design.sDesc,
                sConfigFile = design.sConfigFile,
                lCreatTime = design.lCreatTime,
                sThumbFile = design.sThumbFile,
                sDesignRatio = design.sDesignRatio,
            }, PrimaryPackType.RefreshDesign);
        }

        /// <summary>
        /// Sends a bare message type with an empty ReserveProtocol body.
        /// </summary>
        public void ToSendClient(PrimaryPackType packType)
        {
            ToSendClient(new ReserveProtocol(), packType);
        }

        public void ToSendClient(Wup.Jce.JceStruct jce, PrimaryPackType packType)
        {
            try
            {
                PrimaryProtocol primary = new PrimaryProtocol();
                primary.iUrl = (int)packType;
                primary.sSecPck = jce.GetType().ToString();
                // The payload is encoded on its own and then again inside the outer message,
                // matching the two-step decode in OnServerMessage.
                primary.vData = WupHelper.RespToBytes(jce).ToList();
                _client?.PushMessage(WupHelper.RespToBytes(primary));
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.ToString());
            }
        }
    }
}
