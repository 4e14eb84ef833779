namespace Rendania.Tutorial.Model
{
    /// <summary>
    /// Tutorial progress; phases only move forward, and the code compares them by order. The
    /// TutNStart markers split the values into five sections: the first and second tutorial games,
    /// the world map tutorial (305 to 399, ended by WorldEnd), the third and the fourth game. Each
    /// game's phases lie between its TutN_ bounds, which TutorialsConfig reads.
    /// </summary>
    public enum TutorialPhase
    {
        None = 0,

        Tut1Start = 100,
        World,
        Tut1_Introduction,
        CameraControl,
        Impatience,
        Reputation,
        ReputationPick,
        BookOfLawAndTraderQuest,
        TimeControl,
        Wood,
        GameEnd,
        Tut1End,
        Tut1_EndTopics,

        Tut2Start = 200,
        WorldTut2Start,
        Tut2_StartCamp,
        Tut2Input,
        ResolveLow,
        ResolveHigh,
        Needs,
        NeedsMany,
        Farm,
        Tut2Goal,
        EndOfMetaIntro,
        Tut2End,
        Tut2_EndTopics,

        Tut3Start = 300,
        WorldStart,
        WorldIntro = 305,
        CapitalUpgrade,
        CycleIntro,
        CyclePreFinish,
        SealsGoal,
        EmbarkIntro,
        EmbarkCaravans,
        EmbarkDifficulty,
        EmbarkPoints,
        WorldCTA,
        Game,
        ReportEnd,
        WorldEnd = 400,

        Tut4Start = 500,
        GameTut2Start,
        Tut3_StartWorksite,
        Tut3Input,
        HostilityGeneral,
        HostilityLevels,
        HostilityManage,
        SeasonalEffectsActivation,
        SeasonalEffectsLevels,
        Tut3Goal,
        Tut3End,
        Tut3_EndTopics,

        Tut5Start = 600,
        Tut4_StartBuilder,
        Tut4Input,
        Rainpunk,
        InstallingEngines,
        UsingEngines,
        RainpunkPrice,
        BlightrotGrowth,
        Tut4Goal,
        Tut4End,
        Tut4_EndTopics
    }
}
