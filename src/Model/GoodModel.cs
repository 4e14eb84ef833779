/*
 * Defines a good asset and builds its tooltip text. The text joins the localized description key
 * with a list of buildings that produce the good and a list of institutions that consume it, both
 * taken from StaticRecipesService. While a game is active, each building name is wrapped in a
 * color tag that depends on whether it is unlocked or already built. The TextMeshPro sprite tags
 * use the lowercased asset name.
 */
using Rendania.Buildings;
using System.Text;
using UnityEngine;

namespace Rendania.Model {
	[CreateAssetMenu(menuName = "Good")]
	public class GoodModel : SO, IPreviewableModel, IModel {

		private const string LEFT_VERTICAL_GROUP = "Split/Left";
		private const string STATS_BOX_GROUP = "Split/Left/Stats";
		private const string GENERAL_SETTINGS_VERTICAL_GROUP = "Split/Left/General Settings/Split/Right";

		public Sprite icon;
		public GameObject prefab;
		public GoodsPile pilePrefab;
		public GoodCategoryModel category;
		public ModelTag[] tags;
		public string consoleId;

		public LocaText displayName;
		[SerializeField]
		LocaText description;

		public bool isActive = true;
		public bool isOnHUD = true;
		public bool showStorageAmount = true;

#pragma warning disable CS0108 // Hides inherited member; missing new keyword
		public int order;
#pragma warning restore CS0108 // Hides inherited member; missing new keyword

		public bool eatable;
		public float eatingFullness = 1f;

		public bool canBeBurned;
		public float burningTime = 1f;

		public float tradingSellValue = 1f;

		public float tradingBuyValue = 1.5f;

		public bool skipOnExport;

		/// <summary>
		/// Reading gives Name, and assigning calls Rename.
		/// </summary>
		string NewName {
			get => Name;
			set => Rename(value);
		}


		Sprite IPreviewableModel.Icon => icon;
		bool IModel.IsActive => isActive;
		public string Description => GetFullDescription();
		public string SimpleDescription => GetSimpleDescription();
		bool NonActive => !isActive;

		public string GetNameWithIcon() {
			// The sprite tag needs a sprite named after the lowercased Name, followed by the
			// localized display name.
			return "<sprite name=\"" + Name.ToLowerInvariant() + "\"> " + displayName.Text;
		}

		/// <summary>
		/// Full and simple descriptions differ only in the sources list: the full one puts each
		/// source on its own line with a grade icon.
		/// </summary>
		string GetFullDescription() {
			return GetText(
				description.key,
				GetStaticSourcesList(true),
				GetStaticSinksList()
			);
		}

		string GetSimpleDescription() {
			return GetText(
				description.key,
				GetStaticSourcesList(false),
				GetStaticSinksList()
			);
		}

		public string GetStaticSourcesList(bool withGrade) {
			var sb = new StringBuilder();
			var sources = StaticRecipesService.GetSourcesFor(Name);
			// k counts only visible entries, so the first shown entry is treated as first even
			// when earlier ones are hidden: with hidden, A, B the result is "A, B" with no leading
			// separator.
			for (int i = 0, k = 0; i < sources.Count; i++) {
				if (!sources[i].hideAsSource) {
					if (withGrade) {
						AppendNameWithGrade(sb, sources[i], ++k == 1);
					} else {
						AppendName(sb, sources[i], ++k == 1);
					}
				}
			}

			if (ShouldUsePeriods()) {
				sb.Append('.');
			}
			return sb.ToString();
		}

		string GetStaticSinksList() {
			var sb = new StringBuilder();
			var sinks = StaticRecipesService.GetInstitutionsSinksFor(Name);
			for (int i = 0, k = 0; i < sinks.Count; i++) {
				// Sinks are filtered by the same hideAsSource flag as sources.
				if (!sinks[i].hideAsSource) {
					AppendName(sb, sinks[i], ++k == 1);
				}
			}

			if (ShouldUsePeriods()) {
				sb.Append('.');
			}
			return sb.ToString();
		}

		/// <summary>
		/// The comma closes the previous line before the line break, so two entries give "\nA,\nB",
		/// each followed by its grade icon.
		/// </summary>
		void AppendNameWithGrade(StringBuilder sb, BuildingModel model, bool isFirst) {
			if (!isFirst) {
				sb.Append(",");
			}
			sb.AppendLine();
			sb.Append(GetNameWithGrade(model));
		}

		void AppendName(StringBuilder sb, BuildingModel model, bool isFirst) {
			if (!isFirst) {
				sb.Append(", ");
			}
			sb.Append(GetName(model));
		}

		string GetNameWithGrade(BuildingModel model) {
			// The name is plain outside an active game or when the building is neither unlocked
			// nor built. Otherwise it is wrapped in a color tag closed by </color>.
			if (!IsGameActive || !IsAvailable(model)) {
				return $"{model.displayName}{model.GetGradeOf(this).GetTMPIcon()}";
			}
			return $"{GetColorTagFor(model)}{model.displayName}{model.GetGradeOf(this).GetTMPIcon()}</color>";
		}

		string GetName(BuildingModel model) {
			if (!IsGameActive || !IsAvailable(model)) {
				return $"{model.displayName}";
			}
			return $"{GetColorTagFor(model)}{model.displayName}</color>";
		}


		bool IsAvailable(BuildingModel model) {
			return GameContentService.IsUnlocked(model) || BuildingsService.HasAny(model);
		}

		/// <summary>
		/// This is reached only for available buildings, so the first tag applies to buildings that
		/// are built but not unlocked, and the second to unlocked ones.
		/// </summary>
		string GetColorTagFor(BuildingModel model) {
			if (!GameContentService.IsUnlocked(model)) {
				return "<color=#EC931E>";
			}
			return "<color=#1EC4EC>";
		}

		public string GetTextIcon() {
			// Unlike GetNameWithIcon, the sprite name is unquoted and no display name follows.
			return "<sprite name=" + Name.ToLowerInvariant() + ">";
		}
	}
}
