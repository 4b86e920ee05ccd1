/*
 * Checks helper code without starting a scene: BoundingBox containment, intersection and corner
 * order, the BlockCache zip round trip and ChunkNoise repeatability. RulesTests does not derive
 * from Play, so it runs no frames and makes no data folder.
 */
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void BoundingBoxContainsItsFacesAndIntersectsBoxesItTouches()
    {
        BoundingBox box = new BoundingBox(new Vector3(0, 0, 0), new Vector3(1, 2, 3));
        // Contains includes the boundary, so the max corner 1, 2, 3 counts as inside.
        Assert.True(box.Contains(new Vector3(1, 2, 3)));
        Assert.True(box.Contains(new Vector3(0.5f, 1, 1)));
        Assert.False(box.Contains(new Vector3(0.5f, 2.1f, 1)));

        // Boxes that share only the corner 1, 2, 3 intersect. A gap of 0.5 on y or on z means they
        // do not.
        Assert.True(box.Intersects(new BoundingBox(new Vector3(1, 2, 3), new Vector3(4, 4, 4))));
        Assert.False(box.Intersects(new BoundingBox(new Vector3(0, 2.5f, 0), new Vector3(1, 4, 3))));
        Assert.False(box.Intersects(new BoundingBox(new Vector3(0, 0, 3.5f), new Vector3(1, 2, 4))));
    }

    [Fact]
    public void BoundingBoxCornersAreTheSameBothWays()
    {
        BoundingBox box = new BoundingBox(new Vector3(-1, -2, -3), new Vector3(1, 2, 3));
        Vector3[] corners = new Vector3[BoundingBox.CornerCount];
        box.GetCorners(corners);
        Assert.Equal(box.GetCorners(), corners);
        // Corner 0 takes min x with max y and z, and corner 7 is the min corner.
        Assert.Equal(new Vector3(-1, 2, 3), corners[0]);
        Assert.Equal(new Vector3(-1, -2, -3), corners[7]);
        Assert.Equal(8, corners.Distinct().Count());
        // An array shorter than CornerCount throws.
        Assert.Throws<System.ArgumentOutOfRangeException>(() => box.GetCorners(new Vector3[7]));
    }

    [Fact]
    public void ZippedBytesUnzipToTheSame()
    {
        // i * 7 mod 251 repeats every 251 bytes, so the 20000 bytes compress to less than their
        // length.
        byte[] data = Enumerable.Range(0, 20000).Select(i => (byte)(i * 7 % 251)).ToArray();
        byte[] zipped = BlockCache.ZipBytes(data);
        Assert.True(zipped.Length < data.Length);
        Assert.Equal(data, BlockCache.UnzipBytes(zipped));
    }

    [Fact]
    public void ChunkNoiseFollowsItsSeed()
    {
        // A new ChunkNoise is made for each sample along x = 0 to 63 with z = 3x. Equal arrays
        // therefore show that the same seed gives the same values.
        float[] Heights(int seed) => Enumerable.Range(0, 64).Select(x => new ChunkNoise(seed).GetValue2D(x, x * 3, 2, 0.05f, 10)).ToArray();
        Assert.Equal(Heights(7), Heights(7));
        Assert.NotEqual(Heights(7), Heights(8));
        Assert.True(Heights(7).Distinct().Count() > 32);
        Assert.All(Heights(7), h => Assert.InRange(h, -20, 20));

        float[,,] map = new float[4, 4, 4], again = new float[4, 4, 4];
        // Two maps filled from seed 3 must match, and at least one value must be nonzero.
        new ChunkNoise(3).FillMap3D(map, 0, 0, 1, 10, 1f);
        new ChunkNoise(3).FillMap3D(again, 0, 0, 1, 10, 1f);
        Assert.Equal(map, again);
        Assert.Contains(map.Cast<float>(), v => v != 0);
    }
}
