namespace WelbeVel.Services.Impl
{
    using System;
    using System.Net.Sockets;
    
    using WelbeVel.Services.Api;
    
    /// <summary>
    /// Tcp connection.
    /// </summary>
    public class TcpConnection : IDisposable, IConnection
    {
        public const string FailedToConnectMessage = "Failed to connect";
        public const string NoStreamMessage = "Couldn't get a network stream";

        private TcpClient _client;
        private readonly int _timeOut;
        private readonly string _hostName;
        private readonly int _port;
        private string _error = string.Empty;
        private bool disposedValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="WelbeVel.Services.Impl.TcpConnection"/> class.
        /// </summary>
        /// <param name="hostName">Host name.</param>
        /// <param name="port">Port.</param>
        /// <param name="timeOut">Time out.</param>
        public TcpConnection(string hostName, int port, int timeOut)
        {
            this._client = new TcpClient();
            this._timeOut = timeOut;
            this._hostName = hostName;
            this._port = port;
        }

        public string Error 
        {
            get 
            {
                return this._error;
            }
        }

        ~TcpConnection()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Returns false and sets Error on timeout or missing stream; the callback only runs after
        /// a successful connect.
        /// </summary>
        public bool Connect(Action<NetworkStream> callback)
        {
            // A TcpClient connects only once, so each call ends the last one and dials on a new one.
            this._client.Close();
            this._client = new TcpClient();
            _error = string.Empty;

            // State starts as success so that EndConnect, if it fires before the wait finishes,
            // does not close a client that is still in time.
            State state = new State(this._client, true);

            var asyncResult = this._client.BeginConnect(this._hostName, this._port, this.EndConnect, state);

            // Waits at most _timeOut milliseconds; a false result is written back into the shared
            // State so a late EndConnect closes the client.
            state.Succes = asyncResult.AsyncWaitHandle.WaitOne(this._timeOut, false);

            if (!state.Succes || !this._client.Connected)
            {
                _error = FailedToConnectMessage;
                return false;
            }

            var stream = this._client.GetStream();

            if (stream == null)
            {
                _error = NoStreamMessage;
                return false;
            }

            if (callback != null)
            {
                callback(stream);
            }

            return true;
        }

        private void EndConnect(IAsyncResult asyncResult)
        {
            // Runs on a thread-pool thread when the connect attempt finishes, possibly after
            // Connect has already returned.
            State state = (State)asyncResult.AsyncState;

            TcpClient client = state.Client;

            try
            {
                // EndConnect throws if the attempt failed or the client was closed; the exception
                // is swallowed and the Connected check below decides.
                client.EndConnect(asyncResult);
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch
            {
                // Catch for lost connections.
            }

            // Keeps the socket only when it connected and the wait had not timed out; otherwise
            // this attempt's client is closed (the next Connect makes a new one).
            if (client.Connected && state.Succes)
            {
                return;
            }
            else
            {
                client.Close();
            }
        }
        
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    this._client.Close();
                }

                disposedValue = true;
            }
        }

        #region IDisposable Support

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Passed as the async state so the completion callback can see both the client and whether
        /// Connect already gave up.
        /// </summary>
        internal class State
        {
            public readonly TcpClient Client;
            public bool Succes;

            public State(TcpClient client, bool succes)
            {
                this.Client = client;
                this.Succes = succes;
            }
        }
    }
}
