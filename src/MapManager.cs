/*
 * Loads minigame tile maps, records their start and checkpoint tiles, and answers tile-coordinate,
 * path-finding and checkpoint queries for the loaded map. The singleton reads the map CSV at
 * construction, and ChoiceMap picks a map name by player count and weight. LoadMap then loads that
 * prefab, caches it by name, and rebuilds the start list, the checkpoint map and an orthogonal
 * walk grid for PathFinderFast. Positions live in three spaces: world units, isometric tile
 * coordinates in which odd rows are shifted half a tile, and orthogonal grid coordinates produced
 * by ConvertIsoToOrthCoord. IsWay and CheckPointCheck read m_pTileMap, which LoadMap does not
 * assign, so it has to be set before they run.
 */
using UnityEngine;
using System.Collections.Generic;
using Algorithms;

/// <summary>
/// 미니게임(맵)에 관련된 것들을 관리하는 클래스이다.
/// *맵 로드, 메모리 캐시(한번로드하고 캐시에 있으면 캐시된 데이터를 사용)
/// *타일 설정(시작지점, 체크포인트)
/// *길찾기
/// *타일정보 가져오기
/// *CheckPoint체크하기
/// </summary>
public class MapManager
{
    //static 변수(멤버변수)
    private static MapManager m_pInst; //MapManager의 인스턴스

    /// <summary>
    /// One row of the map CSV: prefab name, the player counts the map supports, and its selection
    /// weight.
    /// </summary>
    public struct MapData {
        public string m_strName;
        public List<int> m_kUserCountList;
        public int m_iRate;
    }

    //맵키
    private Dictionary<string, GameObject> m_kMapList; //미니게임의 맵(ie, dragon, cartoon, game_of_thrones...)


    public GameObject m_pMap;
    public GameObject m_pMapInst;
    public tk2dTileMap m_pTileMap;
    public User m_pTagger;
    /// <summary>
    /// Tile map layer indexes. m_iWallLayerNum is read by both LoadMap and IsWay, while
    /// m_iStartLayerNum is read only by CheckPointCheck.
    /// </summary>
    public static int m_iWallLayerNum = 2;
    public static int m_iObjLayerNum = 1;
    public static int m_iStartLayerNum = 3;
    /// <summary>
    /// Vertical offset of tile centers in world units, shared by GetTileCenterPos, GetIsoTilePos
    /// and IsoLineFunc.
    /// </summary>
    public static float m_fTileAdjY = 0.185f;

    /// <summary>
    /// Sprite id of the "wall" sprite, which LoadMap takes from the loaded map's sprite collection.
    /// </summary>
    public int m_iWallTileId;
	
    public MapManager()
    {
        m_kMapList = new Dictionary<string, GameObject>();
        m_kCheckPointMap = new Dictionary<int, List<Point>>();
        m_pMapDataList = new List<MapData>();
		LoadMapCsv();
    }

    public static MapManager GetInst() {
        if(m_pInst == null) {
            m_pInst = new MapManager();
        }
        return m_pInst;
    }

    #region 기존 MapManager
    private Algorithms.PathFinderFast m_pPathEngine;
    /// <summary>
    /// A 128 by 128 grid built by LoadMap, holding 0 for wall and 1 for walkable, indexed [Y, X] in
    /// orthogonal coordinates.
    /// </summary>
    private byte[,] m_pPathGrid;
    /// <summary>
    /// Isometric positions of the start tiles, in the row-by-row scan order used by LoadMap.
    /// </summary>
    private List<Vector2> m_kStartPosList = new List<Vector2>();
    private List<int> m_kCheckPointIdList = new List<int>();
    private List<MapData> m_pMapDataList;

    /// <summary>
    /// Maps a checkpoint number (the tile's intVal) to the isometric tiles that carry it.
    /// </summary>
    private Dictionary<int, List<Point>> m_kCheckPointMap;

    public Vector2 GetStartPos(int iSeqId) {
        // iSeqId indexes the scan order, so start 0 is the leftmost start tile in the lowest row;
        // an index past the end of the list throws ArgumentOutOfRangeException.
        return GetTileCenterPos((int)m_kStartPosList[iSeqId].x, (int)m_kStartPosList[iSeqId].y);
    }

    // 튜토리얼(연습) 맵인지
    public bool IsTrainMap() {
        return m_pMap != null && m_pMap.name == "tuto_map";
    }

    public void SetRandomSeed(int iSeed) {
        // Seeds Chemi.Random, which ItemManager draws from. ChoiceMap uses a new System.Random and
        // is not affected by this seed.
        Chemi.Random.InitRandom(iSeed);
    }

