/*
 * Holds Inspector-editable settings only: a JSON text asset, tree prefabs, scale and X/Z offset
 * bounds, and two integer ranges; no methods read them.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using System;

namespace Rendania
{
  public class MenuWorldGenerator : MonoBehaviour
  {
    [Header("Refs")]
    [SerializeField] private TextAsset mapJson;
    [SerializeField] private GameObject[] treesPrefabs;

    [Header("Trees randomization")]
    [SerializeField] private float minScale = 0.9f;
    [SerializeField] private float maxScale = 1.1f;

    /// <summary>
    /// Each min/max pair defaults to a symmetric span of -0.1 to 0.1.
    /// </summary>
    [SerializeField] private float minXPos = -0.1f;
    [SerializeField] private float maxXPos = 0.1f;
    [SerializeField] private float minZPos = -0.1f;
    [SerializeField] private float maxZPos = 0.1f;

    [Header("Range")]
    [SerializeField] private Vector2Int xRange = new Vector2Int(25, 75);
    [SerializeField] private Vector2Int yRange = new Vector2Int(25, 75);
  }
}
