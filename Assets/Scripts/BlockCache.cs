using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;
using System.Text;
using System;
using System.Globalization;
using LibNoise.Unity.Fractal;
using LibNoise.Unity.Generator;
using LibNoise.Unity.Operator;
using LibNoise.Unity;
using Assets.Scripts;

public class BlockCache
{ 
	public static string LevelName = string.Empty;
	
	public static string filename_blocks = "blocks.bytes";
	public static string filename_level = "level.txt";
	public static string filename_spawns = "spawns.txt";
	
	/// <summary>
	/// A mask byte of 255 means the player left this block alone, so block type 255 can never be
	/// stored as a change.
	/// </summary>
	private const byte NOCHANGE = 255;
	
	private Dictionary<Vector3, byte[]> data = new Dictionary<Vector3, byte[]>();
	private Dictionary<Vector3, List<Change>> changes = new Dictionary<Vector3, List<Change>>();
    public Dictionary<Vector3, byte[]> changeMasks = new Dictionary<Vector3, byte[]>();
	
	private Dictionary<Vector3, List<TreeLoc>> trees = new Dictionary<Vector3, List<TreeLoc>>();
	
	//Noise core code
    private PerlinNoise perlinNoise;
	
	//generation scope formula
    private int seed = 1234;
    private int levelOctaves = 2;
    private float levelFrequency = 0.25f;
    private int levelAmplitude = 10;
	
	//terrain creation
	private ImprovedPerlin improvedPerlin;

    private SimplexNoiseGenerator simplexNoise;
    private RiggedMultifractal rigged;

    private Noise2D noiseMap;

    private System.Random blockRandom;
    private ChunkNoise noise;
    public float[ , , ] VertexNoiseMap;
    private float[ , , ] blockNoiseMap;

    public byte[] EmptyChunk;
    public byte[] SolidChunk;

    private World world;
    private NetworkManager networkManager;
	
    private Biome levelBiome;
    public bool Started;

	public List<SpawnPoint> SpawnPoints = new List<SpawnPoint>();
	private int levelSkyBox;
	
	private int changeSize = 12 + Chunk.Size * Chunk.Size * Chunk.Size;
    
	public BlockCache()
	{
		int randomSeed = UnityEngine.Random.Range(0, 999999);
	}
	
	public BlockCache(int seed)
	{
        Start(seed);
	}
	
	public void Start()
	{
		Start(1234); //Default seed
	}
    
    public void Start(int seed)
    {
        world = GameObject.Find("World").GetComponent<World>();
        networkManager = GameObject.Find("Network Manager").GetComponent<NetworkManager>();
		this.seed = seed;
        Debug.Log("Starting with seed " + seed);
        blockRandom = new System.Random(seed);
        noise = new ChunkNoise(seed);
        VertexNoiseMap = new float[Chunk.Size, Chunk.Size, Chunk.Size];
        noise.FillMap3D(VertexNoiseMap, 0, 0, 1, 10, 1f);
        blockNoiseMap = new float[Chunk.Size, Chunk.Size, Chunk.Size];
        noise.FillMap3D(blockNoiseMap, 0, 0, 1, 10, 1f);

        EmptyChunk = new byte[Chunk.Size * Chunk.Size * Chunk.Size];
        for (int i = 0; i < EmptyChunk.Length; i++)
        {
            EmptyChunk[i] = (byte)BlockType.Air;
        }

        SolidChunk = new byte[Chunk.Size * Chunk.Size * Chunk.Size];
        for (int i = 0; i < SolidChunk.Length; i++)
        {
            SolidChunk[i] = (byte)BlockType.Stone;
        }

		Started = true;
    }

	/// <summary>
	/// Applies local changes to the block defined by loc
    /// </summary>
	public void ApplyChangeMask(Vector3 loc, byte[] changeMask)
	{
		if(changeMasks.ContainsKey(loc))
		{
			// Only bytes that are not NOCHANGE overwrite the stored mask, so several partial masks
			// for one chunk add up instead of replacing each other.
			for(int i = 0; i < changeMask.Length; i++)
			{
				if (changeMask[i] != NOCHANGE)
				{
					changeMasks[loc][i] = changeMask[i];
				}
			}
		}
		else
		{
			// The caller's array becomes the stored mask itself, so later merges into this chunk
			// also change that array.
			changeMasks[loc] = changeMask;
		}
	}
	
    /// <summary>
    /// Gets the chunk's blocks at the designated chunk coordinates
    /// </summary>
    public byte[] GetChunkData(Vector3 coords)
    {
		return GetChunkData(coords, false);
    }

