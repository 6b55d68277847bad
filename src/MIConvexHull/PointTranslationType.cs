namespace MIConvexHull 
{
	/// <summary>
	/// Specifies how points are translated.
	/// </summary>
	public enum PointTranslationType
	{
		/// <summary>
		/// Points are not translated.
		/// </summary>
		None,	

		/// <summary>
		/// Points are translated by the internal algorithm for computational reasons.
		/// <para>This doesn't make much of a difference in most cases but will decrease extrapolation precision for convex hull facets.</para>
		/// </summary>
		TranslateInternal
	};
}
