// Stand-in for 2D Toolkit (tk2d): sprites and text meshes keep what is set on them (sprite name, text, color, sorting
// order) and draw through a Renderer on their object (made when they wake; `show` skips them while it is disabled);
// tk2dUIProgressBar keeps its value; the demo follow camera follows its target; tk2dTileMap reads a plain text map,
// in this form:
//
// A map is src/Resources/Maps/map/<name>.map (Resources.Load("Maps/map/<name>") gives a template object carrying a
// tk2dTileMap read from it). Lines:
//   // comment                         ignored, as are blank lines
//   tile <c> <sprite> [int=<n>] [prefab=<name>]
//                                      legend: the character c stands for a tile of the sprite named <sprite>, whose
//                                      TileInfo.intVal is n (0 if not given) and which puts an instance of
//                                      Resources `Maps/obj/<name>` (a .prefab) on the cell. A file's tile line adds
//                                      to the built-in legend or replaces a built-in character.
//   layer <name>                       starts a layer's grid; the layers are numbered in file order. The game's maps
//                                      have four: 0 ground, 1 objects, 2 walls, 3 named `start`.
//   <grid row>                         one character a cell; '.' (or a space) is no tile (GetTile gives -1). A row
//                                      cannot begin with `tile `, `layer ` or `//`.
// Built-in legend: g tile (ground), # wall, S tile_start, 1..9 tile_c1..tile_c9 (int 1..9), 0 tile_c10 (int 10).
// Object tiles (bushes, sp, boxes, ...) are a map's own tile lines, e.g. `tile a bush_1 int=1 prefab=bush` (intVal is
// the bush group, 1 and up; 0 means no bush).
// Every layer has the same number of rows (the map's height); the width is the longest row (short rows end with
// no tile). The first row is the top of the map: row r is y = height-1-r, its first character x = 0. The map is
// isometric and staggered like the game's (MapManager.GetTileCenterPos): cell (x, y) lies at
// (0.82 x + (y odd ? 0.41 : 0), 0.3 y), so odd rows sit half a tile to the right. MapManager's path grid takes
// width + height/2 < 128 and width < 64; ComUnit skips units on tile (0, 0), so keep that cell a wall.
// A prefab tile's instance is made when the map is instantiated (not on the template): a child of the map named
// `<prefab> <n>` (n counts that prefab's instances from 0, in layer, then y from the bottom, then x order) at the
// cell's origin (ObjBase.Start adds MapManager.m_fTileAdjY). GetTilePrefabsListItem gives them in that order. The
// prefab must list the map object's game component (e.g. Maps/obj/bush.prefab: Bush_obj).
//
// Example (3 x 3, one bush of group 1, a start tile, walls around; a real map is bigger):
//   tile a bush_1 int=1 prefab=bush
//   layer ground
//   ggg
//   ggg
//   ggg
//   layer objects
//   ...
//   .a.
//   ...
//   layer walls
//   ###
//   #.#
//   ###
//   layer start
//   ...
//   .S.
//   ...
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class tk2dFontData : MonoBehaviour { }

public class tk2dBaseSprite : MonoBehaviour
{
    public Color color = Color.white;
    public int SortingOrder;
    string m_strSpriteName;

    public string spriteName { get { return m_strSpriteName; } }
    public void SetSprite(string name) { m_strSpriteName = name; }
    void Awake() { GetComponent<Renderer>(); }    // it draws through the Renderer on its object

    internal bool IsShown() { return enabled && !GetComponents<Renderer>().Any(r => !r.enabled); }
    internal override string Describe() { return IsShown() && m_strSpriteName != null ? m_strSpriteName : null; }
}

public class tk2dSprite : tk2dBaseSprite { }
public class tk2dClippedSprite : tk2dBaseSprite { }

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;
    public int SortingOrder;
    void Awake() { GetComponent<Renderer>(); }
    internal override string Describe()
    {
        return enabled && !GetComponents<Renderer>().Any(r => !r.enabled) && !string.IsNullOrEmpty(text) ? text : null;
    }
}

public class tk2dUIProgressBar : MonoBehaviour
{
    float m_fValue;
    tk2dClippedSprite m_pBar;

    public float Value { get { return m_fValue; } set { m_fValue = Mathf.Clamp01(value); } }
    // The bar's sprite: the child "clippedSpriteBar" unless one was set.
    public tk2dClippedSprite clippedSpriteBar
    {
        get { if (!m_pBar) m_pBar = transform.Find("clippedSpriteBar").GetComponent<tk2dClippedSprite>(); return m_pBar; }
        set { m_pBar = value; }
    }
    internal override string Describe() { return m_fValue.ToString("0.00"); }
}