	public byte[] GetChunkData(Vector3 coords, bool refresh)
	{
		
		if (data.ContainsKey(coords) && !refresh)
		{
			return data[coords]; //We already have this chunk cached
		}
		else
		{
			byte[] chunkData;
			bool changesExist = changeMasks.ContainsKey(coords);
            // Chunks more than two chunk heights above or below zero skip generation and share one
            // EmptyChunk or SolidChunk array. This only happens when the chunk has no change mask,
            // so writes into those shared arrays are not expected.
            if (coords.y / Chunk.Size > 2f && !changesExist)
            {
                chunkData = EmptyChunk;
            }
            else if (coords.y / Chunk.Size < -2f && !changesExist)
            {
                chunkData = SolidChunk;
            }
			else if (!refresh)
			{
				chunkData = CreateLandscapeWithCaves((int) coords.x, (int) coords.y, (int) coords.z);
				data[coords] = chunkData;
            }
            else if (data.ContainsKey(coords))
            {
                chunkData = data[coords];
            }
            else
            {
                Debug.Log("Problem getting blocks for " + coords);
                chunkData = null;
            }
			
			// The player's changes are written over the generated blocks on every load, so edits
			// survive Flush and regeneration. A null result is left as is, and the chunk is still
			// marked dirty.
			if(changesExist && chunkData != null)
			{
                for (int i = 0; i < chunkData.Length; i++)
                {
                    int change = changeMasks[coords][i];
                    if (change != NOCHANGE)
                    {
                        chunkData[i] = (byte)change;
                    }
                }
			}
            // Every miss or refresh marks the chunk object dirty, so GetChunkObject must be able
            // to return an object for these coordinates, in chunks.
            world.GetChunkObject(coords / Chunk.Size).Dirty = true;
			return chunkData;
		}
	}
	
	/// <summary>
	/// Forces the system to recreate the chunk if needed later
	/// **Useful for non-contiguous changes to block cache**
	/// </summary>
	public void Flush(Vector3 coords)
	{
		if (data.ContainsKey(coords))
			data.Remove(coords);
	}
	
	#region Landscape Creation
	//Generates terrain for a chunk from the level's noise settings
	private byte[] CreateLandscapeWithCaves(int chunkX, int chunkY, int chunkZ)
	{
		Biome biome = levelBiome;
        byte[] blocks = new byte[Chunk.Size * Chunk.Size * Chunk.Size];

		bool jump = false;
        for (int x = 0; x < Chunk.Size; x++)
        {
            for (int z = 0; z < Chunk.Size; z++)
            {
                //Setup basic variables
                int worldX = chunkX + x;
                int worldZ = chunkZ + z;

                //NOTE ON PERLIN NOISE:
                //The below perlin terrain calculation is essentially a quick and dirty method for determining where blocks should be placed within the column.
                //There are undoubtedly smarter methods for using Perlin noise to generate terrain by shifting the blocks up or down the column by the noise amount.

                //If our desired biome requires a flat terrain, skip the below routine
                float perlin = -1; //Default perlin noise value
				// City levels skip the height noise. Perlin stays at -1, so every block with
				// worldY <= -1 is filled and the ground is flat.
				if (biome != Biome.City && noise != null)
                {
                    //The value here is the topmost earth block for the column
                    perlin = noise.GetValue2D(worldX, worldZ, levelOctaves, levelFrequency, levelAmplitude);
                }
                //End perlin routine

                for (int y = 0; y < Chunk.Size; y++)
                {
                    int worldY = chunkY + y;

                    //Defaults to air - we'll build downward from there
                    BlockType blockType = BlockType.Air;
					
					float noiseFactor = blockNoiseMap[x, y, z];
					
					// Depth is how far a block lies below the column's surface. A surface of 10.4
					// and worldY 4 give depth 6.4, which is the stone-depth band for Hills.
					if (worldY <= perlin) //below our perlin value
					{
						blockType = GetBlockByDepth((perlin - worldY), biome, noiseFactor);
					}
					
                    //Set the block type into the array doing a bit of math to properly access the single dimension array
                    blocks[(x) + Chunk.Size * ((y) + Chunk.Size * (z))] = (byte) blockType;
                }
            }
        }
		return blocks;
	}

    /// <summary>
    /// Picks a block from depth and biome. Larger depths give the lower layers, so for Hills: depth
    /// 1 or less gives Grass, up to 5 gives Dirt, more gives Stone. The noise argument is not read,
    /// and a biome not listed gives Dirt.
    /// </summary>
    private BlockType GetBlockByDepth(float depth, Biome biome, float noise)
    {
        if (biome == Biome.Hills)
        {
            if (depth > 1)
            {
                if (depth > 5)
                    return BlockType.Stone;
                return BlockType.Dirt;
            }
            else
                return BlockType.Grass;
        }
        else if (biome == Biome.Snow)
        {
            if (depth > 1)
                return BlockType.Dirt;
            else
            {
                return BlockType.Snow;
            }
        }
        else if (biome == Biome.Desert)
        {
			if (depth > 10)
			    return BlockType.Dirt;
			return BlockType.Sand;
        }
        else if (biome == Biome.Jungle)
        {
            if (depth > 1)
            {
                if (depth > 5)
                    return BlockType.Stone;
                return BlockType.Dirt;
            }
            else
                return BlockType.JungleGrass;
        }
        else if (biome == Biome.City)
        {
            if (depth > 1)
                return BlockType.Dirt;
            else
                return BlockType.Concrete;
        }
        return BlockType.Dirt;
    }
	
	#region Trees
    
