/*
 * Recipe limit panel whose limit is the single global blight post limit from the blight service.
 * It never treats the limit as local, and every change writes that global value whatever the local
 * flag says. SetUp ignores its post and state arguments.
 */
namespace Rendania.Buildings.UI
{
    public class BlightPostRecipeLimitPanel : BaseRecipeLimitPanel
    {
        protected override int Limit => GameMB.BlightService.GetBlightPostLimit();
        protected override bool IsLimitLocal { get => false; set { } }

        protected override int GetGlobalLimit()
        {
            return Limit;
        }

        protected override void ChangeBuildingLimit(int amount, bool isLocalChange)
        {
            GameMB.BlightService.SetBlightPostLimit(amount);
        }

        public void SetUp(BlightPost post, BlightPostRecipeState state)
        {
            SetUp();
        }

        protected override string GetLockTooltipDesc()
        {
            return GetText("GameUI_BlightPost_LimitLocked");
        }
    }
}
