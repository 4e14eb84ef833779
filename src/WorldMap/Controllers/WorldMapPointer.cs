/*
 * Moves a hex cursor over the world map and turns pointer input into field events. Each frame,
 * ReadInput converts the pointer position to a cubic hex, and only when that hex changes does it
 * move the cursor, play a rate-limited sound and raise OnPointerMovedOnField. ReadClick then
 * forwards a world click on the last in-bounds hex as OnFieldClicked, and AdjustView shows the
 * content only while isOverField is set. All input is ignored while input is locked, over UI, or
 * dragging the camera. In debug mode, a click with the modifier key held turns the field into a
 * town instead.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using Rendania.Model;

namespace Rendania.WorldMap.Controllers
{
    public class WorldMapPointer : WorldMB
    {
        #region Settings

        [SerializeField] GameObject content;

        #endregion

        #region State

        /// <summary>
        /// Starts at the zero hex, so a pointer that first lands on the origin hex causes no move
        /// event until it leaves.
        /// </summary>
        Vector3Int lastPicked;
        bool isOverField;
        float lastSoundTime;

        #endregion



        void Start()
        {
            SetUpUpdate(SelfUpdate);
        }


        void SelfUpdate()
        {
            ReadInput();
            ReadClick();
            AdjustView();
        }


        void AdjustView()
        {
            content.SetActive(isOverField);
        }


        void ReadInput()
        {
            if (ShouldIgnoreInput())
            {
                isOverField = false;
                return;
            }

            var newHex = WorldMapUtils.WorldToCubic(WorldInputService.PointerPosition.Value);
            // Returning early keeps events at one per hex change. It also means that, after input
            // was ignored, isOverField stays false until the pointer reaches a different hex.
            if (newHex == lastPicked)
                return;

            isOverField = true;
            SetNewField(newHex);
            DispatchEvents();
        }


        bool ShouldIgnoreInput() =>
            false
            || MB.InputService.IsLocked()
            || MB.InputService.IsOverUI()
            || MB.InputService.IsWorldDragging(MB.ClientPrefsService.CameraMovementMouseButton.Value);


        void ReadClick()
        {
            if (ShouldIgnoreInput())
                return;

            // lastPicked is not bounds-checked when it is set, so clicks are filtered here
            // instead.
            if (!IsInBounds(lastPicked))
                return;

            if (!MB.InputService.IsWorldClicked())
                return;

            PickField();
        }


        bool IsInBounds(Vector3Int newHex)
        {
            return WorldMapService.InBounds(newHex);
        }


        void DispatchEvents()
        {
            WorldBlackboardService.OnPointerMovedOnField.OnNext(lastPicked);
        }


        void SetNewField(Vector3Int newHex)
        {
            transform.position = WorldMapUtils.CubicToWorld(newHex);
            lastPicked = newHex;

            PlayPickSound();
        }


        void PlayPickSound()
        {
            // Uses unscaled time, so a paused time scale does not stretch the cooldown. Example:
            // with a 0.1 s cooldown and the last sound at 2.0, a move at 2.05 is silent and a move
            // at 2.1 plays.
            if (Time.unscaledTime < lastSoundTime + MB.Sounds.WorldPointerMoveCooldown)
                return;

            lastSoundTime = Time.unscaledTime;
            MB.SoundsManager.PlaySoundEffect(MB.Sounds.WorldPointerMove);
        }


        void PickField()
        {
            // Both debug switches and the InputModifierMore trigger must hold; otherwise the click
            // goes out as a normal field click.
            if (MB.IsDebugMode && DebugModes.WorldMap)
            {
                if (MB.InputService.IsTriggering(MB.InputConfig.InputModifierMore))
                {
                    SpawnDebugTown();
                    return;
                }
            }

            WorldBlackboardService.OnFieldClicked.OnNext(lastPicked);
        }


        void SpawnDebugTown()
        {
            // Fields that already hold a city, modifier or event are refused with the failure
            // sound.
            if (MB.WorldStateService.IsCity(lastPicked)
                || MB.WorldStateService.HasModifier(lastPicked)
                || MB.WorldStateService.HasEvent(lastPicked))
            {
                PlayFailedClickSound();
                return;
            }

            GrantRewardsFor(lastPicked);
            // Each debug town advances the cycle year by three.
            MB.WorldStateService.Cycle.year += 3;
            MB.WorldStateService.GetField(lastPicked).name = MB.WorldStateService.GetRandomTownName();
            MB.WorldStateService.GetField(lastPicked).hasStaticName = true;
            WorldMapService.GetField(lastPicked).SetAsCity(10, 10);
            // The refresh request makes the modifiers controller rebuild a frame later and the
            // seal highlights recolour.
            WorldBlackboardService.MapDebugRefreshRequested.OnNext();
        }


        void GrantRewardsFor(Vector3Int field)
        {
            foreach (var currency in MB.MetaEconomyService.GetCurrenciesFor(field, GetLastPickedDifficulty(field)))
            {
                MB.MetaEconomyService.Add(currency);
            }
        }


        DifficultyModel GetLastPickedDifficulty(Vector3Int field)
        {
            var min = WorldMapService.GetMinDifficultyFor(WorldMapService.GetField(field));
            // The last picked difficulty is used only if it exists and is not below the field's
            // minimum. Example: with minimum index 2, a last index of 1 gives the minimum, 3 gives
            // the last, and no match gives the minimum.
            var last = MB.Settings.difficulties.FirstOrDefault(d => d.index == MB.MetaStateService.Gameplay.lastPickedDifficlty);

            return last != null && min.index <= last.index
                ? last
                : min;
        }


        void EditorSetUp()
        {
            EnsureComponent(content, out content, "Content", 0);
        }
    }
}
