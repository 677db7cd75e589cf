using System;
using System.Collections.Concurrent;
using System.Linq;
using LANVENIXMsg;
using LANVENIXToolFuction;
using NamedPipeWrapper;
using Wup;
using Xunit;

namespace WelmeVan.Tests
{
    public class PipeProtocolTests
    {
        /// <summary>
        /// Packs a message into its envelope the way EffectService.ToSendClient does.
        /// </summary>
        private static byte[] Envelope(Wup.Jce.JceStruct jce, PrimaryPackType type)
        {
            PrimaryProtocol primary = new PrimaryProtocol();
            primary.iUrl = (int)type;
            // The full type name tells the receiver which message type to unpack from vData.
            primary.sSecPck = jce.GetType().ToString();
            primary.vData = WupHelper.RespToBytes(jce).ToList();
            return WupHelper.RespToBytes(primary);
        }

        [Fact]
        public void ControllerAndRendererExchangeMessagesOverARealPipe()
        {
            // A unique pipe name keeps parallel or leftover runs off this pipe.
            string name = "HYWalpper" + Guid.NewGuid().ToString("N");
            BlockingCollection<byte[]> atServer = new BlockingCollection<byte[]>();
            BlockingCollection<byte[]> atClient = new BlockingCollection<byte[]>();
            BlockingCollection<string> disconnected = new BlockingCollection<string>();

            NamedPipeServer<byte[]> server = new NamedPipeServer<byte[]>(name);
            NamedPipeConnection<byte[], byte[]> connection = null;
            // The connection is kept so the server can push to this client later. Connected is
            // sent as soon as the client joins.
            server.ClientConnected += c =>
            {
                connection = c;
                c.PushMessage(Envelope(new ReserveProtocol(), PrimaryPackType.Connected));
            };
            server.ClientMessage += (c, m) => atServer.Add(m);
            server.ClientDisconnected += c => disconnected.Add("gone");
            server.Start();

            // The renderer may report before its end is connected; the report still arrives.
            NamedPipeClient<byte[]> client = new NamedPipeClient<byte[]>(name);
            client.ServerMessage += (c, m) => atClient.Add(m);
            // Pushed before Start, so the message must wait until the pipe connects.
            client.PushMessage(Envelope(new ReserveProtocol(), PrimaryPackType.LoadedSuccend));
            client.Start();
            Assert.True(atServer.TryTake(out byte[] loaded, 10000));
            Assert.Equal(PrimaryPackType.LoadedSuccend, (PrimaryPackType)WupHelper.ByteToResp<PrimaryProtocol>(loaded).iUrl);

            Assert.True(atClient.TryTake(out byte[] first, 10000));
            Assert.Equal(PrimaryPackType.Connected, (PrimaryPackType)WupHelper.ByteToResp<PrimaryProtocol>(first).iUrl);

            // A path with non-ASCII letters and a space checks that strings round-trip unchanged.
            connection.PushMessage(Envelope(new SwitchProtocol { strPath = @"D:\视频\a b.mp4", iReserve = 1 }, PrimaryPackType.SwitchEffect));
            Assert.True(atClient.TryTake(out byte[] second, 10000));
            PrimaryProtocol switchEnvelope = WupHelper.ByteToResp<PrimaryProtocol>(second);
            Assert.Equal(PrimaryPackType.SwitchEffect, (PrimaryPackType)switchEnvelope.iUrl);
            SwitchProtocol switched = WupHelper.ByteToResp<SwitchProtocol>(switchEnvelope.vData.ToArray());
            Assert.Equal((@"D:\视频\a b.mp4", 1), (switched.strPath, switched.iReserve));

            RefreshDesignProtocol design = new RefreshDesignProtocol
            {
                strPath = @"C:\Users\a\AppData\Roaming\WelmeVan\Design\d\design.cfg",
                sEffectName = "MetalBallEffect_v1.0",
                sName = "名字",
                lCreatTime = 1700000000000,
                sDesignRatio = "16:9",
            };
            client.PushMessage(Envelope(design, PrimaryPackType.RefreshDesign));
            Assert.True(atServer.TryTake(out byte[] received, 10000));
            PrimaryProtocol envelope = WupHelper.ByteToResp<PrimaryProtocol>(received);
            Assert.Equal(PrimaryPackType.RefreshDesign, (PrimaryPackType)envelope.iUrl);
            Assert.Equal(typeof(RefreshDesignProtocol).ToString(), envelope.sSecPck);
            RefreshDesignProtocol back = WupHelper.ByteToResp<RefreshDesignProtocol>(envelope.vData.ToArray());
            Assert.Equal(design.strPath, back.strPath);
            Assert.Equal("名字", back.sName);
            // The value 1700000000000 is larger than int, so it checks the full 64-bit field.
            Assert.Equal(1700000000000, back.lCreatTime);
            Assert.Equal("16:9", back.sDesignRatio);
            // author was never set. A null string is written as "" and so comes back as "", not
            // null.
            Assert.Equal("", back.author);

            // Closing the renderer's end is seen by the controller as a disconnect.
            client.Stop();
            Assert.True(disconnected.TryTake(out _, 10000));
            server.Stop();
        }

        [Fact]
        public void IntervalLeftCountsDownThenGivesTheCurrentTick()
        {
            ulong start = TimeHelp.GetTickCount64();
            int secondsLeft = -1;
            // The interval has not passed, so the call gives 0 and sets the seconds left: 90 000
            // ms gives 90, or 89 once a little time has gone by.
            Assert.Equal(0ul, TimeHelp.CheckIntervalLeft(start, 90_000, ref secondsLeft));
            Assert.InRange(secondsLeft, 89, 90);

            secondsLeft = -1;
            // The start is 5000 ms back with a 5000 ms interval, so the interval is over. The
            // current tick comes back and secondsLeft is left at -1.
            ulong now = TimeHelp.CheckIntervalLeft(start - 5000, 5000, ref secondsLeft);
            Assert.True(now >= start);
            Assert.Equal(-1, secondsLeft);
        }
    }
}
