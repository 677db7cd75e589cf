// Stub: stands in for the NamedPipeWrapper library, which NuGet does not serve. It holds what
// WelmeVan's EffectService and RalvaZa's EffectClient call, on System.IO.Pipes: a server that
// accepts clients on a named pipe, a client, and the connection between them, which carries
// byte[] messages, each prefixed by its length.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace NamedPipeWrapper
{
    public delegate void ConnectionEventHandler<TRead, TWrite>(NamedPipeConnection<TRead, TWrite> connection)
        where TRead : class where TWrite : class;

    public delegate void ConnectionMessageEventHandler<TRead, TWrite>(NamedPipeConnection<TRead, TWrite> connection, TRead message)
        where TRead : class where TWrite : class;

    /// <summary>
    /// One open pipe. A background thread reads the messages; PushMessage writes one.
    /// </summary>
    public class NamedPipeConnection<TRead, TWrite> where TRead : class where TWrite : class
    {
        private readonly PipeStream _stream;
        private readonly object _writeLock = new object();

        public event ConnectionMessageEventHandler<TRead, TWrite> ReceiveMessage;
        public event ConnectionEventHandler<TRead, TWrite> Disconnected;

        internal NamedPipeConnection(PipeStream stream)
        {
            _stream = stream;
        }

        internal void Open()
        {
            new Thread(ReadLoop) { IsBackground = true }.Start();
        }

        private void ReadLoop()
        {
            try
            {
                byte[] length = new byte[4];
                while (true)
                {
                    _stream.ReadExactly(length);
                    byte[] message = new byte[BitConverter.ToInt32(length)];
                    _stream.ReadExactly(message);
                    ReceiveMessage?.Invoke(this, (TRead)(object)message);
                }
            }
            catch (Exception)
            {
            }
            Close();
            Disconnected?.Invoke(this);
        }

        public void PushMessage(TWrite message)
        {
            // Only byte[] works: any other TWrite throws InvalidCastException here, while the
            // NamedPipeWrapper library serializes any serializable object with BinaryFormatter.
            byte[] data = (byte[])(object)message;
            lock (_writeLock)
            {
                _stream.Write(BitConverter.GetBytes(data.Length));
                _stream.Write(data);
                _stream.Flush();
            }
        }

        public void Close()
        {
            _stream.Dispose();
        }
    }

    /// <summary>
    /// Accepts any number of clients on the pipe name until stopped.
    /// </summary>
    public class NamedPipeServer<T> where T : class
    {
        private readonly string _pipeName;
        private readonly List<NamedPipeConnection<T, T>> _connections = new List<NamedPipeConnection<T, T>>();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();

        public event ConnectionEventHandler<T, T> ClientConnected;
        public event ConnectionEventHandler<T, T> ClientDisconnected;
        public event ConnectionMessageEventHandler<T, T> ClientMessage;

        public NamedPipeServer(string pipeName)
        {
            _pipeName = pipeName;
        }

        public void Start()
        {
            new Thread(ListenLoop) { IsBackground = true }.Start();
        }

        private void ListenLoop()
        {
            while (!_stop.IsCancellationRequested)
            {
                NamedPipeServerStream stream = new NamedPipeServerStream(_pipeName, PipeDirection.InOut,
                    NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                try
                {
                    stream.WaitForConnectionAsync(_stop.Token).GetAwaiter().GetResult();
                }
                catch (Exception)
                {
                    stream.Dispose();
                    continue;
                }
                NamedPipeConnection<T, T> connection = new NamedPipeConnection<T, T>(stream);
                connection.ReceiveMessage += (c, message) => ClientMessage?.Invoke(c, message);
                connection.Disconnected += c =>
                {
                    lock (_connections)
                    {
                        _connections.Remove(c);
                    }
                    ClientDisconnected?.Invoke(c);
                };
                lock (_connections)
                {
                    _connections.Add(connection);
                }
                connection.Open();
                ClientConnected?.Invoke(connection);
            }
        }

        public void Stop()
        {
            _stop.Cancel();
            lock (_connections)
            {
                foreach (NamedPipeConnection<T, T> connection in _connections.ToArray())
                {
                    connection.Close();
                }
            }
        }
    }

    /// <summary>
    /// Connects to a server's pipe name in the background and reads what it sends. Messages
    /// pushed before the connection is made are sent once it is.
    /// </summary>
    public class NamedPipeClient<T> where T : class
    {
        private readonly string _pipeName;
        private readonly List<T> _pending = new List<T>();
        private NamedPipeConnection<T, T> _connection;

        public event ConnectionMessageEventHandler<T, T> ServerMessage;
        public event ConnectionEventHandler<T, T> Disconnected;

        public NamedPipeClient(string pipeName)
        {
            _pipeName = pipeName;
        }

        public void Start()
        {
            new Thread(() =>
            {
                NamedPipeClientStream stream = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                try
                {
                    stream.Connect();
                }
                catch (Exception)
                {
                    stream.Dispose();
                    return;
                }
                NamedPipeConnection<T, T> connection = new NamedPipeConnection<T, T>(stream);
                connection.ReceiveMessage += (c, message) => ServerMessage?.Invoke(c, message);
                connection.Disconnected += c => Disconnected?.Invoke(c);
                connection.Open();
                lock (_pending)
                {
                    _connection = connection;
                    foreach (T message in _pending)
                    {
                        connection.PushMessage(message);
                    }
                    _pending.Clear();
                }
            })
            { IsBackground = true }.Start();
        }

        public void PushMessage(T message)
        {
            lock (_pending)
            {
                if (_connection == null)
                {
                    _pending.Add(message);
                    return;
                }
            }
            _connection.PushMessage(message);
        }

        public void Stop()
        {
            _connection?.Close();
        }
    }
}
