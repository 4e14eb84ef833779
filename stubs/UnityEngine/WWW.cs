// Stand-in for the engine (UnityEngine): the old WWW type, only named by UniRx (it makes no request here).
using System;

namespace UnityEngine
{
    [Obsolete("Use UnityWebRequest")]
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public override bool keepWaiting => false;
        public void Dispose() { }
    }
}
