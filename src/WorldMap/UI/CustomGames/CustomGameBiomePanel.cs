/*
 * Lets the player pick a biome for a custom game from a dropdown. SetUp must run first: it keeps
 * only the MB.Settings.biomes entries with canBePicked, fills the dropdown with their display
 * names in the same order, and selects the default biome. Because option i and biomes[i] line up,
 * the dropdown's value doubles as the array index in GetBiome and OnValueChanged.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class CustomGameBiomePanel : MB
    {
        [SerializeField]
        TMP_Dropdown dropdown;

        BiomeModel[] biomes;


        void Start()
        {
            StartDropdown();
        }

        void StartDropdown()
        {
            dropdown.onValueChanged.AddListener( OnValueChanged );
        }

        void OnValueChanged( int value )
        {
            SetBiome( biomes[value] );
        }

        public void SetUp()
        {
            SetUpBiomes();
            SetUpOptions();
            SetBiome( MB.Settings.defaultBiome );
        }

        void SetUpBiomes()
        {
            biomes = MB.Settings.biomes.Where( b => b.canBePicked ).ToArray();
        }

        void SetUpOptions()
        {
            dropdown.options = biomes.Select( b => new TMP_Dropdown.OptionData( b.displayName.Text ) ).ToList();
        }

        public BiomeModel GetBiome()
        {
            var value = dropdown.value;

            return biomes[value];
        }

        public void SetLayout( string biome )
        {
            var model = MB.Settings.GetBiome( biome );
            SetBiome( model );
        }

        void SetBiome( BiomeModel biome )
        {
            // Finds the model's position in the filtered array, and that same index is the
            // dropdown option that shows it.
            dropdown.value = Array.IndexOf( biomes, biome );
        }

        private void EditorSetUp()
        {
            this.EnsureComponent( dropdown, out dropdown, "Dropdown" );
        }
    }
}
