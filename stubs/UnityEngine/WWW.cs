// Stand-in for the engine (UnityEngine): the old WWW type, only named by UniRx (it makes no request here).
using System;

namespace UnityEngine
{
    [Obsolete("Use UnityWebRequest")]
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url) { this.url = url; }
        public string url { get; }
        public bool isDone => true;
        public string error => "WWW is not supported; use UnityWebRequest";
        public string text => "";
        public byte[] bytes => Array.Empty<byte>();
        public float progress => 1f;
        public override bool keepWaiting => false;
        public void Dispose() { }
    }
}
