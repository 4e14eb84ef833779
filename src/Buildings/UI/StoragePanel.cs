/*
 * Runs the storage building panel. It shows every good of the main storage as a slot in either a
 * list or a grid layout, along with one slot per hauler assigned to the storage. Show records the
 * storage, builds the goods list, applies the saved layout, and connects the search bar. The
 * search bar narrows the goods through Rebuild. OnUpdate refills both slot sets from the live
 * amounts each time it runs.
 */
using Rendania.Buildings.UI;
using Rendania.Model;
using Rendania.Services;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Rendania.WorldMap.UI.CustomGames;

namespace Rendania.Buildings.UI
{
	public class StoragePanel : BuildingPanel
	{
		/// <summary>
		/// Awake assigns the static reference, so it points to the most recently woken panel.
		/// </summary>
		public static StoragePanel Instance;

		private Storage storage;

		[SerializeField] private List<BaseStorageGoodSlot> storageSlots;
		[SerializeField] private List<BaseStorageGoodSlot> gridStorageSlots;
		[SerializeField] private List<StorageProductionSlot> productionSlots;

		[SerializeField] private GoodsSearchBar searchBar;
		[SerializeField] private Button listButton;
		[SerializeField] private Button gridButton;
		[SerializeField] private GameObject listSlotsParent;
		[SerializeField] private GameObject gridSlotsParent;

		private List<GoodModel> currentGoods;
		private List<GoodModel> allGoods;

		private void Awake() => Instance = this;

		protected override void Start()
		{
			base.Start();
			StartButtons();
		}

		private void StartButtons()
		{
			listButton.AddCallback(OnListButtonClicked);
			gridButton.AddCallback(OnGridButtonClicked);
		}

		public void Show(Storage storage)
		{
			this.storage = storage;

			PrepareLists();
			UpdateParents(GameMB.StoragePrefsService.IsUsingGrid());
			UpdateButtons(GameMB.StoragePrefsService.IsUsingGrid());
			SetUpBuilding(storage);
			SetUpSearchBar();
		}

		private void PrepareLists()
		{
			allGoods = GameMB.StorageService.Main.Goods.goods.Keys.Select(MB.Settings.GetGood).ToList();
			// This is a separate copy, so that filtering replaces currentGoods while allGoods
			// keeps the full set for the search bar.
			currentGoods = allGoods.ToList();
		}

		private void SetUpSearchBar()
		{
			searchBar.SetUp(allGoods, Rebuild);
		}

		private void Rebuild(List<GoodModel> currentGoods)
		{
			this.currentGoods = currentGoods;
			UpdateStorageSlots();
		}

		protected override void OnUpdate()
		{
			UpdateStorageSlots();
			UpdateProductionSlots();
		}

		private void UpdateStorageSlots()
		{
			int index = 0;

			// Goods are listed only once the storage is finished. Otherwise index stays 0, and
			// HideRest is given a count of zero.
			if (storage.state.finished)
				foreach (GoodModel good in currentGoods)
					GetOrCreate(GetCurrentSlots(), index++).SetUp(new Good(good.Name, GameMB.StorageService.Main.GetAmount(good.Name)));

			HideRest(GetCurrentSlots(), index);
		}

		private List<BaseStorageGoodSlot> GetCurrentSlots()
		{
			// The layout preference is read on every update, so a switch takes effect on the next
			// refresh.
			return GameMB.StoragePrefsService.IsUsingGrid()
				? gridStorageSlots
				: storageSlots;
		}

		private void UpdateProductionSlots()
		{
			int index = 0;
			foreach (int workerId in storage.Workers)
				GetOrCreate(productionSlots, index++).UpdateSlot(GetWorker(workerId));

			HideRest(productionSlots, index);
		}
		

		private Characters.Villagers.Hauler GetWorker(int id)
		{
			// Ids of zero or below map to null, which StorageProductionSlot.UpdateSlot shows by
			// hiding the slot.
			return id <= 0 ?
				null :
				GameMB.VillagersService.GetVillager(id).GetRole<Rendania.Characters.Villagers.Hauler>();
		}

		private void OnGridButtonClicked() => SwitchSlots(true);

		private void OnListButtonClicked() => SwitchSlots(false);

		private void SwitchSlots(bool isGrid)
		{
			// The preference is saved first, because GetCurrentSlots reads it when the storage
			// slots are next refilled.
			GameMB.StoragePrefsService.SetUsingGrid(isGrid);
			UpdateParents(isGrid);
			UpdateButtons(isGrid);
			UpdateProductionSlots();
		}

		private void UpdateParents(bool isGrid)
		{
			gridSlotsParent.SetActive(isGrid);
			listSlotsParent.SetActive(!isGrid);
		}

		private void UpdateButtons(bool isGrid)
		{
			// The button for the layout that is active is made non-interactable, and only the
			// other layout's button can be clicked.
			gridButton.interactable = !isGrid;
			listButton.interactable = isGrid;
		}

		/// ----

		protected override void EditorSetUp()
		{
			base.EditorSetUp();

			this.EnsureComponent(ref searchBar, "Content/Storage/SearchBar");
			EnsureComponent(listSlotsParent, out listSlotsParent, "Content/Storage/Scroll");
			EnsureComponent(gridSlotsParent, out gridSlotsParent, "Content/Storage/SimpleScroll");
			this.EnsureComponent(ref gridButton, "Content/Storage/Buttons/Grid");
			this.EnsureComponent(ref listButton, "Content/Storage/Buttons/List");
			this.EnsureArray(ref productionSlots);
			this.EnsureArray(ref storageSlots, "Content/Storage/Scroll");
			this.EnsureArray(ref gridStorageSlots, "Content/Storage/SimpleScroll");
			this.EnsureArray(ref storageSlots, "Content/Storage/Scroll");
		}
	}
}
