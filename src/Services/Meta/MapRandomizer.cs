/*
 * Picks the next map for a biome while avoiding the last map and the earlier ones recorded for
 * that biome in the meta gameplay state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Controller.Generator;
using Rendania.Model.State;
using Rendania.WorldMap;

namespace Rendania.Services.Meta
{

    public class MapRandomizer : Serviceable
    {
        public MetaGameplayState Gameplay { get; private set; }

        public MapRandomizer(MetaGameplayState gameplayState)
        {
            this.Gameplay = gameplayState;
        }

        public string GetRandomMap(BiomeModel biom)
        {
            try
            {
                return this.GetNewRandomMap(biom);
            }

            catch (Exception e)
            {
                Log.Exception(e);
            }

            // Fallback after any failure: a random drawable map from all settings, not limited to
            // the biome.
            return Settings.maps
                .Where(m => m.canBeDrawn)
                .ToArray()
                .RandomElement()
                .Name;
        }

        public string GetNewRandomMap(BiomeModel biom)
        {
            if (!this.Gameplay.lastBiomMaps.ContainsKey(biom.Name))
            {
                // Creates the biome's history on first use. The list is changed in place below, so
                // clearing it changes the stored state.
                this.Gameplay.lastBiomMaps.Add(biom.Name, new());
            }

            MapData[] maps = biom.maps;
            List<string> lastBiomMaps = this.Gameplay.lastBiomMaps[biom.Name];
            string lastMap = lastBiomMaps.Count > 0 ? lastBiomMaps.Last() : null;
            if (maps.Length == 0)
            {
                throw new Exception($"[Gen] Biom {biom.Name} has no maps assigned!");
            }

            if (maps.Length == 1)
            {
                return maps.First().Name;
            }

            // The history restarts once it holds as many entries as the biome has maps. Because
            // lastMap was read beforehand, maps A, B, C with history A, B, C still yield A or B.
            if (lastBiomMaps.Count >= maps.Length)
            {
                lastBiomMaps.Clear();
            }

            // If no map passes the filter, First throws and GetRandomMap falls back.
            MapData pick = maps.Shuffle().Where(m => m.Name != lastMap && !lastBiomMaps.Contains(m.Name)).First();
            Log.Info($"[Meta] Next map {pick.Name}");
            return pick.Name;
        }

    }

}
