/*
 * Contract for reading and writing named text files, with a separate write for public files.
 */
namespace ModelsMobileCore
{
    public interface IAppTextFileReaderWriter
    {
        void WriteTextFile(string filename, string value);
        string ReadTextFile(string filename);
        void WritePublicTextFile(string filename, string value);
    }
}
