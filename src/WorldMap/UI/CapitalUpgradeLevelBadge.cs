/*
 * Places and labels a level marker in the capital upgrade popup's scroll content. The popup calls
 * SetUp with the level index, the row count of every level and the shared layout. The badge
 * derives its vertical offset from those, writes either a required-level text or a demo-lock text,
 * and shows itself only for levels above the player's current level. After that, each unlocked
 * upgrade rewrites just the text.
 */
using System;
using UniRx;
using UnityEngine;
using TMPro;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
	public class CapitalUpgradeLevelBadge : WorldMB
	{
		[SerializeField]
		private RectTransform rect;
		[SerializeField]
		private TMP_Text levelText;

		public int level;
		private CapitalUpgradePopup.Layout layout;
		private int[] levelsAmounts;


		private void Start()
		{
			PrepareForEvents();
		}

		private void PrepareForEvents()
		{
			WorldBlackboardService.CapitalUpgradeUnlocked.WhenActive(this).Subscribe(Refresh).AddTo(this);
		}

		public void SetUp(int level, int[] levelsAmounts, CapitalUpgradePopup.Layout layout)
		{
			this.level = level;
			this.levelsAmounts = levelsAmounts;
			this.layout = layout;
			SetUpPosition();
			SetUpText();
			SetAsLast();
			// Visibility is decided only here, because the unlock event refreshes the text alone,
			// so a badge stays shown or hidden until SetUp runs again.
			SetActive(ShouldBeActive(level));
		}

		private bool ShouldBeActive(int level) => level > MetaStateService.Level.level;

		private void Refresh()
		{
			SetUpText();
		}

		private void SetUpPosition()
		{
			rect.anchoredPosition = CalculatePositon();
		}

		private void SetUpText()
		{
			levelText.text = GetLevelText();
		}

		private string GetLevelText()
		{
			if (Build.isDemo && IsLockedInDemo())
			{
				return GetDemoText();
			}
			
			return GetText("WorldUI_CapitalPanel_RequredLevel", level);
		}

		private string GetDemoText()
			=> GetText(Texts.LockedInDemo);

		private bool IsLockedInDemo()
			=> level > IronmanService.MetaConfig.maxDemoLevel;

		private Vector2 CalculatePositon()
		{
			// Example with the default layout and levelsAmounts [1,2,…]: level 2 gives 160 +
			// (1+2)*160 + 2*20 = 680.
			return new Vector2(0, layout.lowerPadding + SumPreviousLevels(level) + level * layout.levelSpacing);
		}

		private float SumPreviousLevels(int requiredLevel)
		{
			float result = 0;

			for (int i = 0; i < requiredLevel; i++)
			{
				result += levelsAmounts[i] * layout.spacing;
			}

			return result;
		}

		private void EditorSetUp()
		{
			this.EnsureComponent(rect, out rect);
			this.EnsureComponent(levelText, out levelText, "Content/LevelText");
		}
	}
}
