/*
 * In sealed biomes, this places a completed guidepost building in each newly revealed glade until
 * a seal building exists. It prefers a random empty field whose eight surrounding fields are also
 * empty. Failing that, it uses any random empty field, and if there is none, nothing is spawned.
 * Here "empty" means free on the map, of Sand type, and without ore.
 */
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Buildings
{
public class SealGuidepostController : GameMB
{
    [SerializeField]
    private BuildingModel guidepost;
    
    private void Start()
    {
        CallWhenGameReady(SetUp);
    }

    private void SetUp()
    {
        if(!GameSealService.IsSealedBiome())
            return;
        
        PrepareForEvents();
    }

    private void PrepareForEvents()
    {
        // Reacts one frame after the reveal rather than in the same frame.
        GladesService.OnGladeRevealed
            .DelayFrame(1)
            .Subscribe(OnGladeRevealed)
            .AddTo(this);
    }

    private void OnGladeRevealed(GladeState glade)
    {
        if (IsSealDiscovered())
            return;
        
        SpawnGuidepost(GetFieldForGuidepost(glade));
    }

    private bool IsSealDiscovered()
    {
        return BuildingsService.Seals.Count > 0;
    }

    private void SpawnGuidepost(Vector2Int field)
    {
        // Vector2IntNone marks that no suitable field was found.
        if(field == Constants.Vector2IntNone)
            return;
        
        // The guidepost is created already completed, with rotation 0.
        new BuildingCreator().CreateCompletedBuilding(guidepost, field, 0);
    }

    private Vector2Int GetFieldForGuidepost(GladeState glade)
    {
        var field = GetBestFieldForGuidepost(glade);
        if (field == Constants.Vector2IntNone)
        {
            field = GetAnyFieldForGuidepost(glade);
        }

        return field;
    }

    private Vector2Int GetBestFieldForGuidepost(GladeState glade)
    {
        // Fields are tried in shuffled order, so the spot varies between glades and games.
        foreach (var field in glade.fields.ShuffleToNew())
        {
            if(IsFieldBest(field))
                return field;
        }
        
        return Constants.Vector2IntNone;
    }

    private bool IsFieldBest(Vector2Int field)
    {
        if(!IsFieldEmpty(field))
            return false;
        
        // Neighbours are checked through the map, so a neighbour outside the glade still counts
        // and can rule the field out.
        foreach (var dir in Constants.DirectionsWithDiagonal)
        {
            if(!IsFieldEmpty(field + dir))
                return false;
        }

        return true;
    }
    
    private Vector2Int GetAnyFieldForGuidepost(GladeState glade)
    {
        foreach (var field in glade.fields.ShuffleToNew())
        {
            if(IsFieldEmpty(field))
                return field;
        }
        
        return Constants.Vector2IntNone;
    }

    private bool IsFieldEmpty(Vector2Int field)
    {
        return MapService.IsFieldEmpty(field)
            && MapService.GetField(field).Type == FieldType.Sand
            && !OreService.HasOre(field);
    }
}
}