// Moves its object (the camera) onto the target's x, y each frame.
public class tk2dTileMapDemoFollowCam : MonoBehaviour
{
    public Transform target;
    void LateUpdate()
    {
        if (!target) return;
        Vector3 kPos = target.position;
        transform.position = new Vector3(kPos.x, kPos.y, transform.position.z);
    }
}

public class tk2dSpriteCollectionData
{
    internal readonly List<string> m_kNames = new List<string>();
    public int GetSpriteIdByName(string name) { return m_kNames.IndexOf(name); }
}

public class tk2dTileMapData
{
    public tk2dRuntime.TileMap.LayerInfo[] Layers;
}

namespace tk2dRuntime.TileMap
{
    public class LayerInfo { public string name; }
    public class TileInfo { public int intVal; }
}

public class tk2dTileMap : MonoBehaviour
{
    internal const float TILE_WIDTH = 0.82f, TILE_HEIGHT = 0.3f;   // MapManager's partition sizes

    // A prefab tile's cell; its instance is made when the map is instantiated.
    internal class PrefabCell { internal int x, y, layer, tileId; internal string prefab; }

    public int width, height;
    tk2dTileMapData m_pData = new tk2dTileMapData { Layers = new tk2dRuntime.TileMap.LayerInfo[0] };
    tk2dSpriteCollectionData m_pSprites = new tk2dSpriteCollectionData();
    string m_strMapName;
    int[][] m_kTiles = new int[0][];                                 // per layer, x + y * width
    List<tk2dRuntime.TileMap.TileInfo> m_kTileInfos = new List<tk2dRuntime.TileMap.TileInfo>();
    List<PrefabCell> m_kPrefabCells = new List<PrefabCell>();
    List<GameObject> m_kInstances = new List<GameObject>();

    public tk2dTileMapData data { get { return m_pData; } }
    public tk2dSpriteCollectionData SpriteCollectionInst { get { return m_pSprites; } }

    public int GetTile(int x, int y, int layer)
    {
        if (layer < 0 || layer >= m_kTiles.Length || x < 0 || y < 0 || x >= width || y >= height) return -1;
        return m_kTiles[layer][x + y * width];
    }

    // A blank TileInfo (intVal 0) for an id the map lacks.
    public tk2dRuntime.TileMap.TileInfo GetTileInfoForTileId(int tileId)
    {
        return tileId >= 0 && tileId < m_kTileInfos.Count ? m_kTileInfos[tileId] : new tk2dRuntime.TileMap.TileInfo();
    }

    public int GetTilePrefabsListCount() { return m_kPrefabCells.Count; }
    public void GetTilePrefabsListItem(int index, ref int x, ref int y, ref int layer, ref GameObject instance)
    {
        PrefabCell pCell = m_kPrefabCells[index];
        x = pCell.x; y = pCell.y; layer = pCell.layer;
        instance = index < m_kInstances.Count ? m_kInstances[index] : null;
    }
    // The form Warp_obj calls: number is the cell's tile id.
    public void GetTilePrefabsListItem(int index, ref int number, ref int x, ref int y, ref int layer, ref GameObject instance)
    {
        number = m_kPrefabCells[index].tileId;
        GetTilePrefabsListItem(index, ref x, ref y, ref layer, ref instance);
    }

    // An instantiated map makes its prefab tiles' instances (a copy of a built map has them already).
    void Awake()
    {
        if (m_kInstances.Count > 0) return;
        Dictionary<string, int> kCounts = new Dictionary<string, int>();
        foreach (PrefabCell pCell in m_kPrefabCells)
        {
            int n;
            kCounts.TryGetValue(pCell.prefab, out n);
            kCounts[pCell.prefab] = n + 1;
            GameObject pObj = (GameObject)Instantiate(Resources.Load("Maps/obj/" + pCell.prefab));
            pObj.name = pCell.prefab + " " + n;
            pObj.transform.SetParent(transform, false);
            pObj.transform.localPosition = new Vector3(TILE_WIDTH * pCell.x + (pCell.y % 2 != 0 ? TILE_WIDTH / 2 : 0), TILE_HEIGHT * pCell.y, 0);
            m_kInstances.Add(pObj);
        }
    }

    internal override string Describe() { return "map " + m_strMapName + " " + width + "x" + height; }

    // Resources.Load's hook: a `<path>.map` file makes the template a tile map.
    internal static void LoadMapFile(GameObject pTemplate, string strFile)
    {
        if (File.Exists(strFile)) pTemplate.AddComponent<tk2dTileMap>().Read(Path.GetFileNameWithoutExtension(strFile), File.ReadAllLines(strFile));
    }

