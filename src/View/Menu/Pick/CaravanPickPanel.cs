/*
 * Builds the caravan choice panel: one pick slot per caravan in the embark bonuses, locked
 * placeholders filling up to three places, and the poll panel. The chosen slot is held in current
 * and mirrored into WorldBlackboardService.PickedCaravan. Update runs after SetUp and then every
 * frame. With no caravan poll, or an unlisted phase, the current slot (or else the first slot)
 * stays picked and every visible slot is clickable. While the poll is creating, running or
 * fetching results, the slots are locked and the pick is cleared. Once it is done, only the
 * options the poll allows stay clickable.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Rendania.Model.State;
using Rendania.Services.Twitch;

namespace Rendania.View.Menu.Pick
{
    public class CaravanPickPanel : WorldMB
    {
        [SerializeField] CaravanPollPanel pollPanel;
        [SerializeField] List<CaravanPickSlot> slots;
        [SerializeField] List<CaravanLockedSlot> lockedSlots;

        CaravanPickSlot current;

        public void SetUp()
        {
            SetUpPickSlots();
            SetUpLockedSlots();
            SetUpPollPanel();
            
            Update();
        }


        void SetUpPollPanel()
        {
            pollPanel.SetUp();
        }

        void SetUpPickSlots()
        {
            int i = 0;
            // Slots are reused by index through GetOrCreate, and i ends as the number of caravans
            // set up.
            foreach(var race in MetaStateService.EmbarkBonuses.caravans)
                SetUpSlot(GetOrCreate(slots, i++), race);
            
            // Re-picks the remembered slot, or the first slot if there is none.
            PickDefault();
            HideRest(slots, i);
        }

        void SetUpSlot(CaravanPickSlot slot, EmbarkCaravanState state)
        {
            // Passing whether this slot is the remembered pick lets the highlight survive a
            // rebuild.
            slot.SetUp(state, slot == current, Pick);
        }

        void SetUpLockedSlots()
        {
            int i = 0;
            // Fills the places left up to three. With one caravan, j runs over 1 and 2, giving two
            // locked slots; with three or more caravans there are none.
            for (int j = MetaStateService.EmbarkBonuses.caravans.Count; j < 3; j++)
                GetOrCreate(lockedSlots, i++).SetUp();
            
            HideRest(lockedSlots, i);
        }



        void Pick(CaravanPickSlot slot)
        {
            // Skipped only when the slot is current and the blackboard still holds its state. If
            // the blackboard was cleared, picking the same slot writes it back.
            if (IsCurrent(slot))
                return;

            current?.Unpick();
            current = slot;
            current.Pick();
            
            WorldBlackboardService.PickedCaravan.Value = slot.GetState(); 
        }

        bool IsCurrent(CaravanPickSlot slot)
        {
            return current == slot && WorldBlackboardService.PickedCaravan.Value == slot.GetState();
        }
        
        
        
        void Update()
        {
            if(!WorldPollsService.HavePollForCaravan())
            {
                SetToCurrent();
                return;
            }
            
            // The phase is read from the caravan pick state on every call, so the slots follow the
            // poll as it moves on.
            var phase = TwitchPollService.GetPhaseFor(WorldPollsService.GetCaravanPickState());
            
            switch(phase)
            {
                case TwitchPollPhase.Creating:
                    LockSlots();
                    break;
                case TwitchPollPhase.InProgress:
                    LockSlots();
                    break;
                case TwitchPollPhase.ObtainingResults:
                    LockSlots();
                    break;
                case TwitchPollPhase.Done:
                    UnlockSlots();
                    break;
                default:
                    SetToCurrent();
                    break;
            }
        }

        /// <summary>
        /// Pick returns early when nothing changed, so running this each frame writes the
        /// blackboard only when it differs.
        /// </summary>
        void SetToCurrent()
        {
            for(int i = 0; i < slots.Count; i++)
            {
                if(!slots[i].ActiveSelf)
                    continue;

                slots[i].SwitchButton(true);
            }
            PickDefault();
        }

        void LockSlots()
        {
            for(int i = 0; i < slots.Count; i++)
            {
                if(!slots[i].ActiveSelf)
                    continue;

                SetSlot(slots[i], false, false);
            }

            // With current cleared, the next PickDefault falls back to the first slot.
            current = null;
            WorldBlackboardService.PickedCaravan.Value = null;
        }

        void UnlockSlots()
        {
            for(int i = 0; i < slots.Count; i++)
            {
                if(!slots[i].ActiveSelf)
                    continue;
                
                // Slot index i is used as the poll's option index, so slot order is taken as
                // option order.
                slots[i].SwitchButton(WorldPollsService.CanPickCaravan(i));
            }

            PickFirstUnlocked();
        }

        void SetSlot(CaravanPickSlot slot, bool interactable, bool picked)
        {
            slot.SwitchButton(interactable);
            slot.SetPick(picked);
        }

        void PickDefault()
        {
            if(current != null)
            {
                Pick(current);
                return;
            }

            // Needs at least one slot, because First throws on an empty list.
            Pick(slots.First());
        }

        void PickFirstUnlocked()
        {
            // Keeps an existing allowed pick rather than replacing it every frame while the poll
            // stays Done.
            if(current != null && WorldPollsService.CanPickCaravan(slots.IndexOf(current)))
                return;
            
            // Picks the first visible slot the poll allows. If none is allowed, current stays as
            // it was.
            for(int i = 0; i < slots.Count; i++)
            {
                if(!slots[i].ActiveSelf || !WorldPollsService.CanPickCaravan(i))
                    continue;

                Pick(slots[i]);
                break;
            }
        }



        void EditorSetUp()
        {
            this.EnsureArray(ref slots);
            this.EnsureArray(ref lockedSlots);
        }
    }
}
