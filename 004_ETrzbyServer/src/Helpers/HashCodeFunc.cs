namespace ETrzbyServer.Helpers
{
    /// <summary>
    /// Gives the hash code of an object; used by <see cref="ComparisonBasedEqualityComparer{T}"/>.
    /// </summary>
    internal delegate int HashCodeFunc<in T>(T obj);
}
