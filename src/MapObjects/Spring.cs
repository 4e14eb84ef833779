/*
 * Places a spring on the map from saved SpringState, resolves its SpringModel and registers it
 * with SpringsService. A spring stays hidden until SetAvailable runs. It is also hidden at setup
 * when an extractor is recorded on it. Clicks open the spring panel or, in building destruction
 * mode, remove the spring after the player confirms. Hovering shows a simple tooltip with the
 * model's name and description.
 */
using Rendania.Buildings;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.MapObjects.UI;
using Rendania.View;
using Rendania.View.HUD;
using UnityEngine;

namespace Rendania.MapObjects
{
    [RequireComponent(typeof(SpringView))]
    public class Spring : GameMB, IMapObject
    {
        [SerializeField] private SpringView view;
        public SpringState State { get; private set; }
        public SpringModel Model { get; private set; }

        public SpringView View => view;
        public bool IsRotated => false;

        public bool IsTraversable => false;
        public bool BlocksSmallObjects => false;
        public Vector2Int Size => Model.size;
        public Vector2Int Field => State.position;
        public Vector3 Center => Position + new Vector3(Size.x / 2f, 0, Size.y / 2f);
        public int Rotation => 0;

        public void SetUp(SpringState state)
        {
            // State goes first, because the position and model lookups read it.
            State = state;

            SetUpPosition();
            SetModel();
            SetUpView();
            Register();
        }

        void SetUpPosition() => transform.position = State.position.ToWorld();

        void SetModel() => Model = MB.Settings.GetSpring(State.model);

        void SetUpView()
        {
            view.SetUp(Model, State.isAvailable);
            // Any extractor value above zero hides the spring; HasExtractor uses the same test.
            if (State.extractor > 0) view.Hide();
        }

        void Register() => SpringsService.Register(this);

        /// <summary>
        /// Unregisters at once, while destruction may lag by time seconds.
        /// </summary>
        public void Remove(float time = 0)
        {
            SpringsService.Unregister(this);
            Destroy(gameObject, time);
        }

        public void SetAvailable()
        {
            // Only the first call changes anything; unlike deposits, springs have no charges to
            // fill.
            if (State.isAvailable) return;

            State.isAvailable = true;
            View.ShowAvailable(true);
        }

        public void Show() => view.Show();
        public void Hide() => view.Hide();
        public bool HasExtractor() => State.extractor > 0;

        bool IMapObject.CanBePlacedOn(Field field) => true;

        void IMapObject.Pick()
        {
            if (ShouldIgnoreClick()) return;
            if (ShouldRemoveOnPick())
            {
                RemoveManually();
                return;
            }

            SpringPanel.Instance.Show(this);
        }

        bool ShouldRemoveOnPick()
        {
            // Destruction mode applies only to springs already available.
            if (!State.isAvailable) return false;
            return ModeService.BuildingDestructionMode.Value;
        }

        void RemoveManually() => ExecuteManualDestroy().Forget();

        /// <summary>
        /// Awaits the confirmation popup. On confirm it plays the removal sound and removes the
        /// spring with no delay.
        /// </summary>
        async UniTask ExecuteManualDestroy()
        {
            var ok = await GetDecisionPopup()
                .Show(
                    GetText("GameUI_BuildingRemovalPopup_Header"),
                    GetText("GameUI_ResourcesRemovalPopup_Description", Model.displayName)
                );

            if (!ok) return;

            MB.SoundsManager.PlaySoundEffect(Sounds.ResourceRemoved);
            Remove();
        }

        /// <summary>
        /// Clicks do nothing on unavailable springs, in harvest mode, or during a tutorial.
        /// </summary>
        bool ShouldIgnoreClick() => !State.isAvailable ||
                                   ModeService.HarvestMode.Value ||
                                   MB.TutorialService.IsActive();

        void IMapObject.Unpick()
        {
        }

        bool IMapObject.CanBePicked() => true;

        void IMapObject.Highlight()
        {
            if (!State.isAvailable) return;

            // Anchored at view.UIParent; UnHighlight hides it by the same anchor.
            MB.TooltipsService.Get<SimpleWorldTooltip>()?.Show(
                view.UIParent,
                Model.displayName.Text,
                Model.description.Text
            );
        }

        void IMapObject.UnHighlight() => MB.TooltipsService.Get<SimpleWorldTooltip>()?.Hide(view.UIParent);

        bool IMapObject.BlocksField(int x, int y, int rotation) => true;

        Vector2Int IMapObject.TransformField(int x, int y, int rotation) => new Vector2Int(x, y);

        public override string ToString() => $"{Model.Name} on {Field}";

        private void EditorSetUp() => this.EnsureComponent(view, out view);
    }
}
