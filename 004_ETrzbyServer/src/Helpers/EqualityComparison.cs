namespace ETrzbyServer.Helpers
{
    /// <summary>
    /// Tells whether two objects are equal; used by <see cref="ComparisonBasedEqualityComparer{T}"/>.
    /// </summary>
    internal delegate bool EqualityComparison<in T>(T x, T y);
}
