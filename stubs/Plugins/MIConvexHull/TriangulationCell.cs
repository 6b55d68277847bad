// Stand-in for MIConvexHull's TriangulationCell (the package is not served here): the type ITriangulation names, with its constraints and no members, as nothing calls any.
namespace MIConvexHull
{
    public abstract class TriangulationCell<TVertex, TCell>
        where TVertex : IVertex
        where TCell : TriangulationCell<TVertex, TCell>
    {
    }
}