    private void AddTree(TreeType type, Vector3 chunk, Vector3 loc)
    {
        if (!trees.ContainsKey(chunk))
            trees[chunk] = new List<TreeLoc>();
        trees[chunk].Add(new TreeLoc(type, chunk, loc));
    }

	/// <summary>
	/// Blocks inside the current chunk are written straight into the data array being built. Blocks
	/// outside it go through SetBlock. After that, the other chunks the tree reaches are queued for
	/// redraw.
	/// </summary>
	private void DrawTree(TreeType type, Vector3 chunk, Vector3 loc, byte[] data)
	{
		int x = (int)loc.x;	int y = (int)loc.y;	int z = (int)loc.z;
		int absX = Math.Abs(x); int absY = Math.Abs(y); int absZ = Math.Abs(z);
		// Maps a negative coordinate into 0..Size-1 because C# % keeps the sign of the dividend.
		// With Size 16, x = -5 gives (16 - 5) % 16 = 11, and x = -16 gives (16 - 0) % 16 = 0
		// rather than 16.
		int blockInChunkX = (x < 0 ? (Chunk.Size - absX % Chunk.Size) % Chunk.Size : x % Chunk.Size);
		int blockInChunkY = (y < 0 ? (Chunk.Size - absY % Chunk.Size) % Chunk.Size : y % Chunk.Size);
		int blockInChunkZ = (z < 0 ? (Chunk.Size - absZ % Chunk.Size) % Chunk.Size : z % Chunk.Size);
		// Subtracting the in-chunk offset rounds down to the chunk's corner, so -5 lands in chunk
		// -16 while 5 lands in chunk 0. Chunk keys are block coordinates, not chunk indices.
		int worldX = x - blockInChunkX;
		int worldY = y - blockInChunkY;
		int worldZ = z - blockInChunkZ;
		
        //Create the tree
        int treeHeight = 0;
        int padding = 0;
        switch (type)
        {
            case TreeType.Cactus:
                treeHeight = 7;
                // The loop uses <=, so a cactus with height 7 takes 8 blocks, from loc.y to
                // loc.y+7.
                for (int i = 0; i <= treeHeight; i++)
                {
                    int yVal = blockInChunkY + i;
                    SetTreeBlock(chunk, new Vector3(loc.x, loc.y + i, loc.z), yVal, (byte)BlockType.Cactus, data);
                }
                break;
            case TreeType.Jungle:
                treeHeight = 16;
                padding = 7;
                for (int i = 0; i <= treeHeight; i++)
                {
                    int yVal = blockInChunkY + i;
                    int leafWidth = 3;

                    //At the top and 5 blocks below, create a canopy up using existing diameters - makes tree look like a pallette without extra calculations
                    if (i == treeHeight || i == treeHeight - 1 || i == treeHeight - 5)
                    {
                        if (i == treeHeight)
                            leafWidth = 2;
                        for (int j = leafWidth * -1; j <= leafWidth; j++)
                        {
                            for (int k = leafWidth * -1; k <= leafWidth; k++)
                            {
                                SetTreeBlock(chunk, new Vector3(loc.x + j, loc.y + i, loc.z + k), yVal, (byte)BlockType.Leaves, data);
                            }
                        }
                    }

                    //Add four extra leaves diagonally outward from tip to 4 blocks below - will add true depth 
                    if (i < treeHeight && i > 4)
                    {
                        SetTreeBlock(chunk, new Vector3(loc.x - leafWidth, loc.y + i, loc.z - leafWidth), yVal, (byte)BlockType.Leaves, data);
                        SetTreeBlock(chunk, new Vector3(loc.x + leafWidth, loc.y + i, loc.z + leafWidth), yVal, (byte)BlockType.Leaves, data);
                        SetTreeBlock(chunk, new Vector3(loc.x - leafWidth, loc.y + i, loc.z + leafWidth), yVal, (byte)BlockType.Leaves, data);
                        SetTreeBlock(chunk, new Vector3(loc.x + leafWidth, loc.y + i, loc.z - leafWidth), yVal, (byte)BlockType.Leaves, data);
                    }

                    //Trunk goes from 0 to tree height
                    SetTreeBlock(chunk, new Vector3(loc.x, loc.y + i, loc.z), yVal, (byte)BlockType.Wood, data);
                }
                break;
        }
		
        //Refresh tree's extents to make sure nothing refreshed during construction
        for (int i = 0; i <= treeHeight; i++)
        {
            for (int j = -(padding / 2); j <= padding / 2; j++)
            {
                for (int k = -(padding / 2); k <= padding / 2; k++)
                {
                    Vector3 refreshLoc = new Vector3(loc.x + j, loc.y + i, loc.z + k);
                    Vector3 refreshChunk = GetChunkByLoc(refreshLoc);
                    if (refreshChunk != chunk)
                    {
                        world.TerrainToDrawQueue.Enqueue(refreshChunk);
                    }
                }
            }
        }
	}

