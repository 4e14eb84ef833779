/*
 * Builds one mesh covering all roads, with a flat quad per road tile at a fixed height. Each quad
 * is enlarged by sizeOffset on every side, and its UVs are taken from a tile sheet according to
 * neighbouring roads. The road list is copied at game ready and kept current through road finished
 * and removed events. Each change requests a rebuild that waits one yield, so changes that land
 * before it runs share a single rebuild. A rebuild fills vertices, triangles and UVs in that
 * order, then replaces the filter's mesh.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Assertions;
using UnityEngine.UI;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.View.Utils;
using UniRx;

namespace Rendania.Controller.Roads {

public class RoadsGenerator : GameMB {

    /// <summary>
    /// height lifts the quads above ground. sizeOffset widens each quad on every side, in world
    /// units.
    /// </summary>
    [SerializeField] float        height          = 0.01f;
    [SerializeField] float        sizeOffset;
    [SerializeField] MeshFilter   meshFilter;
    /// <summary>
    /// When true, any road counts as a neighbour for tile selection. When false, Road.HasSameRoad
    /// decides.
    /// </summary>
    [SerializeField] bool         mergeDiffrentTypes = true;

    [Header("Texture Settings")]
    public float sheetWidth;
    public float sheetHeight;
    public float uvOffset;

    /// <summary>
    /// The size, in tiles, of each road model's block on the sheet. GetSheetOffset scales
    /// texturePosition by these values.
    /// </summary>
    public int sheetWidthElements = 5;
    public int sheetHeightElements = 3;

    TileMapEdgesGenerator edgesGenerator = new TileMapEdgesGenerator();

    Vector3[]              vertices;
    Vector2[]              uvs;
    int[]                  triangles;
    Mesh                   mesh;
    bool                   isDirty;
    List<Road>             roads;

    void Start() {
        CallWhenGameReady(SetUp);
    }

    void SetUp() {
        roads = BuildingsService.Roads.Values.ToList();
        GameBlackboardService.RoadFinished.Subscribe(OnRoadFinished).AddTo(this);
        GameBlackboardService.RoadRemoved.Subscribe(OnRoadRemoved).AddTo(this);

        // With no roads, no mesh is built at setup.
        if ( roads.Count > 0 ) {
            RegenerateAsync().Forget();
        }
    }

    void OnRoadFinished(Road road) {
        if ( DebugModes.Assertions ) {
            Assert.IsFalse(roads.Contains(road));
        }
        roads.Add(road);
        RegenerateAsync().Forget();
    }

    void OnRoadRemoved(Road road) {
        if ( DebugModes.Assertions ) {
            Assert.IsTrue(roads.Contains(road));
        }
        roads.Remove(road);
        RegenerateAsync().Forget();
    }

    async UniTaskVoid RegenerateAsync() {
        // A pending rebuild already covers this change, because it reads the road list only after
        // the yield.
        if ( isDirty ) {
            return;
        }
        isDirty = true;
        await Tasks.Yield(GetDestroyToken());
        Regenerate();
        isDirty = false;
    }

    void Regenerate() {
        CreateVertices();
        CreateTriangles();
        CreateUV();
        CreateMesh();
    }

    void CreateVertices() {
        // Four vertices per road in the order (x,z), (x+1,z), (x,z+1), (x+1,z+1), each pushed out
        // by sizeOffset. For example, a road at (2,5) with sizeOffset 0.05 spans 1.95 to 3.05 on x
        // and 4.95 to 6.05 on z.
        vertices = new Vector3[roads.Count * 4];

        for ( int i = 0, v = 0; i < roads.Count; i++ ) {
            float x = roads[i].Field.x;
            float z = roads[i].Field.y;

            // Corner vertices
            vertices[v++] = new Vector3(x - sizeOffset, height, z - sizeOffset);
            vertices[v++] = new Vector3(x + 1 + sizeOffset, height, z - sizeOffset);
            vertices[v++] = new Vector3(x - sizeOffset, height, z + 1 + sizeOffset);
            vertices[v++] = new Vector3(x + 1 + sizeOffset, height, z + 1 + sizeOffset);
        }
    }

    void CreateTriangles() {
        // Two triangles per quad, 0-3-1 and 0-2-3. Both wind clockwise seen from above, which
        // Unity treats as the front face, so the road faces up.
        triangles = new int[roads.Count * 2 * 3];

        for ( int i = 0, t = 0; i < roads.Count; i++ ) {
            int start_vertex = i * 4;

            triangles[t++] = start_vertex;
            triangles[t++] = start_vertex + 3;
            triangles[t++] = start_vertex + 1;

            triangles[t++] = start_vertex;
            triangles[t++] = start_vertex + 2;
            triangles[t++] = start_vertex + 3;
        }
    }

    void CreateUV() {
        // UVs are indexed like the vertices, so each road's four UV corners sit at k to k+3 in the
        // same corner order.
        uvs = new Vector2[vertices.Length];

        for ( int i = 0, k = 0; i < roads.Count; i++, k += 4 ) {
            TileMapEdgesGenerator.TileTextureData dataTmp
                = edgesGenerator.GetDataFor(roads[i].Field, GetRoadCheck(roads[i]), GetSheetOffset(roads[i].model));

            uvs[k] = new Vector2(dataTmp.x       / sheetWidth - uvOffset, dataTmp.y       / sheetHeight - uvOffset); //0
            uvs[k + 1] = new Vector2((dataTmp.x + 1) / sheetWidth + uvOffset, dataTmp.y       / sheetHeight - uvOffset); //1
            uvs[k + 2] = new Vector2(dataTmp.x       / sheetWidth - uvOffset, (dataTmp.y + 1) / sheetHeight + uvOffset); //2
            uvs[k + 3] = new Vector2((dataTmp.x + 1) / sheetWidth + uvOffset, (dataTmp.y + 1) / sheetHeight + uvOffset); //3

            //uv rotations based on rotare amount
            for ( int rotare = 0; rotare < dataTmp.rotation; rotare++ ) {
                var tmpUVCorner = uvs[k + 3];
                uvs[k + 3] = uvs[k + 2];
                uvs[k + 2] = uvs[k];
                uvs[k]     = uvs[k + 1];
                uvs[k + 1] = tmpUVCorner;
            }
        }
    }

    Vector2Int GetSheetOffset(RoadModel model) {
        // For example, texturePosition (1,2) with the default 5 by 3 elements gives a sheet offset
        // of (5,6).
        return new Vector2Int(model.texturePosition.x * sheetWidthElements, model.texturePosition.y * sheetHeightElements);
    }

    System.Func<int ,int, bool> GetRoadCheck(Road road) {
        if ( mergeDiffrentTypes ) {
            return RoadsService.HasRoad;
        } else  {
            return road.HasSameRoad;
        }
    }

    void CreateMesh() {
        mesh          = new Mesh();
        // Vertices are assigned before triangles because Unity checks triangle indices against the
        // current vertex count.
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv        = uvs;
        mesh.RecalculateNormals();
        meshFilter.mesh = mesh;
    }

}

}
