namespace RenteNor
{
    /// <summary>
    /// The root folder ObjectStorage keeps its files under.
    /// </summary>
    public interface DataPath
    {
        string Path { get; }
    }
}