	private void SetTreeBlock(Vector3 chunk, Vector3 loc, int yVal, byte blockType, byte[] data)
	{
		Vector3 testChunk = GetChunkByLoc(loc);
        // Writes go straight into the array only when the block lies in this chunk's column and
        // below its top. Otherwise SetBlock is used, and that fetches the chunk again, which would
        // recurse if used for the chunk being built.
        if (yVal < Chunk.Size && testChunk.x == chunk.x && testChunk.z == chunk.z)
        {
            SetBlockIfUnchangedDirectly(chunk, loc, blockType, data);
        }
        else
        {
			Vector3 refreshChunk = GetChunkByLoc(loc);
            SetBlockIfUnchanged(refreshChunk, loc, blockType);
        }
	}
	
    /// <summary>
    /// This is used for tree creation. Performs same operation as SetBlockIfUnchanged, but doesn't get the chunk data, which is causing a loop
    /// </summary>
    public void SetBlockIfUnchangedDirectly(Vector3 chunk, Vector3 loc, byte blockType, byte[] data)
    {
		#region Coords
		Vector3 blockLoc = GetBlockLocInChunk(loc);
		#endregion

        // Generated blocks never overwrite a player's change. Only the mask is checked, not what
        // is already in the array.
        if (!IsChangeAt(chunk, blockLoc))
        {
            world.GetChunkObject(chunk / Chunk.Size).Dirty = true;
			data[(int)blockLoc.z * Chunk.Size * Chunk.Size + (int)blockLoc.y * Chunk.Size + (int)blockLoc.x] = blockType;
        }
    }
	
    /// <summary>
    /// This is used for tree creation. World Gen won't overwrite changed blocks, this makes sure that doesn't happen
    /// </summary>
    public void SetBlockIfUnchanged(Vector3 chunk, Vector3 loc, byte blockType)
    {
		#region Coords
		Vector3 blockLoc = GetBlockLocInChunk(loc);
		#endregion
		
        if (!IsChangeAt(chunk, blockLoc))
        {
            // Passing save=true records the tree block in the change mask as if a player placed
            // it, so it is saved with the player's changes.
            SetBlock(loc, blockType, true);
        }
    }
	
	private bool IsChangeAt(Vector3 chunkLoc, Vector3 loc)
	{
        if (changeMasks.ContainsKey(chunkLoc) &&
            changeMasks[chunkLoc][(int)loc.x + Chunk.Size * ((int)loc.y + Chunk.Size * (int)loc.z)] != NOCHANGE)
            return true;
		return false;
	}
	
	/// <summary>
    /// Sets a block at the specified location, requesting data for the chunk corresponding to the block location
    /// If you're going to be calling multiple blocks in succession for a single chunk, it would be better to use a variant of SetBlock that uses the modified chunk data
	/// </summary>
	public void SetBlock(Vector3 loc, byte blockType)
	{
        SetBlock(loc, blockType, true);
	}

    public void SetBlock(Vector3 loc, byte blockType, bool save)
    {
        #region Coords
        Vector3 chunk = GetChunkByLoc(loc);
        int x = (int)loc.x; int y = (int)loc.y; int z = (int)loc.z;
        int absX = Math.Abs(x); int absY = Math.Abs(y); int absZ = Math.Abs(z);
        int blockInChunkX = (x < 0 ? (Chunk.Size - absX % Chunk.Size) % Chunk.Size : x % Chunk.Size);
        int blockInChunkY = (y < 0 ? (Chunk.Size - absY % Chunk.Size) % Chunk.Size : y % Chunk.Size);
        int blockInChunkZ = (z < 0 ? (Chunk.Size - absZ % Chunk.Size) % Chunk.Size : z % Chunk.Size);
        int worldX = x - blockInChunkX;
        int worldY = y - blockInChunkY;
        int worldZ = z - blockInChunkZ;
        #endregion

        // With save, a chunk with no mask first gets a full NOCHANGE mask so that only this one
        // byte counts as a change.
        if (save)
        {
            if (!changeMasks.ContainsKey(chunk))
            {
                byte[] mask = new byte[(Chunk.Size * Chunk.Size * Chunk.Size)];
                for (int i = 0; i < (Chunk.Size * Chunk.Size * Chunk.Size); i++)
                    mask[i] = NOCHANGE;
                changeMasks[chunk] = mask;
            }

            changeMasks[chunk][blockInChunkZ * Chunk.Size * Chunk.Size + blockInChunkY * Chunk.Size + blockInChunkX] = blockType;
        }

        // Fetches through the cache, generating the chunk if it is not loaded yet, and writes into
        // the cached array. A chunk in the empty or solid band returns the shared array unless it
        // now has a mask, which the save branch above adds.
        byte[] chunkData = GetChunkData(new Vector3(worldX, worldY, worldZ));
        chunkData[(blockInChunkZ) * Chunk.Size * Chunk.Size + (blockInChunkY) * Chunk.Size + (blockInChunkX)] = blockType;
    }
	
