namespace mivaVel.ContentConverter
{
    /// <summary>
    /// Each method takes a directory path and returns a bool result.
    /// </summary>
    public interface IConverter
    {
        bool Deserialize(string dir);

        bool Serialize(string dir);

        //Check if the version is correct.
        bool CheckVersion(string dir, string ver);
    }
}
