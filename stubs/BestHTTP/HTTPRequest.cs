// Stand-in for the BestHTTP client: an HTTPRequest sends its form fields over System.Net.Http, sets
// Response (left null when the request fails), then runs its callback on the player loop's next
// frame, which waits for the answer (as the WWW stand-in does); as an IEnumerator it keeps a
// coroutine waiting until then.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>
    /// This stub has only Get and Post; BestHTTP's HTTPMethods also has Head, Put, Delete, Patch
    /// and more.
    /// </summary>
    public enum HTTPMethods { Get, Post }

    public delegate void OnRequestFinishedDelegate(HTTPRequest request, HTTPResponse response);

    /// <summary>
    /// This stub has only status, message and text; BestHTTP's response also carries the Data bytes
    /// and Headers.
    /// </summary>
    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public string Message { get; internal set; }
        public string DataAsText { get; internal set; }
        public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
    }

    public class HTTPRequest : IEnumerator
    {
        static readonly HttpClient client = new HttpClient();

        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly HTTPMethods method;
        readonly OnRequestFinishedDelegate callback;
        volatile bool finished;

        public Uri Uri { get; }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback = null)
        {
            Uri = uri;
            this.method = method;
            this.callback = callback;
        }

        public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value)); }

        /// <summary>
        /// Returns nothing in this stub, unlike BestHTTP, whose Send returns the request.
        /// </summary>
        public void Send()
        {
            Task sent = Task.Run(Run);
            PlayerLoop.Post(() =>
            {
                sent.Wait(TimeSpan.FromSeconds(15));
                if (Exception != null) Debug.LogWarning("HTTPRequest " + Uri + " failed: " + Exception.Message);
                finished = true;
                if (callback != null) callback(this, Response);
            });
        }

        async Task Run()
        {
            try
            {
                using (var msg = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, Uri))
                {
                    if (method == HTTPMethods.Post) msg.Content = new FormUrlEncodedContent(fields);
                    using (HttpResponseMessage res = await client.SendAsync(msg))
                        Response = new HTTPResponse { StatusCode = (int)res.StatusCode, Message = res.ReasonPhrase, DataAsText = await res.Content.ReadAsStringAsync() };
                }
            }
            catch (Exception e) { Exception = e; }
        }

        public object Current { get { return null; } }
        public bool MoveNext() { return !finished; }
        public void Reset() { }
    }
}
