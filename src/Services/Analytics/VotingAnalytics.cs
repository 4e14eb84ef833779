/*
 * Sends each vote as a parameterless event whose name joins feature_vote, the vote id and the
 * feature id with spaces, so each pair gets its own event name.
 */
namespace Rendania.Services.Analytics
{
    public class VotingAnalytics : BaseAnalytics
    {
        const string VotePrefix = "feature_vote";


        public VotingAnalytics(IAnalyticsSender sender) : base(sender) {}


        public void Vote(string voteId, string featureId) => SendEvent($"{VotePrefix} {voteId} {featureId}");
    }
}
