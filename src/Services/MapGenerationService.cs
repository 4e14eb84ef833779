/*
 * Holds the map's random generator and gates loading until SetMapGenerated is called. InitRandom
 * keeps the seed, so CreateMapRandom can give fresh generators that repeat MapRandom's sequence
 * from its start.
 */
using System;
using Cysharp.Threading.Tasks;

namespace Rendania.Services
{
    public class MapGenerationService : GameService, IMapGenerationService
    {
        private bool isReady;

        public Random MapRandom { get; private set; }

        protected override async UniTask OnLoading()
            => await UniTask.WaitUntil(() => isReady, PlayerLoopTiming.Update, DestroyToken);

        private int seed;

        public void SetMapGenerated() => isReady = true;
        public void InitRandom(int seed)
        {
            this.seed = seed;
            MapRandom = new Random(seed);
        }
        public Random CreateMapRandom() => new Random(seed);
    }
}
