/*
 * Sends files to an address as one multipart form and reads a file back into memory, both through
 * one HttpClient shared by every instance. Upload first turns the whole form into a byte array, so
 * its size is known, then hands it to ProgressContent, which writes it in chunks and reports the
 * running total back to UploadFile's callback. Download reads the response in chunks of the same
 * size into a MemoryStream. Each event's arguments are built before the handler call is queued.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WeltaRa.Zeta.Interfaces;
using WeltaRa.Zeta.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(WebClientEx))]

namespace WeltaRa.Zeta.Services
{
    /// <summary>
    /// Uploads files as a multipart form and downloads a file over HTTP, reporting progress. Every
    /// event is raised on the main thread, since the handlers change views. The upload completion
    /// carries the server's stored name in UserState, empty when the server rejects the file.
    /// </summary>
    public class WebClientEx : IWebClientEx
    {
        /// <summary>
        /// Used for upload writes and download reads alike: 16 × 1024 = 16384 bytes, so a
        /// 40000-byte form goes out as 16384, 16384 and 7232.
        /// </summary>
        private const int ChunkSize = 16 * 1024;

        private static readonly HttpClient Client = new HttpClient();

        public event UploadProgressChanged UploadProgressChanged;
        public event UploadFileCompleted UploadFileCompleted;
        public event DownloadProgressChanged DownloadProgressChanged;
        public event DownloadFileCompleted DownloadFileCompleted;

        public async Task UploadFile(string[] fileData, string address)
        {
            var form = new MultipartFormDataContent();
            foreach (var path in fileData)
                form.Add(new ByteArrayContent(File.ReadAllBytes(path)), "file", Path.GetFileName(path));

            // The form is buffered whole so that its length is fixed: it is the denominator of
            // every upload percentage and the length ProgressContent reports.
            var body = await form.ReadAsByteArrayAsync();
            var content = new ProgressContent(body, form.Headers.ContentType, sent =>
            {
                // The percentage is a truncated integer: 16384 bytes sent of 40000 gives 1638400 /
                // 40000 = 40.
                var args = new ProgressChangedEventArgs(0, sent, 0, body.Length, (int)(sent * 100 / body.Length), null);
                Device.BeginInvokeOnMainThread(() => UploadProgressChanged?.Invoke(this, args));
            });

            using (var response = await Client.PostAsync(address, content))
            {
                var result = await response.Content.ReadAsByteArrayAsync();
                // Only a success body is parsed, as a JSON string; any other status leaves null,
                // which becomes an empty UserState, while Result keeps the raw body either way.
                var storedName = response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<string>(System.Text.Encoding.UTF8.GetString(result)) : null;
                var args = new ProgressCompletedEventArgs { Result = result, UserState = storedName ?? string.Empty };
                Device.BeginInvokeOnMainThread(() => UploadFileCompleted?.Invoke(this, args));
            }
        }

        public async Task DownloadFile(string address)
        {
            var data = new MemoryStream();
            // ResponseHeadersRead returns as soon as the headers arrive, so the body is read below
            // chunk by chunk instead of being buffered by the client first.
            using (var response = await Client.GetAsync(address, HttpCompletionOption.ResponseHeadersRead))
            {
                if (response.IsSuccessStatusCode)
                {
                    var total = response.Content.Headers.ContentLength ?? 0;
                    using (var stream = await response.Content.ReadAsStreamAsync())
                    {
                        var buffer = new byte[ChunkSize];
                        int read;
                        while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            data.Write(buffer, 0, read);
                            // Without a Content-Length header total is 0, so no progress is
                            // reported, but every chunk is still kept.
                            if (total <= 0) continue;
                            var args = new DownloadProgressChangedEventArgs { Percentage = data.Length * 100.0 / total };
                            Device.BeginInvokeOnMainThread(() => DownloadProgressChanged?.Invoke(this, args));
                        }
                    }
                }
            }

            // Also reached on a failing status, which skips the read and so completes with an
            // empty array.
            var completed = new DownloadProgressCompletedEventArgs { DataArray = data.ToArray() };
            Device.BeginInvokeOnMainThread(() => DownloadFileCompleted?.Invoke(this, completed));
        }

        /// <summary>
        /// A request body written in chunks, reporting the bytes sent after each one.
        /// </summary>
        private class ProgressContent : HttpContent
        {
            private readonly byte[] _body;
            private readonly Action<long> _sent;

            public ProgressContent(byte[] body, MediaTypeHeaderValue contentType, Action<long> sent)
            {
                _body = body;
                _sent = sent;
                Headers.ContentType = contentType;
            }

            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                for (var offset = 0; offset < _body.Length; offset += ChunkSize)
                {
                    var count = Math.Min(ChunkSize, _body.Length - offset);
                    await stream.WriteAsync(_body, offset, count);
                    _sent(offset + count);
                }
            }

            /// <summary>
            /// Giving the length up front lets HttpClient send a Content-Length header that matches
            /// the bytes SerializeToStreamAsync writes.
            /// </summary>
            protected override bool TryComputeLength(out long length)
            {
                length = _body.Length;
                return true;
            }
        }
    }
}
