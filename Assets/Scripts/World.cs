/*
 * Keeps a cube of terrain chunks around the player, counted in chunk coordinates, using a fixed
 * set of chunk objects held in a ring buffer that GetCachedChunkPos indexes. When the player's
 * chunk changes, Update queues the newly reached layer. Under a per-frame time budget,
 * CreateTerrain then moves the object that owns each slot, repopulates it and draws it. Block
 * edits go through BlockCache: SetBlock rebuilds the edited chunk at once and queues its face
 * neighbours for redraw, which Update performs one per frame once creation is idle. The class also
 * packs the ground texture atlas and walks rays cell by cell.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class World : MonoBehaviour {

    public static string[] Maps = {
        "Facility",
        "City",
        "Permafrost",
        "Bazaar",
        "TwoFort",
    };

    public GameObject ChunkPrefab;

    public BlockCache Cache;

    public Texture2D[] Textures;

    public Material[] SkyBoxes;

    private Texture2D groundTexture;
    private Rect[] groundUVs;

    private Chunk[,,] chunks;
    private Vector3 currentPos;

    private PerlinNoise perlinNoise;
    private bool initialLoad;

    private NetworkManager networkManager;

    private int chunkLoadDistance = 4;
    private int chunkLoadDistanceY = 2;

    // Use this for initialization
    private void Start() {

        // High gives 6 chunks, Low gives 2 and any other stored value gives 4; the far clip plane
        // and the fog end shrink along with it.
        switch((GraphicsQuality)PlayerPrefs.GetInt("Quality")) {
        case GraphicsQuality.High:
            chunkLoadDistance = 6;
            Camera.main.farClipPlane = 120;
            RenderSettings.fogEndDistance = 120;
            break;
        default:
            chunkLoadDistance = 4;
            Camera.main.farClipPlane = 60;
            RenderSettings.fogEndDistance = 80;
            break;
        case GraphicsQuality.Low:
            chunkLoadDistance = 2;
            Camera.main.farClipPlane = 30;
            RenderSettings.fogEndDistance = 20;
            break;
        }

        networkManager = GameObject.Find("Network Manager").GetComponent<NetworkManager>();

        // After this the vertical range always equals the horizontal one.
        chunkLoadDistanceY = chunkLoadDistance;
	    Cache = new BlockCache();
        perlinNoise = new PerlinNoise();

        chunks = new Chunk[chunkLoadDistance * Chunk.Size * 2, chunkLoadDistanceY * Chunk.Size * 2, chunkLoadDistance * Chunk.Size * 2];
        currentPos = new Vector3(0, 0, 0);

        int startX = Mathf.RoundToInt(currentPos.x) - chunkLoadDistance;
        int endX = Mathf.RoundToInt(currentPos.x) + chunkLoadDistance;
        int startY = Mathf.RoundToInt(currentPos.y) - chunkLoadDistanceY;
        int endY = Mathf.RoundToInt(currentPos.y) + chunkLoadDistanceY;
        int startZ = Mathf.RoundToInt(currentPos.z) - chunkLoadDistance;
        int endZ = Mathf.RoundToInt(currentPos.z) + chunkLoadDistance;

        Debug.Log("Initial Generation from " + new Vector3(startX, startY, startZ) + " to " + new Vector3(endX, endY, endZ));

        // Creates one chunk object for each position in the (2d+1)³ cube around chunk (0,0,0), for
        // example 9·9·9 = 729 at the default distance of 4. They are only placed here; they are
        // filled when CreateTerrain reaches them.
        for (int x = startX; x <= endX; x++) {
            for (int y = startY; y <= endY; y++) {
                for (int z = startZ; z <= endZ; z++) {

                    GameObject chunkObj = Instantiate(ChunkPrefab, new Vector3(x * Chunk.Size, y * Chunk.Size, z * Chunk.Size), Quaternion.identity) as GameObject;
                    chunkObj.name = "TerrainChunk (" + x + ", " + y + ", " + z + ")";

                    byte[] chunkPos = GetCachedChunkPos(x, y, z);
                    chunks[chunkPos[0], chunkPos[1], chunkPos[2]] = chunkObj.GetComponent<Chunk>();

                }
            }
        }

        GetCurrentPos();
        // Matching lastPos keeps Update from treating the first frame as a move.
        lastPos = currentPos;

        groundTexture = new Texture2D(2048, 2048);
        groundTexture.anisoLevel = 9;
        // PackTextures returns one UV rect per texture, in Textures order, and GetUVs hands these
        // out.
        groundUVs = groundTexture.PackTextures(Textures, 0, 2048);
    }

    public Rect[] GetUVs() {
        return groundUVs;
    }

    public Texture2D GetGroundTexture() {
        return groundTexture;
    }

    /// <summary>
    /// loc is in chunk coordinates and is not rounded first; GetCachedChunkPos's byte cast drops
    /// any fraction.
    /// </summary>
    public Chunk GetChunkObject(Vector3 loc) {
        byte[] chunkPos = GetCachedChunkPos(loc.x, loc.y, loc.z);
        return chunks[chunkPos[0], chunkPos[1], chunkPos[2]];
    }

    /// <summary>
    /// Wraps chunk coordinates into a ring of 2d+1 slots per axis, so any 2d+1 consecutive
    /// coordinates land in distinct slots. A chunk leaving one side of the cube therefore frees
    /// exactly the slot of the chunk entering the other side. With d = 4 there are 9 slots: x = 10
    /// gives 1, x = -1 gives (9 - 1) % 9 = 8, and x = -9 gives 9 % 9 = 0.
    /// </summary>
    private byte[] GetCachedChunkPos(float x, float y, float z) {

        int dist = chunkLoadDistance * 2 + 1;
        int distY = chunkLoadDistanceY * 2 + 1;

        byte[] result = new byte[3];
        result[0] = (byte)((x < 0) ? ((dist - (-x % dist)) % dist) : x % dist);
        result[1] = (byte)((y < 0) ? ((distY - (-y % distY)) % distY) : y % distY);
        result[2] = (byte)((z < 0) ? ((dist - (-z % dist)) % dist) : z % dist);
        return result;
    }

    private Vector3 lastPos = Vector3.zero;

    public List<Vector3> terrainToCreateList = new List<Vector3>();
    // Update is called once per frame
    private void Update() {

        // Nothing is generated until the block cache reports Started.
        if(!Cache.Started) {
            return;
        }

        if(Input.GetKeyDown(KeyCode.V)) {
            Cache.Save();
        }
        if(Input.GetKeyDown(KeyCode.L)) {
            Cache.Load();
        }

        GetCurrentPos();

        float startTime = Time.realtimeSinceStartup;
        // Creates queued chunks until about 16 ms have passed; the first one always runs because
        // the elapsed time starts near zero.
        while (terrainToCreateList.Count > 0 && Time.realtimeSinceStartup - startTime < 0.016) {
            Vector3 v = terrainToCreateList[0];
            terrainToCreateList.RemoveAt(0);
            CreateTerrain(v);
        }

        // Redraws wait until all creation is done, then run one per frame.
        if(terrainToCreateList.Count == 0 && TerrainToDrawQueue.Count > 0) {
            Vector3 loc = TerrainToDrawQueue.Dequeue();
            byte[] chunkPos = GetCachedChunkPos(Mathf.RoundToInt(loc.x), Mathf.RoundToInt(loc.y), Mathf.RoundToInt(loc.z));
            GameObject chunkObj = chunks[chunkPos[0], chunkPos[1], chunkPos[2]].gameObject;
            chunkObj.GetComponent<Chunk>().Draw(true);
        }

        if (currentPos != lastPos) {
            Vector3 diff = currentPos - lastPos;
            int dx = Mathf.RoundToInt(diff.x);
            int dy = Mathf.RoundToInt(diff.y);
            int dz = Mathf.RoundToInt(diff.z);
            // For each axis moved, queues the face of the cube that has newly come into range.
            // With d = 4 and a move from chunk x 0 to 1, dx is 1 and the positions at x = 5 are
            // queued across y and z spans of 9 each, 81 in all. They are appended unsorted.
            if (dx != 0) {
                for (int y = Mathf.RoundToInt(lastPos.y) + chunkLoadDistanceY; y >= lastPos.y - chunkLoadDistanceY; y--) {
                    for (int z = Mathf.RoundToInt(lastPos.z) - chunkLoadDistance; z <= lastPos.z + chunkLoadDistance; z++) {
                        terrainToCreateList.Add(new Vector3(currentPos.x + chunkLoadDistance * dx, y, z));
                    }
                }
            }
            if (dy != 0) {
                for (int z = Mathf.RoundToInt(lastPos.z) - chunkLoadDistance; z <= lastPos.z + chunkLoadDistance; z++) {
                    for (int x = Mathf.RoundToInt(lastPos.x) - chunkLoadDistance; x <= lastPos.x + chunkLoadDistance; x++) {
                        terrainToCreateList.Add(new Vector3(x, currentPos.y + chunkLoadDistanceY * dy, z));
                    }
                }
            }
            if (dz != 0) {
                for (int y = Mathf.RoundToInt(lastPos.y) + chunkLoadDistanceY; y >= lastPos.y - chunkLoadDistanceY; y--) {
                    for (int x = Mathf.RoundToInt(lastPos.x) - chunkLoadDistance; x <= lastPos.x + chunkLoadDistance; x++) {
                        terrainToCreateList.Add(new Vector3(x, y, currentPos.z + chunkLoadDistance * dz));
                    }
                }
            }
        }
        lastPos = currentPos;
    }

    /// <summary>
    /// loc is in chunk coordinates; the chunk object sharing its slot may still hold a different
    /// position.
    /// </summary>
    void CreateTerrain(Vector3 loc) {

        byte[] chunkPos = GetCachedChunkPos(Mathf.RoundToInt(loc.x), Mathf.RoundToInt(loc.y), Mathf.RoundToInt(loc.z));

        GameObject chunkObj = chunks[chunkPos[0], chunkPos[1], chunkPos[2]].gameObject;
        Chunk chunk = chunkObj.GetComponent<Chunk>();

        // Flushing and depopulating must use the chunk's old Position, before Populate moves it to
        // loc·Chunk.Size.
        Cache.Flush(chunk.Position);
        chunk.DePopulate();

        // Only a slot that now maps to another position is cleared and moved; re-creating the same
        // position, as SetBlock does, skips this.
        if(chunk.Position != loc * Chunk.Size) {
            chunk.Clear();
            chunkObj.transform.position = loc * Chunk.Size;
        }

        chunk.Populate(loc * Chunk.Size);

        chunk.Draw();
    }

    public void DrawChunk(Vector3 loc) {
        // Takes a world position in blocks, unlike the other lookups, so it shifts down to chunk
        // coordinates first, rounding negatives down as SetBlock does.
        byte[] chunkPos = GetCachedChunkPos(Mathf.RoundToInt(loc.x) >> Chunk.LogSize, Mathf.RoundToInt(loc.y) >> Chunk.LogSize, Mathf.RoundToInt(loc.z) >> Chunk.LogSize);

        GameObject chunkObj = chunks[chunkPos[0], chunkPos[1], chunkPos[2]].gameObject;
        chunkObj.GetComponent<Chunk>().Draw(true);
    }

    public void Save() {
        Cache.Save();
    }

    /// <summary>
    /// Rounds to the nearest chunk index rather than down: with Chunk.Size 16, x = 23 gives 1.44,
    /// which becomes 1, and x = 25 gives 1.56, which becomes 2.
    /// </summary>
    void GetCurrentPos() {
        currentPos = GameObject.Find("Player").transform.position;
        currentPos.x = Mathf.RoundToInt(currentPos.x / Chunk.Size);
        currentPos.y = Mathf.RoundToInt(currentPos.y / Chunk.Size);
        currentPos.z = Mathf.RoundToInt(currentPos.z / Chunk.Size);
    }

    /// <summary>
    /// Queues the whole (2d+1)³ cube around the player on top of anything already queued, then
    /// sorts the list so that the nearest chunks are built first.
    /// </summary>
    public void LoadChunksAroundPlayer() {
        GetCurrentPos();
        lastPos = currentPos;
        List<Vector3> newTerrainToCreateList = new List<Vector3>();
        
        int n = 0;
        for(int y = (int)currentPos.y + chunkLoadDistanceY; y >= (int)currentPos.y - chunkLoadDistanceY; y--) {
            for (int x = (int)currentPos.x + chunkLoadDistance; x >= (int)currentPos.x - chunkLoadDistance; x--) {
                for (int z = (int)currentPos.z + chunkLoadDistance; z >= (int)currentPos.z - chunkLoadDistance; z--) {
                    n++;
                    terrainToCreateList.Add(new Vector3(x, y, z));
                }
            }
        }

        Debug.Log("There were " + n + " chunks");
        SortTerrainList();
    }

    void SortTerrainList() {
        // Squared distance in chunk coordinates puts the nearest first; List.Sort keeps no
        // guaranteed order among ties.
        terrainToCreateList.Sort(delegate(Vector3 c1, Vector3 c2) {
            return (currentPos - c1).sqrMagnitude.CompareTo((currentPos - c2).sqrMagnitude);
        });
    }

    /// <summary>
    /// loc is in chunk coordinates; a chunk that has not been drawn yet is skipped, since
    /// CreateTerrain will draw it.
    /// </summary>
    public void EnqueueIfDrawn(Vector3 loc) {
        byte[] chunkPos = GetCachedChunkPos(Mathf.RoundToInt(loc.x), Mathf.RoundToInt(loc.y), Mathf.RoundToInt(loc.z));
        Chunk chunk = chunks[chunkPos[0], chunkPos[1], chunkPos[2]];
        if(chunk.Drawn) {
            TerrainToDrawQueue.Enqueue(loc);
        }
    }

    /// <summary>
    /// Chunk coordinates waiting for a redraw; duplicates are allowed, and Update takes one per
    /// frame.
    /// </summary>
    public Queue<Vector3> TerrainToDrawQueue = new Queue<Vector3>();

    public int GetBlock(Vector3 loc) {
        return Cache.GetBlock(loc);
    }

    /// <summary>
    /// The unit box is centred on loc truncated toward zero, not floored: -1.3 gives cell -1 and a
    /// box from -1.5 to -0.5.
    /// </summary>
    public BoundingBox GetBlockBoundingBox(Vector3 loc) {
        int xint = (int)loc.x;
        int yint = (int)loc.y;
        int zint = (int)loc.z;
        return new BoundingBox(new Vector3(xint - 0.5f, yint - 0.5f, zint - 0.5f), new Vector3(xint + 0.5f, yint + 0.5f, zint + 0.5f));
    }

    public void SetBlock(Vector3 loc, byte blockType) {
        SetBlock(loc, blockType, true);
    }

    /// <summary>
    /// Writes through the cache, then rebuilds the edited chunk at once. GetChunkByLoc's result is
    /// shifted by Chunk.LogSize into chunk coordinates, and the arithmetic shift rounds negatives
    /// down.
    /// </summary>
    public void SetBlock(Vector3 loc, byte blockType, bool save) {
        Cache.SetBlock(loc, blockType, save);

        Vector3 chunkLoc = Cache.GetChunkByLoc(loc);
        Vector3 blockLoc = Cache.GetBlockLocInChunk(loc);

        chunkLoc = new Vector3((int)chunkLoc.x >> Chunk.LogSize, (int)chunkLoc.y >> Chunk.LogSize, (int)chunkLoc.z >> Chunk.LogSize);

        CreateTerrain(chunkLoc);

        // A block on a chunk face borders the neighbouring chunk across it, so that neighbour is
        // queued for redraw; a corner block queues three neighbours.
        if (blockLoc.x == 0) {
            TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x - 1, chunkLoc.y, chunkLoc.z));
        }
        if (blockLoc.x == Chunk.Size - 1) {
            TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x + 1, chunkLoc.y, chunkLoc.z));
        }
        if (blockLoc.y == 0) {
            TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x, chunkLoc.y - 1, chunkLoc.z));
        }
        if (blockLoc.y == Chunk.Size - 1) {
            TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x, chunkLoc.y + 1, chunkLoc.z));
        }
        if (blockLoc.z == 0) {
            TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x, chunkLoc.y, chunkLoc.z - 1));
        }
        if (blockLoc.z == Chunk.Size - 1) {
            TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x, chunkLoc.y, chunkLoc.z + 1));
        }
    }

    /// <summary>
    /// Queues redraws, not creation, for all six face neighbours of chunkLoc.
    /// </summary>
    public void LoadNeighbourChunks(Vector3 chunkLoc) {
        TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x - 1, chunkLoc.y, chunkLoc.z));
        TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x + 1, chunkLoc.y, chunkLoc.z));
        TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x, chunkLoc.y - 1, chunkLoc.z));
        TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x, chunkLoc.y + 1, chunkLoc.z));
        TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x, chunkLoc.y, chunkLoc.z - 1));
        TerrainToDrawQueue.Enqueue(new Vector3(chunkLoc.x, chunkLoc.y, chunkLoc.z + 1));
    }

    /// <summary>
    /// Voxel traversal along a ray, listing up to maxDepth integer cells in the order the ray
    /// enters them, starting with the origin's cell.
    /// </summary>
    public List<Vector3> GetCellsOnRay(Ray ray, int maxDepth) {
        List<Vector3> cells = new List<Vector3>();
        // Floor, unlike the truncation in GetBlockBoundingBox, puts an origin at -0.3 in cell -1.
        Vector3 pos = new Vector3(Mathf.Floor(ray.origin.x), Mathf.Floor(ray.origin.y), Mathf.Floor(ray.origin.z));

        int startingX = (int)pos.x;
        int startingY = (int)pos.y;
        int startingZ = (int)pos.z;

        int stepX = System.Math.Sign(ray.direction.x);
        int stepY = System.Math.Sign(ray.direction.y);
        int stepZ = System.Math.Sign(ray.direction.z);

        // Per axis, the first cell boundary the ray meets: the cell's upper face when stepping up,
        // its lower face otherwise.
        Vector3 border = new Vector3(startingX + (stepX > 0 ? 1 : 0), startingY + (stepY > 0 ? 1 : 0), startingZ + (stepZ > 0 ? 1 : 0));

        // tMax is the ray distance to that boundary on each axis; a 0/0 from a zero direction
        // component becomes infinity, so that axis is never stepped.
        Vector3 tMax = new Vector3((border.x - ray.origin.x) / ray.direction.x, (border.y - ray.origin.y) / ray.direction.y, (border.z - ray.origin.z) / ray.direction.z);
        if (float.IsNaN(tMax.x)) tMax.x = float.PositiveInfinity;
        if (float.IsNaN(tMax.y)) tMax.y = float.PositiveInfinity;
        if (float.IsNaN(tMax.z)) tMax.z = float.PositiveInfinity;

        // tDelta is the ray distance needed to cross one whole cell along each axis.
        Vector3 tDelta = new Vector3(stepX / ray.direction.x, stepY / ray.direction.y, stepZ / ray.direction.z);
        if (float.IsNaN(tDelta.x)) tDelta.x = float.PositiveInfinity;
        if (float.IsNaN(tDelta.y)) tDelta.y = float.PositiveInfinity;
        if (float.IsNaN(tDelta.z)) tDelta.z = float.PositiveInfinity;

        // Returns exactly maxDepth cells, or none when maxDepth is 0 or less. Each step moves
        // along the axis whose boundary is nearest, and ties go to the later axis. From (0.5, 0.5,
        // 0.5) with a direction proportional to (4, 2, 1), tMax starts at 0.125, 0.25 and 0.5 and
        // tDelta is 0.25, 0.5 and 1. That gives the cells (0,0,0), (1,0,0), (1,1,0) and (2,1,0).
        for (int i = 0; i < maxDepth; i++) {
            Vector3 b = new Vector3(startingX, startingY, startingZ);
            cells.Add(b);
            if (tMax.x < tMax.y && tMax.x < tMax.z) {
                startingX = startingX + stepX;
                tMax.x += tDelta.x;
            }
            else
            if (tMax.y < tMax.z) {
                startingY = startingY + stepY;
                tMax.y += tDelta.y;
            }
            else {
                startingZ = startingZ + stepZ;
                tMax.z += tDelta.z;
            }
        }
        return cells;
    }
}
