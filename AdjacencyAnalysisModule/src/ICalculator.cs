/*
 * Defines the arithmetic and zero test the sparse matrix uses for its generic values.
 */
namespace AdjacencyAnalysisModule
{
    public interface ICalculator<T>
    {
        T Add(T val1, T val2);
        T Multiple(T val1, T val2);
        T Reciprocal(T val);
        T Negate(T val);
        bool Eq(T val1, T val2);
        bool IsZero(T val);
    }

}
