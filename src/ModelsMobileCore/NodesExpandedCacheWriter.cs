/*
 * Saves the list of expanded node ids as serialized text in one app file, and reads it back.
 * WriteToDisk serializes the package with the injected serializer and writes it under a fixed file
 * name. GetFromDisk reads and deserializes that same file, and falls back to an empty list when
 * the result is null or any step throws, so callers always get a non-null package.
 */
using ModelsMobileCore;
using System;
using System.Collections.Generic;

namespace ModelsMobileCore
{
    public class NodesExpandedPackage
    {
        public List<int> NodesExpanded { get; set; }
    }
    public class NodesExpandedCacheWriter : INodesExpandedDataCacheWriter
    {
        private const string NODESEXPANDEDCACHEFILENAME = "NodesExpandedCache";
        private IAppTextFileReaderWriter _fileWriter;
        private IHorizonSerializable _serializer;

        public NodesExpandedCacheWriter(IAppTextFileReaderWriter fileWriter, IHorizonSerializable serializer)
        {
            _fileWriter = fileWriter;
            _serializer = serializer;
        }

        public void WriteToDisk(NodesExpandedPackage cache)
        {
            string serialized = _serializer.Serialize(cache);
            _fileWriter.WriteTextFile(NODESEXPANDEDCACHEFILENAME, serialized);
        }


        public NodesExpandedPackage GetFromDisk()
        {
            try
            {
                string serialized = _fileWriter.ReadTextFile(NODESEXPANDEDCACHEFILENAME);
                NodesExpandedPackage package = _serializer.Deserialize<NodesExpandedPackage>(serialized);
                if (package == null)
                    package = new NodesExpandedPackage { NodesExpanded = new List<int>() };

                return package;
            } catch(Exception ex)
            {
                // Any exception from the reader or the serializer is swallowed here, so a failure
                // looks the same to callers as an empty cache.
                return new NodesExpandedPackage { NodesExpanded = new List<int>() };
            }
        }
	}
}