    /// <summary>
    /// Gets the block at a particular location, requesting data for the chunk corresponding to the block location
    /// If you're going to be calling multiple blocks in succession for a single chunk, it would be better to use a variant of GetBlock that uses the modified chunk data
    /// </summary>
    public byte GetBlock(Vector3 loc)
    {
		#region Coords
		int x = (int)loc.x; int y = (int)loc.y; int z = (int)loc.z;
		int absX = Math.Abs(x); int absY = Math.Abs(y); int absZ = Math.Abs(z);
		int blockInChunkX = (x < 0 ? (Chunk.Size - absX%Chunk.Size)%Chunk.Size : x%Chunk.Size);
		int blockInChunkY = (y < 0 ? (Chunk.Size - absY%Chunk.Size) % Chunk.Size : y % Chunk.Size);
		int blockInChunkZ = (z < 0 ? (Chunk.Size - absZ % Chunk.Size) % Chunk.Size : z % Chunk.Size);
		int worldX = x - blockInChunkX;
		int worldY = y - blockInChunkY;
		int worldZ = z - blockInChunkZ;
		#endregion
		
		byte[] chunkData = GetChunkData(new Vector3(worldX, worldY, worldZ));
		return chunkData[blockInChunkZ * Chunk.Size * Chunk.Size + blockInChunkY * Chunk.Size + blockInChunkX];
    }

    /// <summary>
    /// This method is for determining which chunk a world location belongs to
    /// NOTE: Will not return the chunk data (e.g. for 5,5,5 which is in chunk 0,0,0)
    /// Will be negative: (e.g. for -5,-5,-5 which is in chunk -16,-16,-16)
    /// </summary>
    public Vector3 GetChunkByLoc(Vector3 loc)
    {
		#region Coords
		int x = (int)loc.x; int y = (int)loc.y; int z = (int)loc.z;
		int absX = Math.Abs(x); int absY = Math.Abs(y); int absZ = Math.Abs(z);
		int blockInChunkX = (x < 0 ? (Chunk.Size - absX % Chunk.Size) % Chunk.Size : x % Chunk.Size);
		int blockInChunkY = (y < 0 ? (Chunk.Size - absY % Chunk.Size) % Chunk.Size : y % Chunk.Size);
		int blockInChunkZ = (z < 0 ? (Chunk.Size - absZ % Chunk.Size) % Chunk.Size : z % Chunk.Size);
		int worldX = x - blockInChunkX;
		int worldY = y - blockInChunkY;
		int worldZ = z - blockInChunkZ;
		#endregion
        return new Vector3(worldX, worldY, worldZ);
    }

    /// <summary>
    /// Gets the localized chunk location blocks - important for math on blocks and distributing between multiple chunks
    /// </summary>
    public Vector3 GetBlockLocInChunk(Vector3 loc)
    {
        #region Coords
        int x = (int)loc.x; int y = (int)loc.y; int z = (int)loc.z;
        int absX = Math.Abs(x); int absY = Math.Abs(y); int absZ = Math.Abs(z);
        int blockInChunkX = (x < 0 ? (Chunk.Size - absX % Chunk.Size) % Chunk.Size : x % Chunk.Size);
        int blockInChunkY = (y < 0 ? (Chunk.Size - absY % Chunk.Size) % Chunk.Size : y % Chunk.Size);
        int blockInChunkZ = (z < 0 ? (Chunk.Size - absZ % Chunk.Size) % Chunk.Size : z % Chunk.Size);
        #endregion
        return new Vector3(blockInChunkX, blockInChunkY, blockInChunkZ);
    }
#endregion
#endregion
#region Spawns

	public Vector3 GetSpawnPoint(Team team)
	{
        if (SpawnPoints.Count > 0)
        {
            // Team.Unset picks from every spawn. For a team with no spawns of its own, the code
            // falls through to Vector3.zero.
            if (team == Team.Unset) // Return any valid spawn
            {
                return SpawnPoints[UnityEngine.Random.Range(0, SpawnPoints.Count)].Position;
            }
            else // return random spawn identified as one*our* team
            {
                List<SpawnPoint> validSpawns = new List<SpawnPoint>();
                foreach (SpawnPoint point in SpawnPoints)
                {
                    if (point.Team == team)
                        validSpawns.Add(point);
                }
                if (validSpawns.Count > 0)
                {
                    return validSpawns[UnityEngine.Random.Range(0, validSpawns.Count)].Position;
                }
            }
        }

		//Default position
        Debug.Log("No spawn points found");
		return Vector3.zero;
	}
#endregion
#region Serialization
	
#region Save
	
	/// <summary>
	/// Primary save method for the world - this will write level settings and block changes to files
	/// </summary>
	public void Save()
	{
		Debug.Log("Saving...");
		SaveLevel();
		SaveChanges();
		SaveSpawns();
		Debug.Log("Finished saving.");
	}
	
