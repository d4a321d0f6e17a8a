namespace FileHandler
{
    /// <summary>
    /// A table file of a .vcx package: a .vbn binary table or a .vdb text table.
    /// </summary>
    public abstract class VFile
    {
        public abstract byte[] GetAsBinary();
    }
}
