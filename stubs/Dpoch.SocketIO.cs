// Stand-in for the Dpoch socket.io client (Dpoch.SocketIO): hands on to the NuGet package SocketIOClient
// over websocket. Callbacks are posted to the SynchronizationContext current when the socket was made.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SocketIOClient;
using SocketIOClient.Common;

namespace Dpoch.SocketIO
{
    public class SocketIOException : Exception
    {
        public SocketIOException(string message) : base(message) { }
    }

    public class SocketIOEvent
    {
        // The event's JSON arguments
        public JArray Data { get; internal set; }
    }

    public class SocketIO
    {
        readonly SocketIOClient.SocketIO client;
        readonly SynchronizationContext context = SynchronizationContext.Current;
        readonly List<(string, object)> waiting = new List<(string, object)>();

        public event Action OnOpen;
        public event Action OnConnectFailed;
        public event Action OnClose;
        public event Action<SocketIOException> OnError;

        // url: ws://host:port/path/?EIO=n&transport=websocket; connectTimeout in milliseconds
        public SocketIO(string url, int connectTimeout, int reconnectDelay)
        {
            var uri = new Uri(url);
            client = new SocketIOClient.SocketIO(new Uri("http://" + uri.Host + ":" + uri.Port), new SocketIOOptions
            {
                Path = uri.AbsolutePath.TrimEnd('/'),
                EIO = HttpUtility.ParseQueryString(uri.Query)["EIO"] == "3" ? EngineIO.V3 : EngineIO.V4,
                Transport = TransportProtocol.WebSocket,
                ConnectionTimeout = TimeSpan.FromMilliseconds(connectTimeout),
                Reconnection = false,
            });
            client.OnConnected += (sender, e) =>
            {
                lock (waiting)
                {
                    foreach (var (name, data) in waiting) Send(name, data);
                    waiting.Clear();
                }
                Post(() => OnOpen?.Invoke());
            };
            client.OnDisconnected += (sender, reason) => Post(() => OnClose?.Invoke());
            client.OnError += (sender, error) => Post(() => OnError?.Invoke(new SocketIOException(error)));
        }

        void Post(Action action)
        {
            if (context == null) action(); else context.Post(_ => action(), null);
        }

        public void On(string name, Action<SocketIOEvent> callback)
        {
            client.On(name, ctx =>
            {
                var data = JArray.Parse(ctx.RawText); // ["name", arguments...]
                data.RemoveAt(0);
                Post(() => callback(new SocketIOEvent { Data = data }));
                return System.Threading.Tasks.Task.CompletedTask;
            });
        }

        public void Connect()
        {
            client.ConnectAsync().ContinueWith(t =>
            {
                if (t.IsFaulted) Post(() => OnConnectFailed?.Invoke());
            });
        }

        public void Close()
        {
            client.DisconnectAsync();
        }

        // Sent once the connection opens
        public void Emit(string name, object data)
        {
            lock (waiting)
            {
                if (client.Connected) Send(name, data); else waiting.Add((name, data));
            }
        }

        void Send(string name, object data)
        {
            JsonElement json = JsonDocument.Parse(JsonConvert.SerializeObject(data)).RootElement.Clone();
            client.EmitAsync(name, new object[] { json });
        }
    }
}
