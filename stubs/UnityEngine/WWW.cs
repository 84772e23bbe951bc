// Stands in for the engine's WWW: a real GET over System.Net.Http. Yielded in a coroutine, it finishes on the player
// loop's next frame: that frame waits until the answer (or the error) is in, so game time does not run out meanwhile.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        readonly string url;
        readonly Task<byte[]> request;
        int polledFrame = -1;

        public WWW(string url)
        {
            this.url = url;
            try { request = client.GetByteArrayAsync(url); }
            catch (Exception e) { request = Task.FromException<byte[]>(e); }
        }

        public override bool keepWaiting
        {
            get
            {
                if (polledFrame < 0) polledFrame = Time.frameCount;
                if (polledFrame == Time.frameCount) return true;
                try { request.Wait(); } catch (AggregateException) { }
                return false;
            }
        }

        bool done => request.IsCompleted;
        public bool isDone => done;

        // Empty until the request is done, like the engine's.
        public byte[] bytes => done && request.IsCompletedSuccessfully ? request.Result : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public string error => done && !request.IsCompletedSuccessfully ? request.Exception?.GetBaseException().Message ?? "cancelled" : null;

        // Images are not decoded: a blank texture named after the address.
        public Texture2D texture => new Texture2D(1, 1) { name = url };
    }
}
