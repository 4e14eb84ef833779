/*
 * Lists each recipe a workshop or institution offers, alongside the best grade of the same product
 * or need that the player already owns. Each slot can then mark the recipe as new, an upgrade or a
 * downgrade. Show first caches the owned building models, which the best-grade lookups read, then
 * fills the slots and activates the panel. A model counts as owned if it is unlocked in game
 * content, or if it is not unlocked but a building of it has been built.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.View.HUD.Construction {

public class BuildButtonTooltipRecipesPanel : GameMB {

    [SerializeField] List<BuildButtonTooltipRecipesPanelSlot> slots;

    /// <summary>
    /// Both lists are rebuilt on each Show of their kind and are null until that first Show.
    /// </summary>
    List<WorkshopModel> ownedWorkshops;
    List<InstitutionModel> ownedInstitutions;

    public void Show(WorkshopModel workshop) {
        CacheOwnedWorkshops();
        SetUpWorkshopSlots(workshop);
        SetActive(true);
    }
    
    public void Show(InstitutionModel instititon) {
        CacheOwnedInstitution();
        SetUpInstitutionSlots(instititon);
        SetActive(true);
    }

    /// <summary>
    /// Takes the unlocked workshop models from settings, plus the models of built workshops that
    /// are not unlocked. The filter keeps the two parts from overlapping, though several built
    /// workshops of one model each add that model again.
    /// </summary>
    void CacheOwnedWorkshops() {
        ownedWorkshops = MB.Settings.workshops
            .Where(GameMB.GameContentService.IsUnlocked)
            .Concat(GameMB.BuildingsService.Workshops.Values
                .Where(w => !GameMB.GameContentService.IsUnlocked(w.model))
                .Select(w => w.model))
            .ToList();
    }

    void CacheOwnedInstitution() {
        ownedInstitutions = MB.Settings.Institutions
            .Where(GameMB.GameContentService.IsUnlocked)
            .Concat(GameMB.BuildingsService.Institutions.Values
                .Where(w => !GameMB.GameContentService.IsUnlocked(w.model))
                .Select(w => w.model))
            .ToList();
    }

    /// <summary>
    /// Fills one slot per recipe of the shown workshop with the produced good's icon, the best
    /// owned grade for that good from any owned workshop, and this recipe's own grade.
    /// </summary>
    void SetUpWorkshopSlots(WorkshopModel workshop) {
        var count = 0;
        foreach (var recipeName in GameMB.RecipesService.GetRecipesFor(workshop.Name)) {
            var recipeConfig = MB.Settings.GetWorkshopRecipe(recipeName);
            var ownedRecipe = GetBestOwnedWorkshopRecipeFor(recipeConfig.producedGood.Name);
            GetOrCreate(slots, count++).SetUp(recipeConfig.producedGood.Icon, ownedRecipe, recipeConfig.grade);
        }

        HideRest(slots, count);
    }

    /// <summary>
    /// Scans every recipe of every owned workshop that produces the named good and keeps the
    /// highest grade level, or returns null when none does. For example, owned levels 1 and 2 give
    /// the level 2 grade, and on equal levels the first one found is kept.
    /// </summary>
    RecipeGradeModel GetBestOwnedWorkshopRecipeFor(string name) {
        RecipeGradeModel grade = null;
        foreach (var workshop in ownedWorkshops) {
            foreach (var recipeName in GameMB.RecipesService.GetRecipesFor(workshop.Name)) {
                var recipeConfig = MB.Settings.GetWorkshopRecipe(recipeName);
                if (recipeConfig.producedGood.Name != name) {
                    continue;
                }

                if (grade == null || recipeConfig.grade.level > grade.level) {
                    grade = recipeConfig.grade;
                }
            }
        }

        return grade;
    }

    /// <summary>
    /// Works like the workshop version but matches by served need and shows the need's icon.
    /// </summary>
    void SetUpInstitutionSlots(InstitutionModel workshop) {
        var count = 0;
        foreach (var recipeName in GameMB.RecipesService.GetRecipesFor(workshop.Name)) {
            var recipeConfig = MB.Settings.GetInstitutionRecipe(recipeName);
            var ownedRecipe = GetBestOwnedInstitutionRecipeFor(recipeConfig.servedNeed.Name);
            GetOrCreate(slots, count++).SetUp(recipeConfig.servedNeed.presentation.GetIcon(), ownedRecipe, recipeConfig.grade);
        }

        HideRest(slots, count);
    }

    /// <summary>
    /// Reads recipes straight from each owned institution model and keeps the highest grade level
    /// for the named need, or returns null when no owned institution serves it.
    /// </summary>
    RecipeGradeModel GetBestOwnedInstitutionRecipeFor(string name) {
        RecipeGradeModel grade = null;
        foreach (var workshop in ownedInstitutions) {
            foreach (var recipeConfig in workshop.recipes) {
                if (recipeConfig.servedNeed.Name != name) {
                    continue;
                }

                if (grade == null || recipeConfig.grade.level > grade.level) {
                    grade = recipeConfig.grade;
                }
            }
        }

        return grade;
    }

    public void Hide() {
        SetActive(false);
    }

    void EditorSetUp() {
        EnsureArray(slots, out slots);
    }

}

}
