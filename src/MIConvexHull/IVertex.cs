namespace MIConvexHull 
{
	/// <summary>
	/// Represents a point in multi-dimensional space.
	/// <para>Class users must implement this interface on their own vertex (point) class.</para>
	/// </summary>
	public interface IVertex
	{
		/// <summary>
		/// Gets the position/location of this point in multidimensional space.
		/// </summary>
		double[] Position { get; }
	}
}