	private void SaveLevel()
	{
        // Fields are joined with ';' in the order LoadLevelFromAsset reads them: seed, biome,
        // octaves, frequency, amplitude and skybox index.
        using (FileStream fs = System.IO.File.Create(GetDocumentsPath() + "_" + filename_level))
        {
			//Save the level parameters, so we can regenerate the level for clients without us having to send a giant array of changes
            WriteToFile(fs, seed + string.Empty);
            WriteToFile(fs, ";");
            WriteToFile(fs, (int)levelBiome + string.Empty);
            WriteToFile(fs, ";");
            WriteToFile(fs, levelOctaves + string.Empty);
            WriteToFile(fs, ";");
            WriteToFile(fs, levelFrequency.ToString(CultureInfo.InvariantCulture));
            WriteToFile(fs, ";");
            WriteToFile(fs, levelAmplitude + string.Empty);
            WriteToFile(fs, ";");
            WriteToFile(fs, levelSkyBox + string.Empty);
        }
    }
	
	private void SaveSpawns()
	{
		using (FileStream fs = System.IO.File.Create(GetDocumentsPath() + "_" + filename_spawns))
		{
			foreach (SpawnPoint s in SpawnPoints)
			{
				// Each spawn is team;x;y;z and ends with '|', so the text ends with a trailing
				// empty entry that the loaders stop at.
				WriteToFile(fs, string.Format(CultureInfo.InvariantCulture, "{0};{1};{2};{3}", (int)s.Team, s.Position.x, s.Position.y, s.Position.z));
				WriteToFile(fs, "|");
			}
		}
	}
	
	private void SaveChanges()
	{
		using (FileStream fs = System.IO.File.Create(GetDocumentsPath() + "_" + filename_blocks))
		{
			// Every chunk with a mask gets written, whether or not it is cached this session.
			foreach(KeyValuePair<Vector3, byte[]> entry in changeMasks)
			{
				int bytesWritten = 0;
				
				if (changeMasks.ContainsKey(entry.Key))
				{
					// Record layout: 12 bytes of little-endian chunk x, y, z, followed by Size^3
					// mask bytes. With Size 16 that is 12 + 4096 = 4108 bytes.
					byte[] change = new byte[changeSize];
					//Copy the chunk location to the front of the change byte array so we know where to reset it when we load
					CopyIntToByteArray((int)entry.Key.x, ref change, 0);
					CopyIntToByteArray((int)entry.Key.y, ref change, 4);
					CopyIntToByteArray((int)entry.Key.z, ref change, 8);
					
					//Copy the changemask after the chunk location in the change byte array
					Array.Copy(changeMasks[entry.Key], 0, change, 12, changeMasks[entry.Key].Length);
					
					//Finally, write the whole change array and update our bytes written
					fs.Write(change, bytesWritten, change.Length);
					bytesWritten += change.Length;
				}
			}
		}
	}
	
	/// <summary>
	/// Little-endian low byte first, which matches BitConverter.ToInt32 on little-endian platforms
	/// when the file is read back.
	/// </summary>
	private void CopyIntToByteArray(int intToCopy, ref byte[] byteArray, int start = 0)
	{
		byteArray[start] = (byte)intToCopy;
		byteArray[start + 1] = (byte)(intToCopy >> 8);
		byteArray[start + 2] = (byte)(intToCopy >> 16);
		byteArray[start + 3] = (byte)(intToCopy >> 24);
	}
	
	private void WriteToFile(FileStream fs, string val)
	{
		// UTF8Encoding(true) only controls the preamble. GetBytes writes no byte-order mark, so
		// the file is plain UTF-8 text.
		Byte[] info = new UTF8Encoding(true).GetBytes(val);
		fs.Write(info, 0, info.Length);
	}
#endregion

#region Load
	/// <summary>
	/// Load this instance for a server
	/// </summary>
	public void Load()
	{
		world = GameObject.Find("World").GetComponent<World>();
		// The level must be loaded before Start, because Start reads the seed. The skybox index
		// must be a valid index into world.SkyBoxes.
		LoadLevelFromAsset();
		
        LoadChangesFromAsset();
		LoadSpawnsFromAsset();
		RenderSettings.skybox = world.SkyBoxes[levelSkyBox];

		// Start runs after the masks are loaded. It does not clear changeMasks, so the loaded
		// changes are applied when chunks are generated.
		Start(seed);

        if (NetworkManager.IsSingleplayer)
        {
            for (int i = 0; i < 7; i++)
            {
                GameObject bot = Resources.Load("Mobs/Bot") as GameObject;
                GameObject.Instantiate(bot, new Vector3(0, 0, 0), Quaternion.identity);
            }
        }
	}
    
	private void LoadLevel()
	{
		//Load the level settings from the level file, so we don't have to send levels when we're in an MP game
        FileStream file = null;
		StreamReader sr = null;
		try {
			if(System.IO.File.Exists(GetDocumentsPath() + "_" + filename_level))
			{
				file = new FileStream(GetDocumentsPath() + "_" + filename_level, FileMode.OpenOrCreate);
				sr = new StreamReader(file);
                // This reads the settings one per line, but SaveLevel writes them as a single line
                // joined with ';'. Parse errors are logged and not thrown.
                seed = int.Parse(sr.ReadLine());
                levelBiome = (Biome)Enum.Parse(typeof(Biome), sr.ReadLine());
                levelOctaves = int.Parse(sr.ReadLine());
                levelFrequency = float.Parse(sr.ReadLine(), CultureInfo.InvariantCulture);
                levelAmplitude = int.Parse(sr.ReadLine());
			}
		}
		catch(System.Exception e) {
		    Debug.Log(e.ToString());
		}
		finally {
		    if(sr != null) {
		        sr.Close();
		    }
		    if(file != null) {
                file.Close();
		    }
		}
	}

