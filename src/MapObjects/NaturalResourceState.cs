/*
 * Saved data of one natural resource: its grid field, the model name looked up in settings,
 * remaining charges, status flags and the ids of villagers gathering it.
 */
using static Rendania.Services.Serviceable;
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.MapObjects
{
public class NaturalResourceState
{
    public Vector2Int                position;
    public string                    model;
    public int                       chargesLeft;
    public bool                      isActive        = true;
    public bool                      isMarked        = false;
    public bool                      isAvailable     = false;
    public bool                      isGladeEdge     = false;

    public List<int>                 workers         = new List<int>();

    /// <summary>
    /// Starts at -1 until assigned.
    /// </summary>
    public int                       prefabIndex     = -1;
}
}