    static readonly string[] BUILT_IN_LEGEND =
    {
        "g tile", "# wall", "S tile_start", "1 tile_c1 int=1", "2 tile_c2 int=2", "3 tile_c3 int=3", "4 tile_c4 int=4",
        "5 tile_c5 int=5", "6 tile_c6 int=6", "7 tile_c7 int=7", "8 tile_c8 int=8", "9 tile_c9 int=9", "0 tile_c10 int=10"
    };

    internal void Read(string strName, string[] kLines)
    {
        m_strMapName = strName;
        Dictionary<char, int> kLegend = new Dictionary<char, int>();
        List<string> kPrefabs = new List<string>();
        List<string> kLayerNames = new List<string>();
        List<List<string>> kGrids = new List<List<string>>();

        Action<string, string> pAddTile = (strLine, strWhere) =>
        {
            string[] kParts = strLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (kParts.Length < 2 || kParts[0].Length != 1 || kParts[0] == ".") throw new FormatException(strWhere + ": a tile line is `tile <char> <sprite> [int=<n>] [prefab=<name>]`");
            tk2dRuntime.TileMap.TileInfo pInfo = new tk2dRuntime.TileMap.TileInfo();
            string strPrefab = null;
            foreach (string strOption in kParts.Skip(2))
            {
                if (strOption.StartsWith("int=")) pInfo.intVal = int.Parse(strOption.Substring(4));
                else if (strOption.StartsWith("prefab=")) strPrefab = strOption.Substring(7);
                else throw new FormatException(strWhere + ": unknown tile option " + strOption);
            }
            int iId;
            if (!kLegend.TryGetValue(kParts[0][0], out iId))
            {
                iId = m_kTileInfos.Count;
                kLegend[kParts[0][0]] = iId;
                m_pSprites.m_kNames.Add(null);
                m_kTileInfos.Add(null);
                kPrefabs.Add(null);
            }
            m_pSprites.m_kNames[iId] = kParts[1];
            m_kTileInfos[iId] = pInfo;
            kPrefabs[iId] = strPrefab;
        };

        foreach (string strLegend in BUILT_IN_LEGEND) pAddTile(strLegend, "built-in legend");
        for (int i = 0; i < kLines.Length; i++)
        {
            string strLine = kLines[i].TrimEnd('\r', ' ', '\t');
            string strWhere = strName + ".map line " + (i + 1);
            if (strLine.Length == 0 || strLine.StartsWith("//")) continue;
            if (strLine.StartsWith("tile ")) pAddTile(strLine.Substring(5), strWhere);
            else if (strLine.StartsWith("layer "))
            {
                kLayerNames.Add(strLine.Substring(6).Trim());
                kGrids.Add(new List<string>());
            }
            else if (kGrids.Count == 0) throw new FormatException(strWhere + ": a grid row before any `layer` line");
            else kGrids[kGrids.Count - 1].Add(strLine);
        }

        height = kGrids.Count == 0 ? 0 : kGrids[0].Count;
        width = kGrids.Count == 0 ? 0 : kGrids.Max(g => g.Count == 0 ? 0 : g.Max(r => r.Length));
        m_pData = new tk2dTileMapData { Layers = kLayerNames.Select(n => new tk2dRuntime.TileMap.LayerInfo { name = n }).ToArray() };
        m_kTiles = new int[kGrids.Count][];
        for (int iLayer = 0; iLayer < kGrids.Count; iLayer++)
        {
            if (kGrids[iLayer].Count != height) throw new FormatException(strName + ".map: layer " + kLayerNames[iLayer] + " has " + kGrids[iLayer].Count + " rows, layer " + kLayerNames[0] + " " + height);
            int[] kTiles = m_kTiles[iLayer] = Enumerable.Repeat(-1, width * height).ToArray();
            for (int y = 0; y < height; y++)
            {
                string strRow = kGrids[iLayer][height - 1 - y];
                for (int x = 0; x < strRow.Length; x++)
                {
                    char c = strRow[x];
                    if (c == '.' || c == ' ') continue;
                    int iId;
                    if (!kLegend.TryGetValue(c, out iId)) throw new FormatException(strName + ".map: layer " + kLayerNames[iLayer] + " uses '" + c + "', which no tile line gives");
                    kTiles[x + y * width] = iId;
                }
            }
        }
        for (int iLayer = 0; iLayer < kGrids.Count; iLayer++)
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int iId = m_kTiles[iLayer][x + y * width];
                    if (iId >= 0 && kPrefabs[iId] != null)
                        m_kPrefabCells.Add(new PrefabCell { x = x, y = y, layer = iLayer, tileId = iId, prefab = kPrefabs[iId] });
                }
    }
}
