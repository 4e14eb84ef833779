/*
 * Shows this object only when GameSealService reports a sealed biome, checked once at game-ready.
 */
namespace Rendania.View.HUD.Reputation
{
    public class SealedBiomeElement : GameMB
    {
        private void Start()
        {
            CallWhenGameReady(SetUp);
        }

        private void SetUp()
        {
            SetActive(GameSealService.IsSealedBiome());
        }
    }
}