    /// <summary>
    /// 맵 읽어들임
    /// </summary>
    private void LoadMapCsv() {
        TextAsset kCsv = (TextAsset)Resources.Load("Csv/map");

        string str = kCsv.text;
        string[] kStrLine = str.Split('\n');
        Dictionary<string, int> kFieldMap = SubUtil.SplitField(kStrLine[0]);

        for(int i = 1; i < kStrLine.Length; i++) {
            string[] kFieldStr = kStrLine[i].Split(';');

            if(kFieldStr.Length == 0 || kFieldStr[0].CompareTo(string.Empty) == 0) {
                continue;
            }
            if(kFieldStr[kFieldStr.Length - 1].EndsWith('\r')) {
                kFieldStr[kFieldStr.Length - 1] = kFieldStr[kFieldStr.Length - 1].Substring(0, kFieldStr[kFieldStr.Length - 1].Length - 1);
            }

            string strName = kFieldStr[kFieldMap["name"]];
            int[] iUserCountList = SubUtil.GetIntArrayStr(kFieldStr[kFieldMap["user_count"]]);
            int iRate = int.Parse(kFieldStr[kFieldMap["rate"]]);
            
            MapData kMapData = new MapData();
            kMapData.m_iRate = iRate;
            kMapData.m_strName = strName;
            kMapData.m_kUserCountList = new List<int>();
            for(int j = 0; j < iUserCountList.Length; j++) {
                kMapData.m_kUserCountList.Add(iUserCountList[j]);
            }

            m_pMapDataList.Add(kMapData);
        }
    }

    /// <summary>
    /// 접속자 유저수에 맞추어서 맵 선정
    /// </summary>
    /// <returns></returns>
    public string ChoiceMap(int iUserCount) {
        List<MapData> kMatchMapList = new List<MapData>();
        foreach(MapData k in m_pMapDataList) {
			// A map is eligible only when it lists the exact player count.
			if(k.m_kUserCountList.Contains(iUserCount)) {
                kMatchMapList.Add(k);
            }
        }

        int iTotalRate = 0;
        foreach(MapData k in kMatchMapList) {
            iTotalRate += k.m_iRate;
        }

        if(iTotalRate >= 1) {
            // Next excludes its upper bound, so the draw falls in 1..total. With rates 3 and 1,
            // draws 1 to 3 pick the first map and a draw of 4 picks the second.
            int iRand = new System.Random().Next(1, iTotalRate+1);
            foreach(MapData k in kMatchMapList) {
                iRand -= k.m_iRate;
                if(iRand <= 0) {
                    return k.m_strName;
                }
            }
        }

        // Reached when no map lists this player count, or when the eligible weights add up to less
        // than 1.
        return "debug_map";
    }

    /// <summary>
    /// 현재 맵의 술래를 설정한다.
    /// </summary>
    /// <param name="pUser"></param>
    public void SetTagger(User pUser) {
        m_pTagger = pUser;
    }

    /// <summary>
    /// 직교 좌표를 아이소메트릭 좌표로 변환한다.
    /// </summary>
    /// <param name="iX"></param>
    /// <param name="iY"></param>
    public Point ConvertOrthToIsoCoord(int iX, int iY) {
        // Inverse of ConvertIsoToOrthCoord. Orthogonal (6, 65) first becomes Y = 1, then X = (6 +
        // 1) / 2 = 3 and Y = 6 - 1 = 5, giving isometric (3, 5).
        iY -= 64;

        int iNewX = (iX + iY) / 2;
        int iNewY = iX - iY;

        return new Point(iNewX, iNewY);
    }

    /// <summary>
    /// 아이소메트릭 좌표를 직교 좌표로 변환한다.
    /// </summary>
    /// <param name="iX"></param>
    /// <param name="iY"></param>
    /// <returns></returns>
    public Point ConvertIsoToOrthCoord(int iX, int iY) {
        // Orthogonal X is iX plus the rounded-up half of iY, and orthogonal Y is iX minus the
        // rounded-down half of iY, plus 64. For example, (3, 5) gives x = -2 + 3 + 64 = 65 and y =
        // 3 + 3 = 6, which is returned as Point(6, 65).
        int x = -(iY / 2);
        int y = (iY / 2) + (iY % 2);

        x += iX + 64;
        y += iX;

        return new Point(y, x);
    }

    /// <summary>
    /// 월드 좌표가 속한 아이소메트릭 타일 좌표 x, y를 구한다.
    /// </summary>
    /// <param name="kPos"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public void GetIsoTilePos(Vector3 kPos, out int x, out int y) {
        float iTileWidth = 0.82f;
        float iTileHeight = 0.3f;

