/*
 * Persists one JSONSyncPackage as a named app text file through injected file, serializer and
 * logger services, using the protobuf-side serializer interface. WriteToDisk serializes the whole
 * package and overwrites the file. GetFromDisk reads and deserializes it, tries once more if that
 * throws, and on a second failure returns a freshly built empty package instead of throwing. Both
 * methods use the same file name, so what one writes the other reads back.
 */
using System;
using System.Collections.Generic;
using ModelsMobileCoreProtobuf;

namespace ModelsMobileCore
{
    public class InspectionDataCacheWriter : IInspectionDataCacheWriter
    {
        /// <summary>
        /// Exposed as a public property so other code can read it; the same name string is used by
        /// JSONInspectionDataCacheWriter.
        /// </summary>
        public String INSPECTIONDATACACHEFILENAME { get { return "InspectionDataCache"; } }
        private IAppTextFileReaderWriter _fileWriter;
        private IHorizonProtoBufferSerializable _serializer;
        private IHorizonErrorLogger _errorLogger;

        public InspectionDataCacheWriter(IAppTextFileReaderWriter fileWriter, IHorizonProtoBufferSerializable serializer, IHorizonErrorLogger errorLogger)
        {
            _fileWriter = fileWriter;
            _serializer = serializer;
            _errorLogger = errorLogger;
        }

        public void WriteToDisk(ModelsMobileCoreProtobuf.JSONSyncPackage cache)
        {
            try
            {
                // A failed write leaves the previous file contents in place and is logged, not
                // rethrown.
                _fileWriter.WriteTextFile(INSPECTIONDATACACHEFILENAME, _serializer.Serialize(cache));
            }
            catch (Exception ex)
            {
                _errorLogger.LogException("Error writing InspectionDataCache to disk", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Exceptions from reading or deserializing are swallowed. The identical read is repeated
        /// once, and only a second exception produces the empty fallback package.
        /// </summary>
        public ModelsMobileCoreProtobuf.JSONSyncPackage GetFromDisk()
        {
            JSONSyncPackage package;
            try
            {
                package = _serializer.Deserialize(_fileWriter.ReadTextFile(INSPECTIONDATACACHEFILENAME));
            }
            catch
            {
                try
                {
                    package = _serializer.Deserialize(_fileWriter.ReadTextFile(INSPECTIONDATACACHEFILENAME));
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                    // couldn't deserialize for some reason so return a new empty list as if there's nothing in the local cache
                    return new JSONSyncPackage
                    {
                        InspectionData = new List<JSONInspectionData>(),
                        UserID = new Guid(),
                        ClientOS = String.Empty,
                        HorizonClientVersion = ""
                    };
                }
            }
            package.FixNullPhotoLists();
            // Only a package read from the file reaches this point after FixNullPhotoLists; the
            // fallback returns earlier without that call.
            return package;
        }

    }
}
