namespace valvivex.lib.Interfaces
{
    /// <summary>
    /// Marks the advert banner tool that a part provides to the container.
    /// </summary>
    public interface IAdvert2Tool
    {
    }
}
