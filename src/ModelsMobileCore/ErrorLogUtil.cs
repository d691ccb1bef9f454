/*
 * Keeps an error log as a serialized list of entries in a text file. Each LogException call reads
 * the whole log back through GetFromDisk, appends one timestamped entry, and writes the full log
 * again to both the app file and a public file of the same name. GetFromDisk falls back to an
 * empty log when reading or deserializing throws or yields null, so a missing or unreadable file
 * starts a fresh log. The file reader-writer and serializer come in through the constructor.
 */
using System.Diagnostics;
using System;
using ServiceStack.Text;
using System.Collections.Generic;

namespace ModelsMobileCore
{
    public class ErrorLogUtil : IHorizonErrorLogger
    {
        private IHorizonSerializable _serializer;
        private IAppTextFileReaderWriter _fileWriter;

        public ErrorLogUtil(IAppTextFileReaderWriter fileWriter, IHorizonSerializable serializer)
        {
            _fileWriter = fileWriter;
            _serializer = serializer;
        }

        public void LogException(string customMessage, string errorMessage, string stackTrace)
        {
            // Reading first keeps earlier entries; if the read fails, the empty log returned means
            // the writes below replace the old file with only this entry.
            var log = GetFromDisk();
            log.Errors.Add(new ErrorLogEntry
            {
                CustomMessage = customMessage,
                ErrorMessage = errorMessage,
                StackTrace = stackTrace,
                DateCreated = System.DateTime.Now
            });

            // Kept in the app's files, where GetFromDisk reads it, and copied to a public file
            // that other apps (the e-mail app) can read.
            WriteToDisk(log);
            _fileWriter.WritePublicTextFile(ERRORLOGFILENAME, _serializer.Serialize(log));
        }

        /// <summary>
        /// The same name is used for the private and the public copy.
        /// </summary>
        public string ERRORLOGFILENAME
        {
            get
            {
                return "HorizonLog";
            }
        }

        private void WriteToDisk(HorizonErrorLog log)
        {
            _fileWriter.WriteTextFile(ERRORLOGFILENAME, _serializer.Serialize(log));
        }

        public HorizonErrorLog GetFromDisk()
        {
            HorizonErrorLog log = new HorizonErrorLog { Errors = new List<ErrorLogEntry>() };

            try
            {
                // Any exception from reading or deserializing is caught below and replaced by an
                // empty log.
                log = _serializer.Deserialize<HorizonErrorLog>(_fileWriter.ReadTextFile(ERRORLOGFILENAME));
            }
            catch
            {
                log = new HorizonErrorLog { Errors = new List<ErrorLogEntry>() };
            }

            // A null result is also replaced, so callers always receive a log object.
            if (log == null)
            {
                log = new HorizonErrorLog { Errors = new List<ErrorLogEntry>() };
            }

            return log;
        }
    }

    public class HorizonErrorLog
    {
        public List<ErrorLogEntry> Errors { get; set; }
    }

    public class ErrorLogEntry
    {
        public string CustomMessage { get; set; }
        public string ErrorMessage { get; set; }
        public string StackTrace { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
