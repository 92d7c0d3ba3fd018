// Stand-in for the Unity engine (library): WWW, an HTTP GET in the background, and LeanTween (a Unity plug-in).
// The setting GAME_SERVER (host[:http port]) replaces the address in each url, so runs reach this machine.
using System;
using System.Net.Http;
using System.Threading.Tasks;

// UnityEngine.Networking: src imports it and uses nothing in it; one type makes the namespace exist.
namespace UnityEngine.Networking { internal static class Marker { } }

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<string> task;

        public WWW(string url)
        {
            this.url = url;
            string over = Environment.GetEnvironmentVariable("GAME_SERVER");
            var b = new UriBuilder(url);
            if (!string.IsNullOrEmpty(over))
            {
                var parts = over.Split(':');
                b.Host = parts[0];
                b.Port = parts.Length > 1 ? int.Parse(parts[1]) : 80;
            }
            task = http.GetStringAsync(b.Uri);
        }

        public string url { get; private set; }
        public bool isDone { get { return task.IsCompleted; } }
        public override bool keepWaiting { get { return !task.IsCompleted; } }
        public string text { get { return task.IsCompletedSuccessfully ? task.Result : ""; } }
        /// <summary>Why the request failed (no answer, or an HTTP error status); null while loading or on success.</summary>
        public string error { get { return task.IsCompleted && !task.IsCompletedSuccessfully ? task.Exception?.GetBaseException().Message ?? "timed out" : null; } }
    }

    public static class LeanTween
    {
        public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
        {
            var d = new LTDescr(rectTrans, to, time);
            Engine.tweens.Add(d.Update);
            return d;
        }
    }

    /// <summary>A scale tween, advanced once per frame.</summary>
    public class LTDescr
    {
        readonly RectTransform target;
        readonly Vector3 to;
        readonly float time;
        Vector3 from;
        float start = -1, delay;
        bool back;

        internal LTDescr(RectTransform target, Vector3 to, float time) { this.target = target; this.to = to; this.time = time; }

        public LTDescr setDelay(float delay) { this.delay = delay; return this; }
        public LTDescr setEaseInOutBack() { back = true; return this; }

        internal bool Update()
        {
            if (!target) return false;
            if (start < 0) { start = Time.time + delay; from = target.localScale; }
            if (Time.time < start) return true;
            float t = time <= 0 ? 1 : Math.Min(1, (Time.time - start) / time);
            target.localScale = Vector3.Lerp(from, to, back ? EaseInOutBack(t) : t);
            return t < 1;
        }

        static float EaseInOutBack(float t)
        {
            const float s = 1.70158f * 1.525f;
            t *= 2;
            if (t < 1) return 0.5f * (t * t * ((s + 1) * t - s));
            t -= 2;
            return 0.5f * (t * t * ((s + 1) * t + s) + 2);
        }
    }
}
