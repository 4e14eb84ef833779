/*
 * Shows one category button for a modifier type, with an active and an inactive marker. Each click
 * flips its on state, swaps the markers and passes the slot itself to the owner's callback, which
 * can then read IsOn and GetModifierType. The label comes from a fixed localization key for each
 * type.
 */
using System;
using Rendania.WorldMap.ConditionsCreator;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class ModifiersCategorySlot : WorldMB
    {
        [SerializeField] private Button button;
        [SerializeField] private GameObject activeMarker;
        [SerializeField] private GameObject inactiveMarker;
        [SerializeField] private TMP_Text label;

        private bool isOn;
        private ModifierType type;
        private Action<ModifiersCategorySlot> callback;


        private void Start()
        {
            // The click handler is added in Start and not in SetUp, so calling SetUp again adds no
            // duplicate handlers.
            button.AddCallback(OnClick);
        }

        public void SetUp(ModifierType type, bool isOn, Action<ModifiersCategorySlot> callback)
        {
            this.type = type;
            // SetUp shows the given state without calling the callback; only clicks report to the
            // owner.
            this.isOn = isOn;
            this.callback = callback;

            SetUpLabel();
            AdjustContent();
            SetAsLast();
            SetActive(true);
        }

        private void SetUpLabel()
        {
            label.text = GetText(GetLabelKeyFromType());
        }


        private string GetLabelKeyFromType()
        {
            // Only these three types have keys. Any other value throws NotImplementedException
            // with the type's name, so a new ModifierType needs a case here.
            switch (type)
            {
                case ModifierType.WorldMap:
                    return "WorldUI_CustomGames_Modifiers_WorldMap";
                case ModifierType.Daily:
                    return "WorldUI_CustomGames_Modifiers_Daily";
                case ModifierType.Difficulty:
                    return "WorldUI_CustomGames_Modifiers_Difficulty";
            }
            throw new NotImplementedException(type.ToString());
        }

        private void AdjustContent()
        {
            activeMarker.SetActive(isOn);
            inactiveMarker.SetActive(!isOn);
        }

        private void OnClick()
        {
            // The state flips before the callback runs, so the callback already sees the new IsOn
            // value.
            isOn = !isOn;
            AdjustContent();
            callback(this);
        }

        public bool IsOn() => isOn;

        public ModifierType GetModifierType() => type;

        #region Editor

        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(label, out label, "Label");
            EnsureComponent(activeMarker, out activeMarker, "ActiveMarker");
            EnsureComponent(inactiveMarker, out inactiveMarker, "InactiveMarker");
        }

        #endregion
    }
}
