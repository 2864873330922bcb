namespace WelbeVel.Services.Impl
{
    using System;
    using System.IO;
    using System.Net.Sockets;

    using WelbeVel.Services.Api;

    /// <summary>
    /// Server time service.
    /// </summary>
    public class ServerTimeService : IDisposable, IServerTime
    {
        private const string NoInternetConnectivity = "No Internet Connectivity";
        private const string Succes = "Succes";

        private IInternetConnectivity _internetConnectivity;
        private IDateTimeParser _dateTimeParser;
        private IStreamResponse _streamResponse;
        private IConnection _connection;
        private string _state;
        private bool _hasInternet;
        private bool disposedValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="WelbeVel.Services.Impl.ServerTimeService"/> class.
        /// </summary>
        /// <param name="hasInternet">If set to <c>true</c> has internet.</param>
        /// <param name="dateTimeParser">Date time parser.</param>
        /// <param name="connection">Connection.</param>
        /// <param name="streamResponse">Stream response.</param>
        public ServerTimeService(bool hasInternet, IDateTimeParser dateTimeParser, IConnection connection, IStreamResponse streamResponse)
        {
            if (dateTimeParser == null)
            {
                throw new ArgumentNullException("dateTimeParser");
            }

            if (connection == null)
            {
                throw new ArgumentNullException("_connection");
            }

            if (streamResponse == null)
            {
                throw new ArgumentNullException("_streamResponse");
            }

            this._dateTimeParser = dateTimeParser;
            this._connection = connection;
            this._streamResponse = streamResponse;
            this._hasInternet = hasInternet;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WelbeVel.Services.Impl.ServerTimeService"/> class.
        /// </summary>
        /// <param name="internetConnectivity">Internet connectivity.</param>
        /// <param name="dateTimeParser">Date time parser.</param>
        /// <param name="connection">Connection.</param>
        /// <param name="streamResponse">Stream response.</param>
        public ServerTimeService(IInternetConnectivity internetConnectivity, IDateTimeParser dateTimeParser, IConnection connection, IStreamResponse streamResponse)
        {
            if (internetConnectivity == null)
            {
                throw new ArgumentNullException("internetConnectivity");
            }

            if (dateTimeParser == null)
            {
                throw new ArgumentNullException("dateTimeParser");
            }
            
            if (connection == null)
            {
                throw new ArgumentNullException("_connection");
            }

            if (streamResponse == null)
            {
                throw new ArgumentNullException("_streamResponse");
            }

            this._internetConnectivity = internetConnectivity;
            this._dateTimeParser = dateTimeParser;
            this._connection = connection;
            this._streamResponse = streamResponse;
            // Connectivity is sampled once at construction; later GetServerTime calls reuse this
            // value even if the network changes.
            this._hasInternet = this._internetConnectivity.HasInternetConnectivity();
        }

        ~ServerTimeService()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Gets the server time.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public void GetServerTime(Action<DateTime, string> callback)
        {
            // Stays at default(DateTime) when there is no internet or the connection callback
            // never runs, so callers must check the state string rather than the date.
            DateTime date = default(DateTime);

            this._state = Succes;

            // The state is set before connecting, so a missing connection reports the
            // no-connectivity text and never tries the socket.
            if (!this._hasInternet)
            {
                _state = NoInternetConnectivity;
            }

            if (this._hasInternet)
            {
                // Connect calls the delegate synchronously on this thread, which is why date and
                // _state are already filled in when the callback below runs.
                // A failed connect reports the connection's error and keeps the default date.
                if (!this._connection.Connect(delegate(NetworkStream NetworkStream) 
                    {
                        var networkStream = NetworkStream;
                        // Error is compared with string.Empty, so the connection must keep it
                        // non-null; Connect clears an earlier call's error before it dials.
                        if (_connection.Error != string.Empty)
                        {
                            _state = _connection.Error;
                        }

                        // Reads the stream to its end, so this blocks until the server closes the
                        // connection.
                        var response = this._streamResponse.GetResponse(networkStream);

                        date = this._dateTimeParser.ParseDate(response);
                    }))
                {
                    _state = _connection.Error;
                }
            }

            // The callback always runs, even on failure, with the default date and the failure
            // state.
            if (callback != null)
            {
                callback(date, _state);
            }
        }
        
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Only the constructor that takes IInternetConnectivity sets this field, so it
                    // can be null here.
                    if (this._internetConnectivity != null)
                    {
                        this._internetConnectivity.Dispose();
                    }

                    this._connection.Dispose();
                    this._streamResponse.Dispose();
                }
                
                // Cleared outside the disposing branch so the finalizer path also drops the parser
                // reference.
                this._dateTimeParser = null;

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
    }
}
