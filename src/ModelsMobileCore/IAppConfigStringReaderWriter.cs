/*
 * Contract for storing configuration strings by key and reading them back.
 */
namespace ModelsMobileCore
{
    public interface IAppConfigStringReaderWriter
    {
        void WriteConfigString(string key, string value);
        string ReadConfigString(string key);
    }
}
