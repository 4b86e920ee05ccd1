/*
 * Loads Facility through the map choice and checks the world it builds. The tests cover the spawns
 * and bots, the chunk meshes around the player, the chunks loaded while flying, block writes and
 * their redraw, the saved files, reloading with L and the smaller view at low quality. ChunkAt
 * finds the Chunk object whose Position equals the corner World.Cache reports for a block. Mesh
 * checks therefore read the drawn chunk, while GetBlock reads the stored block.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests : InGame
{
    [Fact]
    public void TheChosenMapLoadsAndThePlayerLandsOnItsGround()
    {
        StartMap();
        Assert.Equal("Facility", BlockCache.LevelName);
        Assert.True(World.Cache.Started);
        Assert.Equal(3, World.Cache.SpawnPoints.Count);
        // The player starts at one of the three spawns, with seven bots.
        Assert.Contains(World.Cache.SpawnPoints, s => s.Position.x == Player.transform.position.x && s.Position.z == Player.transform.position.z);
        Assert.Equal(7, GameObject.FindGameObjectsWithTag("Enemy").Length);
        WaitForChunks();
        Vector3 feet = Player.transform.position;
        // Once the chunks are made, the player must not move for 0.5 s, so it is already standing.
        Host.Wait(0.5f);
        Assert.Equal(feet, Player.transform.position);
        Assert.NotEqual((int)BlockType.Air, World.GetBlock(Cell(feet + Vector3.down * 1.5f)));
        Assert.Equal((int)BlockType.Air, World.GetBlock(Cell(feet + Vector3.up * 0.5f)));
    }

    Chunk ChunkAt(Vector3 block)
    {
        Vector3 corner = World.Cache.GetChunkByLoc(block);
        // First throws if no chunk object has that corner.
        return Scene.Active.Select(g => g.GetComponent<Chunk>()).First(c => c != null && c.Position == corner);
    }

    [Fact]
    public void TheChunksAroundThePlayerAreDrawn()
    {
        StartMap();
        WaitForChunks();
        Vector3 ground = Cell(Player.transform.position + Vector3.down * 1.5f);
        Assert.NotEqual((int)BlockType.Air, World.GetBlock(ground));
        Assert.Equal((int)BlockType.Air, World.GetBlock(ground + Vector3.up));
        // The cell above the ground, relative to the chunk's corner, is where the ground block's
        // top face has a vertex in the chunk's local space.
        Vector3 top = ground + Vector3.up - ChunkAt(ground).Position;
        Mesh mesh = ChunkAt(ground).GetComponent<MeshFilter>().mesh;
        Assert.Contains(top, mesh.vertices);
        // Each face has 4 vertices and 6 triangle indices. For example, 24 vertices give 36
        // indices.
        Assert.Equal(mesh.vertices.Length / 4 * 6, mesh.triangles.Length);
        Assert.Equal(mesh.vertices.Length, mesh.uv.Length);
        // 40 blocks up, the chunk is all air and its mesh has no vertices.
        Assert.Empty(ChunkAt(ground + Vector3.up * 40).GetComponent<MeshFilter>().mesh.vertices);
    }

    [Fact]
    public void FlyingAChunkUpAcrossAndOnLoadsTheChunksThatComeIntoView()
    {
        StartMap(false);
        WaitForChunks();
        Do("key Tab");
        foreach (Vector3 step in new[] { Vector3.up, Vector3.right, Vector3.forward })
        {
            Player.transform.position += step * Chunk.Size;
            Host.Wait(0);
            WaitForChunks();
            // Every chunk within 4 on each axis of the player's rounded chunk position must be
            // loaded, 9 × 9 × 9 = 729 of them.
            Vector3 at = Player.transform.position / Chunk.Size;
            Vector3[] loaded = Scene.Active.Select(g => g.GetComponent<Chunk>()).Where(c => c != null).Select(c => c.Position).ToArray();
            for (int x = -4; x <= 4; x++)
                for (int y = -4; y <= 4; y++)
                    for (int z = -4; z <= 4; z++)
                        Assert.Contains(new Vector3(Mathf.RoundToInt(at.x) + x, Mathf.RoundToInt(at.y) + y, Mathf.RoundToInt(at.z) + z) * Chunk.Size, loaded);
        }
    }

    [Fact]
    public void ASetBlockReadsBackAndRedrawsItsChunk()
    {
        StartMap();
        WaitForChunks();
        // Three blocks off the player on x and z at height 30, the chunk starts empty.
        Vector3 high = new Vector3(Mathf.Floor(Player.transform.position.x) + 3, 30, Mathf.Floor(Player.transform.position.z) + 3);
        Assert.Empty(ChunkAt(high).GetComponent<MeshFilter>().mesh.vertices);
        World.SetBlock(high, (byte)BlockType.Stone);
        Assert.Equal((int)BlockType.Stone, World.GetBlock(high));
        // A lone stone draws all six faces, 6 × 4 = 24 vertices.
        Assert.Equal(24, ChunkAt(high).GetComponent<MeshFilter>().mesh.vertices.Length);
    }

    [Fact]
    public void SaveWritesTheLevelTheChangesAndTheSpawnsAddedWithF9ToF12()
    {
        // On a system that writes decimals with a comma, the map files still read and save with a dot.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        StartMap(false);
        // F11 clears the spawns, and F9, F10 and F12 then add spawns at the player's spot.
        // spawns.txt lists them with the leading values 1, 2 and 0.
        Do("key F11", "key F9", "key F10", "key F12");
        Vector3 at = Player.transform.position;
        // The player starts at whichever of the three spawn x values was chosen.
        Assert.Contains(at.x, new[] { 8.5f, -23.5f, 40.5f });
        World.SetBlock(new Vector3(0, 30, 0), (byte)BlockType.Glass);
        // Nine chunks on, in the same ring slot: the first chunk leaves the cache, its change stays.
        World.SetBlock(new Vector3(9 * 16, 30, 0), (byte)BlockType.Glass);
        Do("click \"Toggle Menu\"", "click Save");
        string prefix = Path.Combine(Application.persistentDataPath, "Test World_");
        Assert.Equal("1111;0;2;0.03;8;0", File.ReadAllText(prefix + "level.txt"));
        // Invariant formatting keeps the dot even under de-DE.
        string spot = FormattableString.Invariant($";{at.x};{at.y};{at.z}|");
        Assert.Equal("1" + spot + "2" + spot + "0" + spot, File.ReadAllText(prefix + "spawns.txt"));
        byte[] changes = File.ReadAllBytes(prefix + "blocks.bytes");
        // The file holds two changed chunks, each a 12-byte header plus 16 × 16 × 16 = 4096 block
        // bytes, so 2 × 4108 = 8216 bytes.
        Assert.Equal(2 * (12 + 16 * 16 * 16), changes.Length);
        // The first header is three little-endian ints 0, 16, 0, the corner of the chunk holding
        // 0, 30, 0.
        Assert.Equal(new byte[] { 0, 0, 0, 0, 16, 0, 0, 0, 0, 0, 0, 0 }, changes.Take(12));
        // Block 0, 30, 0 is 14 up in its chunk with x and z 0, so its byte is at 12 + 14 * 16. One
        // step in y is 16 bytes.
        Assert.Equal((byte)BlockType.Glass, changes[12 + 14 * 16]);
        // Every other block byte is 255, so each chunk carries exactly one change.
        Assert.Equal(2 * (16 * 16 * 16 - 1), changes.Count(b => b == 255));
    }

    [Fact]
    public void LLoadsTheMapAgain()
    {
        StartMap(false);
        Do("key F11");
        Assert.Empty(World.Cache.SpawnPoints);
        Do("key L");
        Assert.Equal(3, World.Cache.SpawnPoints.Count);
        // After L, the three spawns are back, the lowest at y -4.
        Assert.Equal(-4f, World.Cache.SpawnPoints.Min(s => s.Position.y), 0);
    }

    [Fact]
    public void LowQualityLoadsFewerChunksAndSeesLessFar()
    {
        StartMap(true, GraphicsQuality.Low);
        // Low quality sets the far clip to 30 and the fog end to 20, and loads 5 × 5 × 5 = 125
        // chunks.
        Assert.Equal(30, Camera.main.farClipPlane);
        Assert.Equal(20, RenderSettings.fogEndDistance);
        Assert.Equal(5 * 5 * 5, Scene.Active.Count(g => g.GetComponent<Chunk>() != null));
    }
}
