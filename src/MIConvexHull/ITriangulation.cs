using System.Collections.Generic;

namespace MIConvexHull 
{
	/// <summary>
	/// Provides access to the triangulation cells.
	/// </summary>
	public interface ITriangulation<TVertex, TCell> where TVertex : IVertex where TCell : TriangulationCell<TVertex, TCell>, new()
	{
		/// <summary>
		/// Gets the cells of the triangulation.
		/// </summary>
		IEnumerable<TCell> Cells { get; }
	}
}
