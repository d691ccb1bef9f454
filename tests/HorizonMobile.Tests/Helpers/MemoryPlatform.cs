using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ModelsMobileCore;

namespace HorizonMobile.Tests.Helpers
{
    /// <summary>
    /// Test double of the app's platform wrapper for library tests: settings and private text
    /// files in memory (a missing setting reads as string.Empty, a missing file throws
    /// FileNotFoundException, as on the device), and a connection that Connected switches.
    /// </summary>
    public class MemoryPlatform : IAppConfigStringReaderWriter, IAppTextFileReaderWriter, IInternetConnectionChecker
    {
        public Dictionary<string, string> Settings = new Dictionary<string, string>();
        public Dictionary<string, string> Files = new Dictionary<string, string>();
        public bool Connected = true;

        public void WriteConfigString(string key, string value) { Settings[key] = value; }

        public string ReadConfigString(string key) { return Settings.TryGetValue(key, out var value) ? value : string.Empty; }

        public void WriteTextFile(string filename, string value) { Files[filename] = value; }

        public string ReadTextFile(string filename)
        {
            if (!Files.TryGetValue(filename, out var value))
                throw new FileNotFoundException(filename);
            return value;
        }

        public void WritePublicTextFile(string filename, string value) { Files["public/" + filename] = value; }

        public Task<bool> InternetConnectionExists() { return Task.FromResult(Connected); }
    }
}
