/*
 * Stores a JSONSyncPackage in a text file, like InspectionDataCacheWriter, but with the general
 * IHorizonSerializable JSON serializer. Before each write it reads the current file, so that if
 * the write fails the old contents can be logged alongside the error. Reading tries twice and
 * falls back to an empty package when both attempts throw.
 */
using System;
using System.Collections.Generic;
using ModelsMobileCoreProtobuf;

namespace ModelsMobileCore
{
    public class JSONInspectionDataCacheWriter : IInspectionDataCacheWriter
    {
        public String INSPECTIONDATACACHEFILENAME { get { return "InspectionDataCache"; } }
        private IAppTextFileReaderWriter _fileWriter;
        private IHorizonSerializable _serializer;
        private IHorizonErrorLogger _errorLogger;

        public JSONInspectionDataCacheWriter(IAppTextFileReaderWriter fileWriter, IHorizonSerializable serializer, IHorizonErrorLogger errorLogger)
        {
            _fileWriter = fileWriter;
            _serializer = serializer;
            _errorLogger = errorLogger;
        }

        public void WriteToDisk(ModelsMobileCoreProtobuf.JSONSyncPackage cache)
        {
            // Starts as a blank package so the catch block has something to serialize even if the
            // read below does not complete.
            var keepCopy = new JSONSyncPackage();
            try
            {
                // The read comes before the write so that this captures the pre-write state, which
                // the second log entry records.
                keepCopy = this.GetFromDisk();
                _fileWriter.WriteTextFile(INSPECTIONDATACACHEFILENAME, _serializer.Serialize(cache));
            }
            catch(Exception ex)
            {
                _errorLogger.LogException("Error writing InspectionDataCache to disk, pre-serialized state follows in next log entry", ex.Message, ex.StackTrace);
                // The saved state goes in the message argument of a second log call, with fixed
                // text for the other two arguments.
                _errorLogger.LogException(_serializer.Serialize(keepCopy), "Pre-update state.", "None");
            }
        }

        public ModelsMobileCoreProtobuf.JSONSyncPackage GetFromDisk()
        {
            JSONSyncPackage package;
            try
            {
                package = _serializer.Deserialize<JSONSyncPackage>(_fileWriter.ReadTextFile(INSPECTIONDATACACHEFILENAME));
            }
            catch
            {
                try
                {
                    package = _serializer.Deserialize<JSONSyncPackage>(_fileWriter.ReadTextFile(INSPECTIONDATACACHEFILENAME));
                }
                catch
                {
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
            // Unlike InspectionDataCacheWriter, no FixNullPhotoLists call is made on the loaded
            // package.
            return package;
        }

    }
}
