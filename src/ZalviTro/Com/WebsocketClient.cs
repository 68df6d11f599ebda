/*
 * A thin wrapper over ClientWebSocket that sends and receives binary messages. Connect must
 * complete before Read or Send, which use the connection without checking it. Read gathers frames
 * into one complete message and turns a close frame into an exception after answering it. Dispose
 * releases the socket, and a later Connect creates a new one.
 */
using System;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace ZalviTro.Com
{
    public class WebsocketClient : IDisposable
    {
        private readonly string _url;
        private readonly string _proxy;
        private readonly string _token;
        private ClientWebSocket _connection = null;

        /// <summary>
        /// Adds TLS 1.2 to the process-wide ServicePointManager protocols, which affects other
        /// ServicePointManager-based connections in the process, not only this client.
        /// </summary>
        public WebsocketClient(string url, string proxy, string token)
        {
            // https://stackoverflow.com/a/37437707
            // I've tested and these are needed for .NET 4.5
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

            _url = url;
            _proxy = proxy;
            _token = token;
        }

        public async Task Connect()
        {
            _connection = new ClientWebSocket();
            _connection.Options.KeepAliveInterval = Consts.AgentComConfiguration_PING_INTERVAL;
            // An empty token sends no header, and an empty proxy connects directly.
            if (_token != string.Empty)
            {
                _connection.Options.SetRequestHeader("X-Solleto-Token", _token);
            }

            if (_proxy != string.Empty)
            {
                RookLogger.Instance().Debug("Connecting via proxy: " + _proxy);
                _connection.Options.Proxy = new WebProxy(_proxy);
            }

            var cts = new CancellationTokenSource();
            // The connect attempt is cancelled once Consts.AgentCom_CONNECTION_TIMEOUT has passed.
            cts.CancelAfter(Consts.AgentCom_CONNECTION_TIMEOUT);

            await _connection.ConnectAsync(new Uri(_url), cts.Token);
        }

        public bool IsConnected()
        {
            return _connection != null && _connection.State == WebSocketState.Open;
        }

        public async Task<byte[]> Read(CancellationToken cancel)
        {
            using (var ms = new System.IO.MemoryStream())
            {
                WebSocketReceiveResult responseMessage;
                // Loops until EndOfMessage, so a message split over several frames is returned
                // whole.
                do
                {
                    // A fresh 4096-byte buffer for each frame; only the Count bytes received are
                    // copied into the stream.
                    var responseSegment = WebSocket.CreateClientBuffer(receiveBufferSize: 4096, sendBufferSize: 4096);
                    responseMessage = await _connection.ReceiveAsync(responseSegment, cancel);
                    if (responseMessage.MessageType == WebSocketMessageType.Close)
                    {
                        // Completes the close handshake before throwing, so the caller sees a
                        // closed connection as an exception.
                        await _connection.CloseAsync(WebSocketCloseStatus.NormalClosure, "Closed",
                            CancellationToken.None);
                        throw new Exception("WebSocket closed");
                    }
                    else
                    {
                        ms.Write(responseSegment.Array, responseSegment.Offset, responseMessage.Count);
                    }
                } while (!responseMessage.EndOfMessage);

                return ms.ToArray();
            }
        }

        public async Task Send(byte[] message, CancellationToken cancel)
        {
            // Sends the whole array as one binary message, with endOfMessage set to true.
            await _connection.SendAsync(new ArraySegment<byte>(message), WebSocketMessageType.Binary, true, cancel);
        }

        /// <summary>
        /// Calls after the first do nothing, because _connection is already null.
        /// </summary>
        public void Dispose()
        {
            _connection?.Dispose();
            _connection = null;
        }
    }
}