        // Rows sit half a tile height apart, so one full diamond spans two rows, or 0.6 units.
        float iTileIsoHeight = (iTileHeight * 2);

        // Adding half a tile width rounds X to the nearest column, because even-row centers sit at
        // multiples of 0.82.
        float fRatioX = (kPos.x + iTileWidth / 2) / iTileWidth;
        float fRatioY = (kPos.y + 0.08f) / iTileIsoHeight;

        // Equals 0.3 / 0.41, the tile's half height over its half width, which is the slope of a
        // diamond edge.
        float fGradient = 0.73170733f;

        // Example: world (0, 0.185), the center of tile (0, 0), gives ratios 0.5 and about 0.44,
        // which both truncate to 0. The relative offsets are then 0, and no edge test fires.
        x = (int)fRatioX;
        y = (int)fRatioY;
        // The estimate always lands on an even row; the tests below move it into a neighbouring
        // odd row when the point lies outside this diamond.
        y *= 2;

        float fRelY = kPos.y - y*iTileHeight - m_fTileAdjY;
        float fRelX = kPos.x - x*iTileWidth;

        //아래로
        if (fRelY < fGradient * fRelX - iTileHeight)
            y--;
        //위로
        else if (fRelY > -fGradient * fRelX + iTileHeight) {
            // Below the lower-right edge the point moves to the odd row below, and above the
            // upper-right edge to the odd row above. In both cases X stays, because odd rows are
            // shifted half a tile to the right.
            y++;
        }
        else if (fRelY < -fGradient * fRelX - iTileHeight)
        {
            // Past the lower-left edge the point moves to the odd row below, one column to the
            // left.
            y--;
            x--;
        }
        else if (fRelY > fGradient * fRelX + iTileHeight)
        {
            // Past the upper-left edge the point moves to the odd row above, one column to the
            // left.
            y++;
            x--;
        }
    }

    /// <summary>
    /// 범위 값을 구분하여 아이소로 갈 수 있는 루트 식을 작성 
    /// </summary>
    /// <param name="arrow"></param>
    /// <param name="kPos"></param>
    /// <param name="fRange"></param>
    /// <param name="x"></param>
    /// <returns></returns>
    public float IsoLineFuncChar(int arrow, Vector3 kPos,  float fRange, float x) {
        float grad = 0.73170733f;
        // Arrow codes 3, 9, 1 and 7 select four lines with slope ±0.7317 that pass fRange above or
        // below kPos at x = kPos.x. The method returns the Y of the chosen line at x, and any
        // other code returns 0.
        if (arrow == 3)//WEST
            return grad * (x - kPos.x) - fRange + kPos.y;
        else if (arrow == 9)//EAST
            return -grad * (x - kPos.x) + fRange + kPos.y;
        else if (arrow == 1)//SOUTH
            return -grad * (x - kPos.x) - fRange + kPos.y;
        else if (arrow == 7) //NORTH
            return grad * (x - kPos.x) + fRange + kPos.y;

        return 0;
    }

    /// <summary>
    /// 아이소의 타일의 센터 좌표 반환
    /// </summary>
    /// <param name="iTileX"></param>
    /// <param name="iTileY"></param>
    /// <returns></returns>
    public Vector2 GetTileCenterPos(int iTileX, int iTileY)
    {
        float iTileHeight = 0.3f;
        float iTileWidth = 0.82f;
        float adjy = m_fTileAdjY;
        float outsetX = 0;
        // Odd rows are shifted right by half a tile. For example, tile (2, 3) lies at X = 2 × 0.82
        // + 0.41 = 2.05 and Y = 3 × 0.3 + 0.185 = 1.085.
        if (iTileY % 2 != 0)
            outsetX = iTileWidth/2;

        return new Vector2(iTileWidth * iTileX + outsetX, iTileHeight * iTileY + adjy);
    }

    /// <summary>
    /// 식을 통해서 아이소의 타일의 센터 좌표 반환
    /// </summary>
    /// <param name="arrow"></param>
    /// <param name="iTileX"></param>
    /// <param name="iTileY"></param>
    /// <param name="x"></param>
    /// <returns></returns>
    public float IsoLineFunc(int arrow, int iTileX, int iTileY, float x) {
        float grad = 0.73170733f;
        float iTileHeight = 0.3f;
        float iTileWidth = 0.82f;
        float adjy = m_fTileAdjY;

        float outsetX = 0;
        if (iTileY % 2 != 0)
            outsetX = iTileWidth / 2;

        // These are the same four lines as in IsoLineFuncChar, with kPos set to this tile's center
        // and fRange set to the 0.3 tile height. They are the extended edges of the tile's
        // diamond.
        if (arrow == 3)//West
            return grad * (x - iTileX * iTileWidth - outsetX) - iTileHeight + iTileY * iTileHeight + adjy;
        else if (arrow == 9) //East
            return -grad * (x - iTileX * iTileWidth - outsetX) + iTileHeight + iTileY * iTileHeight + adjy;
        else if (arrow == 1)//South
            return -grad * (x - iTileX * iTileWidth - outsetX) - iTileHeight + iTileY * iTileHeight + adjy;
        else if (arrow == 7) //north
            return grad * (x - iTileX * iTileWidth - outsetX) + iTileHeight + iTileY * iTileHeight + adjy;

        return 0;
    }

    /// <summary>
    /// 시작 타일과 끝타일의 위치값으로 최단경유루트 구하기
    /// 노드나 포인트 타입의 리스트 반환
    /// </summary>
    /// <param name="kStart"></param>
    /// <param name="kEnd"></param>
    /// <returns></returns>
    public List<PathFinderNode> FindPath(Point kStart, Point kEnd) {
        
        // Callers pass isometric tiles, but the search runs on the orthogonal grid.
        kStart = ConvertIsoToOrthCoord(kStart.X, kStart.Y);
		kEnd = ConvertIsoToOrthCoord(kEnd.X, kEnd.Y);
        
        // For the same tile the result is a one-node path, with X and Y swapped in the same way as
        // the points handed to the engine.
        if(kStart == kEnd) {
            List<PathFinderNode> kSinglePathList = new List<PathFinderNode>();
            PathFinderNode first = new PathFinderNode();
            first.X = kStart.Y;
            first.Y = kStart.X;
            kSinglePathList.Add(first);
            return kSinglePathList;
        }

        float fTime = Time.realtimeSinceStartup;
        // Points are passed as (Y, X), matching the [Y, X] layout LoadMap used to fill the grid.
        // The engine's nodes are returned without being converted back to isometric coordinates.
        List<PathFinderNode> kPathList = m_pPathEngine.FindPath(new Point(kStart.Y, kStart.X), new Point(kEnd.Y, kEnd.X));
        // A null result means there is no route, and it is returned as null, so callers must check
        // for it.
        if(kPathList == null) {
            MonoBehaviour.print("Noway");
        }else {    
	        kPathList.Reverse();
	    }
        float fTime2 = Time.realtimeSinceStartup - fTime;
        return kPathList;
    }

    /// <summary>
    /// 맵에 해당 타일이 갈수 있는 곳인지 Way 이벤트 레이어와 Wall 레이러에 타일을 참조하여 갈 수 있는 타일 좌표의 경우만 true 반환
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public bool IsWay(int x, int y) {
        // Tiles outside the map count as blocked, so callers can probe neighbours without their
        // own bounds checks.
        if(x < 0  ||  x > m_pTileMap.width - 1  ||  y < 0  ||  y > m_pTileMap.height - 1)
            return false;
        int iWayTileCount = m_pTileMap.GetTile(x, y, 0);
        int iWallTileCount = m_pTileMap.GetTile(x, y, m_iWallLayerNum);

        // A value of -1 on layer 0 means no tile is painted there.
        if(iWallTileCount == m_iWallTileId  ||  iWayTileCount == -1) { //Wall or Not Tile zone
            return false;
        }
        return true;
    }

    /// <summary>
    /// 체크포인트에 들어갔는지 확인 체크 포인트의 경우 Start 레이어에 설치 해놓
    /// </summary>
    /// <param name="pUnit"></param>
    public void CheckPointCheck(Unit pUnit) {
        // Checkpoints only matter while the tutorial is enabled; otherwise nothing is reported.
        if(!Tutorial.GetInst().IsEnable()) {
            return;
        }

        int x, y;
        // Locates the tile under the unit's m_kStartNetPos.
        GetIsoTilePos(pUnit.m_kStartNetPos, out x, out y);
        int iCheckPointTileId = m_pTileMap.GetTile(x, y, m_iStartLayerNum);

        bool isCheckPointIn = false;
        foreach(int i in m_kCheckPointIdList) {
            if(iCheckPointTileId == i) {
                tk2dRuntime.TileMap.TileInfo kTileInfo = m_pTileMap.GetTileInfoForTileId(i);
                if(Tutorial.GetInst().IsEnable()) {
                    // Reports the checkpoint number stored in the tile's intVal, not the tile's
                    // sprite id.
                    Tutorial.GetInst().CheckPointIn(pUnit, kTileInfo.intVal);
                }
                isCheckPointIn = true;
                break;
            }
        }
        if(!isCheckPointIn) {
            if(Tutorial.GetInst().IsEnable()) {
                // A value of 0 tells the tutorial that the unit stands on no checkpoint.
                Tutorial.GetInst().CheckPointIn(pUnit, 0);
            }
        }
    }

    /// <summary>
    /// 체크포이트의 리스트를 반환해줌 시작지점이 0, 체크포인트는 번호 순서대로 순서 숫자로 된 tk2d그림에 체크포인트의 타입(체크포인트의 번호임)을 입력합시다
    /// </summary>
    /// <param name="iIndex"></param>
    /// <returns></returns>
    public List<Point> GetCheckPointList(int iIndex) {
        // Throws KeyNotFoundException when the loaded map has no checkpoint with that number.
        return m_kCheckPointMap[iIndex];
    }

    /// <summary>
    /// 맵 파일을 로드한다.
    /// </summary>
    public void LoadMap(string mapName) {
        // Per-map data is cleared first, while the prefab cache in m_kMapList is kept, so each map
        // is loaded from Resources only once.
        m_kCheckPointMap.Clear();
        m_kStartPosList.Clear();

        if(!m_kMapList.ContainsKey(mapName)) {
		    m_kMapList[mapName] = (GameObject)Resources.Load("Maps/map/"+mapName);
		}

        GameObject pMapObj = m_kMapList[mapName];
        m_pMap = pMapObj;

        tk2dTileMap pTileMap = pMapObj.GetComponent<tk2dTileMap>();

        int iStartTileId = pTileMap.SpriteCollectionInst.GetSpriteIdByName("tile_start");
        m_iWallTileId = pTileMap.SpriteCollectionInst.GetSpriteIdByName("wall");

        m_kCheckPointIdList.Clear();
        // Looks up the sprites tile_c1 up to Globals.MAP_CHECKPOINT_MAX; their ids identify
        // checkpoint tiles during the scan below.
        for(int i = 0; i < Globals.MAP_CHECKPOINT_MAX; i++) {
            int iId = pTileMap.SpriteCollectionInst.GetSpriteIdByName("tile_c"+(i+1));
            m_kCheckPointIdList.Add(iId);
        }

        int iStartLayerNum = 0;
        // Finds the index of the layer named "start"; if no such layer exists, the index ends one
        // past the last layer.
        foreach(var layer in pTileMap.data.Layers) {
            if(layer.name == "start") break;
            iStartLayerNum++;
        }

        // The grid size is fixed, so every converted tile coordinate must fall in 0..127 on both
        // axes.
        byte[,] grid = new byte[128, 128];
        m_pPathGrid = grid;

        for(int y = 0; y < pTileMap.height; y++) {
            for(int x = 0; x < pTileMap.width; x++) {
                int iWayTileId = pTileMap.GetTile(x, y, iStartLayerNum);
                int iWallTileId = pTileMap.GetTile(x, y, m_iWallLayerNum);

                // Grid cells are written at the converted orthogonal position, while the start and
                // checkpoint lists keep the isometric (x, y).
                Point kOrthPoint = ConvertIsoToOrthCoord(x, y);                

                if(iWallTileId == m_iWallTileId) {
                    grid[kOrthPoint.Y, kOrthPoint.X] = 0; // 벽
                }
                else {
                    grid[kOrthPoint.Y, kOrthPoint.X] = 1; // 길
                }
                
                // A tile is recorded either as a start or as a checkpoint, and a start match takes
                // priority.
                if(iWayTileId == iStartTileId) {
                    m_kStartPosList.Add(new Vector2(x, y));
                }
                else if(m_kCheckPointIdList.Contains(iWayTileId)) {
                    tk2dRuntime.TileMap.TileInfo kTileInfo = pTileMap.GetTileInfoForTileId(iWayTileId); 
                    if(!m_kCheckPointMap.ContainsKey(kTileInfo.intVal)) {
                        m_kCheckPointMap[kTileInfo.intVal] = new List<Algorithms.Point>();
                    }
                    // Tiles with the same intVal are collected into one list, so a single
                    // checkpoint can span several tiles.
                    m_kCheckPointMap[kTileInfo.intVal].Add(new Point(x, y));
                }
            }
        }

        // A new engine is built on each load, so FindPath searches the grid of the most recently
        // loaded map.
        m_pPathEngine = new PathFinderFast(grid);
    }
    #endregion

}
