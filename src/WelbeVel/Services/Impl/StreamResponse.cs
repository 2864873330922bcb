/*
 * Reads a stream to its end as text: GetResponse keeps the given stream, wraps it in a
 * StreamReader and returns everything read; explicit disposal closes the kept stream.
 */
namespace WelbeVel.Services.Impl
{
    using System;
    using System.IO;

    using WelbeVel.Services.Api;
    
    /// <summary>
    /// Stream response.
    /// </summary>
    public class StreamResponse : IDisposable, IStreamResponse
    {
        private Stream _stream;
        private bool disposedValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="WelbeVel.Services.Impl.StreamResponse"/> class.
        /// </summary>
        public StreamResponse()
        {
        }

        ~StreamResponse()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Gets the response.
        /// </summary>
        /// <returns>The response.</returns>
        /// <param name="stream">Stream.</param>
        public string GetResponse(Stream stream)
        {
            this.SetStream(stream);

            var response = string.Empty;

            // Disposing the reader closes the stream too, so the stream kept in _stream is already
            // closed once GetResponse returns.
            using (var reader = new StreamReader(this._stream))
            {
                response = reader.ReadToEnd();
            }

            return response;
        }

        private void SetStream(Stream stream)
        {
            // A null stream throws before anything is read and leaves the earlier stream in place.
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            this._stream = stream;
        }
        
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // The finalizer passes false, so only an explicit Dispose closes the stream.
                if (disposing && this._stream != null)
                {
                    this._stream.Close();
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
            // After an explicit dispose the finalizer has nothing left to run.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
