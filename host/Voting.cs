// The start (host/): the voting bucket's stand-in (stubs/Voting/), serving its folder on the address that the shipped
// VotingConfig names (this machine only), beside the game.
using System;
using System.IO;
using Rendania.Model.Configs;
using UnityEngine;
using VotingStandIn;

namespace Rendania.Host
{
    public static partial class Program
    {
        static void StartVotingBucket()
            => VotingBucket.Start(Resources.Load<VotingConfig>("Configs/VotingConfig").bucketUrl, Path.Combine(AppContext.BaseDirectory, "Voting", "bucket"));
    }
}