	private void LoadLevelFromAsset(){
		string mapName = LevelName + "_" + filename_level.Replace(".txt",string.Empty);
		TextAsset t = Resources.Load("Maps/" +mapName) as TextAsset;
		// The asset holds six ';' fields: seed, biome name or number, octaves, frequency,
		// amplitude and skybox index. Decimals are written with a dot, whatever the culture.
		string[] words = t.text.Split(';');
		
		seed = int.Parse(words[0]);
		levelBiome = (Biome)Enum.Parse(typeof(Biome), words[1]);
		levelOctaves = int.Parse(words[2]);
		levelFrequency = float.Parse(words[3], CultureInfo.InvariantCulture);
		levelAmplitude = int.Parse(words[4]);
		
		levelSkyBox = int.Parse(words[5]);

	}

    private void LoadChanges()
    {
        //Load block changes from the block file, so we can rebuild the world
        FileStream file = null;
        StreamReader sr = null;
        try
        {
            if (System.IO.File.Exists(GetDocumentsPath() + "_" + filename_blocks))
            {
                file = new FileStream(GetDocumentsPath() + "_" + filename_blocks, FileMode.OpenOrCreate);
                sr = new StreamReader(file);

                byte[] allBytes = new byte[file.Length];
                file.Read(allBytes, 0, Convert.ToInt32(file.Length));
                Debug.Log("Read " + allBytes.Length + " bytes for " + allBytes.Length / changeSize + " changes");

                // Integer division drops a partial record at the end of the file, so a truncated
                // file loads every whole chunk before it.
                var iters = allBytes.Length / changeSize;

                for (int j = 0; j < iters; j++)
                {
                    byte[] changeFile = new byte[changeSize];
                    Array.Copy(allBytes, j * changeSize, changeFile, 0, changeSize);
                    byte[] locX = new byte[4];
                    byte[] locY = new byte[4];
                    byte[] locZ = new byte[4];
                    Array.Copy(changeFile, 0, locX, 0, 4);
                    Array.Copy(changeFile, 4, locY, 0, 4);
                    Array.Copy(changeFile, 8, locZ, 0, 4);
                    int chunkX = BitConverter.ToInt32(locX, 0);
                    int chunkY = BitConverter.ToInt32(locY, 0);
                    int chunkZ = BitConverter.ToInt32(locZ, 0);

                    byte[] chunkData = new byte[Chunk.Size * Chunk.Size * Chunk.Size];
                    Array.Copy(changeFile, 12, chunkData, 0, chunkData.Length);
                    changeMasks[new Vector3(chunkX, chunkY, chunkZ)] = chunkData;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
        finally
        {
            if (sr != null)
            {
                sr.Close();
            }
            if (file != null)
            {
                file.Close();
            }
        }
    }

	private void LoadChangesFromAsset(){
		string mapName = LevelName + "_" + filename_blocks.Replace(".bytes",string.Empty);
		TextAsset t = Resources.Load("Maps/" +mapName) as TextAsset;
		byte[] allBytes = t.bytes;

		Debug.Log("Read " + allBytes.Length + " bytes for " + allBytes.Length / changeSize + " changes");
		
		var iters = allBytes.Length / changeSize;

		for (int j = 0; j < iters; j++)
		{
			byte[] changeFile = new byte[changeSize];
			Array.Copy(allBytes, j * changeSize, changeFile, 0, changeSize);
			byte[] locX = new byte[4];
			byte[] locY = new byte[4];
			byte[] locZ = new byte[4];
			Array.Copy(changeFile, 0, locX, 0, 4);
			Array.Copy(changeFile, 4, locY, 0, 4);
			Array.Copy(changeFile, 8, locZ, 0, 4);
			int chunkX = BitConverter.ToInt32(locX, 0);
			int chunkY = BitConverter.ToInt32(locY, 0);
			int chunkZ = BitConverter.ToInt32(locZ, 0);

			byte[] chunkData = new byte[Chunk.Size * Chunk.Size * Chunk.Size];
			Array.Copy(changeFile, 12, chunkData, 0, chunkData.Length);
			changeMasks[new Vector3(chunkX, chunkY, chunkZ)] = chunkData;
		}
	}
	
#region SP Load
	private void LoadSpawnsFromAsset()
    {
		string mapName = LevelName + "_" + filename_spawns.Replace(".txt",string.Empty);
		TextAsset t = Resources.Load("Maps/" +mapName) as TextAsset;
		string[] spawns = t.text.Split(new char[] { '|' });
		foreach (string s in spawns)
		{
			// Stops at the first empty entry, which is normally the one after the trailing '|'. A
			// stray "||" would drop the spawns after it.
			if (String.IsNullOrEmpty(s))
				break;
			
			string[] raw = s.Split(new char[] { ';' });
			Team team = (Team)int.Parse(raw[0]);
			float x = float.Parse(raw[1], CultureInfo.InvariantCulture);
			float y = float.Parse(raw[2], CultureInfo.InvariantCulture);
			float z = float.Parse(raw[3], CultureInfo.InvariantCulture);
			Vector3 pos = new Vector3(x, y, z);

			SpawnPoints.Add(new SpawnPoint(pos, team));
		}
	}
#endregion
	
	private void LoadSpawns()
	{
		//Load level info about spawns
        FileStream file = null; StreamReader sr = null;
        try
        {
            if (System.IO.File.Exists(GetDocumentsPath() + "_" + filename_spawns))
            {
                file = new FileStream(GetDocumentsPath() + "_" + filename_spawns, FileMode.OpenOrCreate);
                sr = new StreamReader(file);
                String allFile = sr.ReadToEnd();
                string[] spawns = allFile.Split(new char[] { '|' });
                foreach (string s in spawns)
                {
                    if (String.IsNullOrEmpty(s))
                        break;

                    string[] raw = s.Split(new char[] { ';' });
					Team team = (Team)int.Parse(raw[0]);
					float x = float.Parse(raw[1], CultureInfo.InvariantCulture);
					float y = float.Parse(raw[2], CultureInfo.InvariantCulture);
					float z = float.Parse(raw[3], CultureInfo.InvariantCulture);
                    Vector3 pos = new Vector3(x, y, z);

                    SpawnPoints.Add(new SpawnPoint(pos, team));
					Debug.Log("added spawn");
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e.ToString());
        }
        finally
        {
            if (sr != null)
            {
                sr.Close();
            }
            if (file != null)
            {
                file.Close();
            }
        }
    }
#endregion

#region Path Add
	/// <summary>
	/// Gets the Unity persistent documents path
	/// </summary>
	/// <returns>The documents path.</returns>
	public static string GetDocumentsPath()
	{
		string GPath = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
		GPath = GPath.Substring(0, GPath.LastIndexOf('/'));
		// Only the last line decides the path: the persistent data folder plus the WorldName pref.
		// The path above it is computed and then not used.
		return Application.persistentDataPath + "/" + PlayerPrefs.GetString("WorldName");
	}
#endregion
#region Compression
	/// <summary>
	/// Zips the bytes into a compressed value
	/// </summary>
	/// <returns>The bytes.</returns>
	/// <param name="sBuffer">S buffer.</param>
	public static byte[] ZipBytes(byte[] sBuffer)
	{
		System.IO.MemoryStream ms = null;
		BZip2OutputStream zipOut = null;

		byte[] returnValue;
		try
		{
			ms = new MemoryStream();
			// The output is a 4-byte uncompressed length followed by the BZip2 stream. UnzipBytes
			// reads that length to size its buffer.
			var length = sBuffer.Length;
			using (BinaryWriter sw = new BinaryWriter(ms, System.Text.Encoding.ASCII))
			{
				//Write sizes
				sw.Write(length);

				//Zip the data
				zipOut = new BZip2OutputStream(ms);
				zipOut.Write(sBuffer, 0, sBuffer.Length);
				// Closing the BZip2 stream flushes the last block before ms.ToArray takes the
				// bytes.
				zipOut.Close();

				returnValue = ms.ToArray();

				ms.Close();
				sw.Close();
			}

		}
		finally
		{
			if (zipOut != null)
			{
				zipOut.Dispose();
			}
			if (ms != null)
			{
				ms.Dispose();
			}
		}
		return returnValue;
	}

	/// <summary>
	/// Unzips the bytes from a compressed format into an uncompressed format
	/// </summary>
	/// <returns>The bytes.</returns>
	/// <param name="compbytes">Compbytes.</param>
	public static byte[] UnzipBytes(byte[] compbytes)
	{
		Debug.Log(compbytes.Length);
		byte[] unzippedArray;
		MemoryStream sStream = null;
		BZip2InputStream zipIn = null;
		try
		{
			sStream = new MemoryStream(compbytes);
			using (BinaryReader reader = new BinaryReader(sStream, System.Text.Encoding.ASCII))
			{
				// The first four bytes give the size of the output buffer, which is why ZipBytes
				// writes the length before the compressed data.
				int uncompressedSize = reader.ReadInt32();

				zipIn = new BZip2InputStream(sStream);
				byte[] uncompressedBuffer = new byte[uncompressedSize];
				// Only one Read call is made, and its return value is not checked. Whatever that
				// call does not fill stays zero in the returned buffer.
				zipIn.Read(uncompressedBuffer, 0, uncompressedBuffer.Length);
				zipIn.Close();

				sStream.Close();
				unzippedArray = uncompressedBuffer;
				reader.Close();
			}

		}
		finally
		{
			if (zipIn != null)
			{
				zipIn.Dispose();
			}
			if (sStream != null)
			{
				sStream.Dispose();
			}
		}
		return unzippedArray;
	}
#endregion
#endregion
}
