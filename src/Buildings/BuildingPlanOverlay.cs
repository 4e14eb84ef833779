/*
 * Base class for overlays that tint the map fields under a building being placed. SetUp stores the
 * building and subscribes UpdateHighlight to every update tick. Each tick runs the subclass
 * OnUpdate, clears last frame's rectangle and marks the current footprint rectangle. When the
 * building can be placed, its fields stay unmarked; otherwise each field shows the available or
 * the blocked color. Hide clears all fields, calls OnHide, and drops the subscription and the
 * building. Disabling the component while shown does the same.
 */
using System;
using Rendania.Model;
using Rendania.View;
using UniRx;
using UnityEngine;

namespace Rendania.Buildings
{
  public abstract class BuildingPlanOverlay : GameMB
  {
    [SerializeField] private Color blockedColor = Color.red;
    [SerializeField] private Color availableColor = Color.green;

    private Building building;
    private RectInt lastFrameRect;
    /// <summary>
    /// The per-tick subscription, which is null while hidden. It is also tied to this component's
    /// lifetime.
    /// </summary>
    private IDisposable routine;

    protected Vector2Int Field => building.Field;
    protected Vector2Int Size => building.Size;

    protected void SetUp(Building building)
    {
      this.building = building;
      // Disposing the previous subscription keeps a repeated SetUp from stacking a second
      // per-frame update.
      routine?.Dispose();
      routine = RXService
        .EveryUpdate()
        .Subscribe(UpdateHighlight)
        .AddTo(this);
      // Called directly so the highlight shows before the first tick arrives.
      UpdateHighlight();
    }

    private void UpdateHighlight(long delta = 0)
    {
      OnUpdate();
      // Clearing comes before marking, so fields shared by both rectangles end up with this
      // frame's marks. The first time, the default empty rect clears nothing.
      HideLastFrameTiles(lastFrameRect);
      ShowCurrentFrameTiles(new RectInt(building.Field, building.Size));
    }

    protected virtual void OnUpdate() { }

    private void ShowCurrentFrameTiles(RectInt rect)
    {
      // Placement is tested once per frame for the whole rectangle, and the rectangle is stored
      // for clearing on the next frame.
      HighlightBuildingFields(rect, ConstructionService.CanPlaceOnGrid(building));
      lastFrameRect = rect;
    }

    private void HighlightBuildingFields(RectInt rect, bool canBePlaced)
    {
      for (var x = rect.x; x < rect.x + rect.width; x++)
      {
        for (var y = rect.y; y < rect.y + rect.height; y++)
        {
          HighlightField(x, y, IsAvailable(x, y), canBePlaced);
        }
      }
    }

    private void HideLastFrameTiles(RectInt rect)
    {
      for (var x = rect.x; x < rect.x + rect.width; x++)
      {
        for (var y = rect.y; y < rect.y + rect.height; y++)
        {
          ValidateLastFrameTile(x, y);
        }
      }
    }

    private void ValidateLastFrameTile(int x, int y)
    {
      GetField(x, y).UnMark();
      HideLastFrameTile(x, y);
    }

    protected abstract void HideLastFrameTile(int x, int y);

    private void HighlightField(int x, int y, bool isAvailable, bool canBuildingBePlaced)
    {
      if (canBuildingBePlaced)
      {
        GetField(x, y).UnMark();
        return;
      }

      // The second argument is true only for blocked fields.
      GetField(x, y).Mark(isAvailable ? availableColor : blockedColor, !isAvailable);
    }

    protected bool IsAvailable(int x, int y) => ConstructionService.IsFieldAvailable(building, x, y);

    protected Field GetField(int x, int y) => MapService.Fields.Get(x, y);

    /// <summary>
    /// True for x from 1 to width-1 and y from 1 to height-1.
    /// </summary>
    protected bool IsInsideGraph(int x, int y) =>
      x > 0 && x < MapService.Fields.width && y > 0 && y < MapService.Fields.height;

    public void Hide()
    {
      HideAllTiles();
      OnHide();
      routine?.Dispose();
      routine = null;
      building = null;
    }

    private void HideAllTiles()
    {
      // With the game inactive, no map fields are touched.
      if (!IsGameActive)
      {
        return;
      }

      foreach (Field field in MapService.Fields.objects)
      {
        field.UnMark();
      }
    }

    private void OnDisable()
    {
      if (!IsGameActive)
      {
        return;
      }

      // Hides only when the overlay is currently shown.
      if (routine != null)
      {
        Hide();
      }
    }

    protected virtual void OnHide() { }
  }
}
