using System;
using UnityEngine;

/// <summary>
/// Axis-aligned box given by its Min and Max corners; Min is assumed to be no greater than Max on
/// every axis.
/// </summary>
public class BoundingBox : IEquatable<BoundingBox>
{
	/// <summary>
	/// The bounding Box
	/// </summary>

	public Vector3 Min;
	public Vector3 Max;

	public const int CornerCount = 8;

	public BoundingBox(Vector3 min, Vector3 max)
	{
		this.Min = min;
		this.Max = max;
	}

    /// <summary>
    /// Checks if this AABB contains a point
    /// </summary>
    /// <param name="point">Point to check</param>
    /// <returns></returns>
    public bool Contains(Vector3 point)
    {
        // The faces count as inside, so a point on the surface is contained.
        if (point.x < this.Min.x || point.x > this.Max.x || point.y < this.Min.y || point.y > this.Max.y || point.z < this.Min.z || point.z > this.Max.z)
            return false;

        return true;
    }

    /// <summary>
    /// Indicates whether the current object is equal to another object of the same type.
    /// </summary>
    /// <param name="other">An object to compare with this object.</param>
    /// <returns>
    /// true if the current object is equal to the other parameter; otherwise, false.
    /// </returns>
    public bool Equals(BoundingBox other)
    {
        // Uses Unity's Vector3 ==, which compares within a small tolerance, while GetHashCode uses
        // exact values, so boxes that are equal here can hash differently.
        return Min == other.Min && Max == other.Max;
    }

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="obj">The object to compare with the current object.</param>
    /// <returns>
    /// true if the specified object is equal to the current object; otherwise, false.
    /// </returns>
    public override bool Equals(object obj)
    {
        return obj is BoundingBox ? Equals((BoundingBox)obj) : false;
    }

    /// <summary>
    /// Gets the corners for this box
    /// </summary>
    /// <returns></returns>
    public Vector3[] GetCorners()
    {
        // Corners 0 to 3 lie on the Max.z face and 4 to 7 on the Min.z face, each going clockwise
        // from top left; the overload below writes the same order.
        return new Vector3[] 
        {
            new Vector3(this.Min.x, this.Max.y, this.Max.z),
            new Vector3(this.Max.x, this.Max.y, this.Max.z),
            new Vector3(this.Max.x, this.Min.y, this.Max.z),
            new Vector3(this.Min.x, this.Min.y, this.Max.z),
            new Vector3(this.Min.x, this.Max.y, this.Min.z),
            new Vector3(this.Max.x, this.Max.y, this.Min.z),
            new Vector3(this.Max.x, this.Min.y, this.Min.z),
            new Vector3(this.Min.x, this.Min.y, this.Min.z)
        };
    }

    /// <summary>
    /// Gets the corners for this box
    /// </summary>
    /// <returns></returns>
    public void GetCorners(Vector3[] corners)
    {
        if (corners == null)
            throw new ArgumentNullException("corners");
        if (corners.Length < CornerCount)
			throw new ArgumentOutOfRangeException("corners", "Not Enought Corners");

        corners[0].x = this.Min.x; corners[0].y = this.Max.y; corners[0].z = this.Max.z;
        corners[1].x = this.Max.x; corners[1].y = this.Max.y; corners[1].z = this.Max.z;
        corners[2].x = this.Max.x; corners[2].y = this.Min.y; corners[2].z = this.Max.z;
        corners[3].x = this.Min.x; corners[3].y = this.Min.y; corners[3].z = this.Max.z;
        corners[4].x = this.Min.x; corners[4].y = this.Max.y; corners[4].z = this.Min.z;
        corners[5].x = this.Max.x; corners[5].y = this.Max.y; corners[5].z = this.Min.z;
        corners[6].x = this.Max.x; corners[6].y = this.Min.y; corners[6].z = this.Min.z;
        corners[7].x = this.Min.x; corners[7].y = this.Min.y; corners[7].z = this.Min.z;
    }

    /// <summary>
    /// Returns the hash code for this instance.
    /// </summary>
    /// <returns>
    /// A 32-bit signed integer that is the hash code for this instance.
    /// </returns>
    public override int GetHashCode()
    {
        // Adding the two hashes makes a box with Min and Max swapped hash the same, which is
        // allowed for hash codes.
        return this.Min.GetHashCode() + this.Max.GetHashCode();
    }

    /// <summary>
    /// Checks if two BoundingBoxes overlap
    /// </summary>
    /// <param name="box">The box to check. This is the box that you are checking for intersections against the current instance.</param>
    /// <returns>True if the boundingboxes intersect</returns>
    public bool Intersects(BoundingBox box)
    {
        bool result;
        this.Intersects(ref box, out result);
        return result;
    }

    /// <summary>
    /// Checks if two BoundingBoxes overlap
    /// </summary>
    /// <param name="box">The box to check. This is the box that you are checking for intersections against the current instance.</param>
    /// <param name="result">True if the boundingboxes intersect</param>
    public void Intersects(ref BoundingBox box, out bool result)
    {
        // Boxes that only touch on a face count as intersecting, since every test uses >= and <=.
        if ((this.Max.x >= box.Min.x) && (this.Min.x <= box.Max.x))
        {
            if ((this.Max.y < box.Min.y) || (this.Min.y > box.Max.y))
            {
                result = false;
                return;
            }

            result = (this.Max.z >= box.Min.z) && (this.Min.z <= box.Max.z);
            return;
        }

        result = false;
        return;
    }
}
