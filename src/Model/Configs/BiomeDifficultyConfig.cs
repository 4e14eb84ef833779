/*
 * Maps each difficulty to its biome data bundle through a dictionary that is built on first use.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu( menuName = "Rendania/Configs/Biome Difficulty" )]
  public class BiomeDifficultyConfig : SO
  {
    public List<BiomeDifficultyData> difficultiesData;

    Dictionary<DifficultyModel, BiomeDifficultyData> difficultiesCache;

    public BiomeDifficultyData GetDataFor( DifficultyModel difficulty )
    {
      // The dictionary is built once, so later edits to difficultiesData are not seen, and a
      // repeated difficulty makes ToDictionary throw.
      difficultiesCache ??= difficultiesData.ToDictionary( d => d.difficulty, d => d );

      // An unknown difficulty falls back to the last entry, so the list must not be empty.
      if ( !difficultiesCache.ContainsKey( difficulty ) )
        return difficultiesData.Last();

      return difficultiesCache[difficulty];
    }

    void AddNewDifficulty()
    {
      difficultiesData.Add( difficultiesData.Last() );
      SetAsDirty();
    }
  }
}
