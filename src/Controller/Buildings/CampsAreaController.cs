/*
 * Shows camp areas while a camp is being placed, moved or inspected, and hides them when that
 * ends. ShowAreas lights the active camp and each finished or under-construction camp of the same
 * model. HideAreas clears all camps. The isShowing flag links the two, so hide events do nothing
 * unless areas are shown.
 */
using Rendania.Buildings;
using UniRx;

namespace Rendania.Controller.Buildings
{
	public class CampsAreaController : GameMB
	{
		private bool isShowing = false;

		private void Start() => BiomService.AddLoadingCallback(SetUp);

		private void SetUp()
		{
			PrepareForEvents();
		}

		private void PrepareForEvents()
		{
			GameBlackboardService
				.BuildingPlacingStarted
				.Subscribe(ShowAreas)
				.AddTo(this);

			GameBlackboardService
				.BuildingMoveStarted
				.Subscribe(ShowAreas)
				.AddTo(this);

			GameBlackboardService
				.OnBuildingPanelShown
				.Subscribe(OnBuildingPanelShown)
				.AddTo(this);

			GameBlackboardService
				.BuildingPlacingCanceled
				.Subscribe(TryToHideAreas)
				.AddTo(this);

			GameBlackboardService
				.BuildingPlaced
				.Subscribe(TryToHideAreas)
				.AddTo(this);

			GameBlackboardService
				.BuildingMoveFinished
				.Subscribe(TryToHideAreas)
				.AddTo(this);

			GameBlackboardService
				.OnBuildingPanelClosed
				.Subscribe(TryToHideAreas)
				.AddTo(this);
		}

		private void OnBuildingPanelShown(Building building)
		{
			// Opening the panel of any non-camp building hides areas left by an earlier camp
			// panel.
			if (building is Camp camp)
				ShowAreas(camp);
			else
				TryToHideAreas(building);
		}


		private void ShowAreas(Building building)
		{
			if (building is Camp camp)
				ShowAreas(camp);
		}

		private void ShowAreas(Camp active)
		{
			isShowing = true;

			foreach (var camp in BuildingsService.Camps.Values)
				if (active.model == camp.model && camp != active)
					ShowArea(camp);

			foreach (var building in BuildingsService.Constructions.Values)
				if (building is Camp camp)
					if (active.model == camp.model && camp != active)
						ShowArea(camp);

			// The active camp is shown last and apart from the loops, since both loops skip it.
			ShowArea(active);
		}

		private void ShowArea(Camp camp) => camp.ShowArea();

		private void TryToHideAreas(Building building)
		{
			try
			{
				// Exceptions are logged instead of reaching the event publisher; isShowing then
				// stays true, so the next hide event tries again.
				HideAreas(building);
			}
			catch (System.Exception e)
			{
				LogException(e);
			}
		}

		private void HideAreas(Building building)
		{
			if (!isShowing)
				return;

			foreach (var camp in BuildingsService.Camps.Values)
				camp.HideArea();

			// The event's own camp is hidden as well, in case it is in neither Camps nor
			// Constructions.
			if (building != null)
				if (building is Camp camp)
					camp.HideArea();

			foreach (var b in BuildingsService.Constructions.Values)
				if (b is Camp c)
					c.HideArea();

			isShowing = false;
		}
	}
}
