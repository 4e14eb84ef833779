/*
 * Asset listing the hostility sources a biome knows, each with points, an amount and a label, plus
 * references for the resolve effect. Every lookup first calls EnsureCache, which turns the sources
 * array into a dictionary keyed through HostilitySourceComparer. GetPointsFor and GetAmountFor
 * both go through GetSourceConfig, while GetLabelFor repeats the same check on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Model.State;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu( menuName = "Rendania/Configs/Biome Hostility" )]
  public class BiomeHostilityConfig : SO
  {
    public ResolveEffectModel resolveEffect;
    public LocaText resolveEffectFormatedName;
    public LocaText resolveEffectFormatedDescription;
    public ProfessionModel woodcutterProfession;
    public HostilitySourceConfig[] sources;

    //cache
    Dictionary<HostilitySource, HostilitySourceConfig> sourcesCache;

    public int GetPointsFor( HostilitySource source ) => GetSourceConfig( source ).points;
    public int GetAmountFor( HostilitySource source ) => GetSourceConfig( source ).amount;
    /// <summary>
    /// When DebugModes.Assertions is on, a missing source fails the assert with the asset name;
    /// otherwise the dictionary indexer throws KeyNotFoundException.
    /// </summary>
    HostilitySourceConfig GetSourceConfig( HostilitySource source )
    {
      EnsureCache();
      if ( DebugModes.Assertions )
        Assert.IsTrue( sourcesCache.ContainsKey( source ), $"{source} is not defined in {Name}" );

      return sourcesCache[source];
    }

    /// <summary>
    /// Lets callers test for a source first, because the other getters require it to exist.
    /// </summary>
    public bool HasSource( HostilitySource source )
    {
      EnsureCache();
      return sourcesCache.ContainsKey( source );
    }

    public LocaText GetLabelFor( HostilitySource source )
    {
      EnsureCache();
      if ( DebugModes.Assertions )
        Assert.IsTrue( sourcesCache.ContainsKey( source ), $"{source} is not defined in {Name}" );

      return sourcesCache[source].label;
    }

    void EnsureCache()
    {
      // The dictionary is built only once: a source repeated in the array, as the comparer judges
      // it, makes ToDictionary throw, and later changes to sources are ignored.
      sourcesCache ??= sources.ToDictionary( hs => hs.source, hs => hs, default( HostilitySourceComparer ) );
    }

    [Serializable]
    public class HostilitySourceConfig
    {
      public HostilitySource source;
      public int points;
      public int amount = 1;
      public LocaText label;
    }
  }
}
