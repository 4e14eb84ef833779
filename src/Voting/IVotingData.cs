/*
 * Plain data shapes for a vote read from JSON by VotingPanel: a time window and vote id, then per
 * feature an image name, text keys and per-locale fallback texts.
 */
using System;

namespace Rendania.Voting
{
    public class VotingData
    {
        public DateTime startDate;
        public DateTime endDate;
        public string voteId;
        public VoteFeatureData[] featuresData;
    }

    public class VoteFeatureData
    {
        public string imageName;
        public string descKey;
        public string nameKey;
        public string featureId;
        public RemoteTextData[] nameTexts;
        public RemoteTextData[] descTexts;
    }

    [Serializable]
    public class RemoteTextData
    {
        public string loca;
        public string text;
    }
}
