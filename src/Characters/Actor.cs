/*
 * Base for characters that move with an AILerp agent, show themselves through an ActorView and
 * keep their data in an ActorState. Each LateUpdate passes velocity and carried good to the view
 * and saves the pose into the state, which RestorePose writes back later. Show and Hide switch the
 * model and the click collider together. Pick passes accepted clicks to the subclass's OnPicked.
 */
using Rendania.Model;
using Rendania.Tutorial.Model;
using Pathfinding;
using UnityEngine;

namespace Rendania.Characters
{
    public abstract class Actor : LogableMB
    {
        const float confusionTime = 0.5f;
        
        public AILerp navAgent;
        public GameObject cargoContainer;
        public Collider clickCollider;
        public float hooksRotationSpeed = 720f;

        public abstract ActorView ActorView { get; }
        public abstract ActorState ActorState { get; }

        public abstract float GetSpeedFactor();
        protected abstract void OnPicked();


        public int Id => ActorState.id;


        protected void RestorePose()
        {
            transform.position = ActorState.position;
            transform.rotation = ActorState.rotation;
        }


        void LateUpdate()
        {
            ActorView.ShowVelocity(navAgent.velocity);
            ActorView.ShowCarriedGood(ActorState.carriedGood);
            // Saving the pose every frame keeps ActorState current, so RestorePose returns the
            // pose from the last frame.
            ActorState.position = Position;
            ActorState.rotation = transform.rotation;
        }


        public void Show()
        {
            ActorView.ShowModel();
            clickCollider.enabled = true;
        }

        public void Hide()
        {
            ActorView.HideModel();
            clickCollider.enabled = false;
        }


        /// <summary>
        /// True once GameTime exceeds lastConfusion by more than half a second: with lastConfusion
        /// 10.0 it becomes true only after 10.5.
        /// </summary>
        protected bool IsNotConfused() => GameTime > ActorState.lastConfusion + confusionTime;
        
        public void Pick()
        {
            if (ShouldIgnoreClick()) return;

            Log.Info($"{this} clicked");
            OnPicked();
        }
        
        bool ShouldIgnoreClick()
        {
            // A click counts only while ModeService.Idle is true and MB.TutorialService reports no
            // active tutorial.
            return !ModeService.Idle.Value || MB.TutorialService.IsActive();
        }
    }
}
