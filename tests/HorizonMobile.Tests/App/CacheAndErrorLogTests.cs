/*
 * Checks the cache writers and the error logger that the app constructs, working on its real
 * files. A cache that was never written reads back as an empty package, and written packages read
 * back through the writers. The error log keeps every logged exception in order, with a public
 * copy under the sdcard folder, and a failed cache write itself ends up in that log. xUnit makes a
 * new instance, and so a new AppHarness, for each test and disposes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HorizonMobile.Tests.Helpers;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;
using Xunit;

namespace HorizonMobile.Tests.App
{
    /// <summary>
    /// The cache writers and the error log as the app builds them (HorizonForAndroidApp's
    /// Construct… methods), on the device's files through PlatformAPIWrapperAndroid.
    /// </summary>
    [Collection(ServerFixture.Collection)]
    public class CacheAndErrorLogTests : IDisposable
    {
        readonly AppHarness _h;

        public CacheAndErrorLogTests(ServerFixture server)
        {
            _h = new AppHarness(server);
        }

        public void Dispose()
        {
            _h.Dispose();
        }

        [Fact]
        public void CacheWritersReadNothingWrittenAsEmptyAndKeepWhatTheyWrite()
        {
            var app = _h.App;
            // No Construct method is used for this writer, so it is built by hand from the app's
            // text reader-writer and serializer; the one instance does both the write and the
            // read.
            var nodesExpanded = new NodesExpandedCacheWriter(app.ConstructAppTextFileReaderWriter(), app.ConstructSerializer());
            Assert.Empty(app.ConstructInspectionsForListCacheWriter().GetFromDisk().InspectionsForList);
            // An unwritten inspection data cache reads back as a package whose ClientOS is an
            // empty string, not null.
            Assert.Equal(string.Empty, app.ConstructInspectionDataCacheWriter().GetFromDisk().ClientOS);
            Assert.Empty(app.ConstructInspectionDataCacheWriterOld().GetFromDisk().InspectionData);
            Assert.Empty(nodesExpanded.GetFromDisk().NodesExpanded);

            app.ConstructInspectionsForListCacheWriter().WriteToDisk(new InspectionsForListPackage { InspectionsForList = new List<InspectionForList> { new InspectionForList { InspectionID = 7, Address = "1 Elm Road" } } });
            var package = new JSONSyncPackage { ClientOS = "Android 9", InspectionData = new List<JSONInspectionData> { new JSONInspectionData { InspectionID = 7, NodesWithData = new List<JSONNodeWithData>(), CustomNotesWithData = new List<JSONCustomNoteWithData>() } } };
            app.ConstructInspectionDataCacheWriter().WriteToDisk(package);
            nodesExpanded.WriteToDisk(new NodesExpandedPackage { NodesExpanded = new List<int> { 3, 5 } });

            Assert.Equal("1 Elm Road", app.ConstructInspectionsForListCacheWriter().GetFromDisk().InspectionsForList.Single().Address);
            Assert.Equal(7, app.ConstructInspectionDataCacheWriter().GetFromDisk().InspectionData.Single().InspectionID);
            Assert.Equal(new[] { 3, 5 }, nodesExpanded.GetFromDisk().NodesExpanded);
            // The inspection list cache is stored in the app's FilesDir under the file name
            // InspectionListCache.
            Assert.True(File.Exists(Path.Combine(app.FilesDir.AbsolutePath, "InspectionListCache")));
        }

        [Fact]
        public void ErrorLogKeepsEveryEntryWithAPublicCopy()
        {
            var app = _h.App;
            // Each exception is logged through its own Construct call, and the read below finds
            // both in order, so logging adds to the stored log rather than replacing it.
            app.ConstructErrorLogger().LogException("first", "Boom", "at A");
            app.ConstructErrorLogger().LogException("second", "Bang", "at B");

            var log = app.ConstructErrorLogger().GetFromDisk();
            Assert.Equal(new[] { "first", "second" }, log.Errors.Select(e => e.CustomMessage));
            Assert.Equal("Bang", log.Errors[1].ErrorMessage);
            // The public copy lies in the sdcard directory of the harness data folder, named by
            // the logger's ERRORLOGFILENAME, and deserializes to the same two-entry
            // HorizonErrorLog.
            var publicCopy = File.ReadAllText(Path.Combine(_h.DataFolder, "sdcard", app.ConstructErrorLogger().ERRORLOGFILENAME));
            Assert.Equal(2, app.ConstructSerializer().Deserialize<HorizonErrorLog>(publicCopy).Errors.Count);

            // A cache that cannot be written (a folder stands where its file goes) is logged.
            Directory.CreateDirectory(Path.Combine(app.FilesDir.AbsolutePath, "InspectionDataCache"));
            // With a directory at the cache's file path the write fails, and its error follows the
            // two entries above, at index 2.
            app.ConstructInspectionDataCacheWriter().WriteToDisk(new JSONSyncPackage());
            Assert.Equal("Error writing InspectionDataCache to disk", app.ConstructErrorLogger().GetFromDisk().Errors[2].CustomMessage);
        }
    }
}
