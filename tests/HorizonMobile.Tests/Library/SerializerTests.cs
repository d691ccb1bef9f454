/*
 * Round-trips a sync package through the JSON helper, the protobuf helper and the unbound-photo
 * helper, each as text and as compressed bytes. CompressionToMemoryUtil does the compression.
 * Package builds a note with quoted text and a photo containing byte 255, plus a synced node with
 * a photo, so both escaping and the full byte range get checked. The cases also record that
 * protobuf turns empty lists into null and that FixNullPhotoLists restores them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using HorizonMobile.Tests.Helpers;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;
using Xunit;

namespace HorizonMobile.Tests.Library
{
    public class SerializerTests
    {
        private static JSONSyncPackage Package()
        {
            // The note has a Guid, so it is a sent note. Its photo has bytes 1, 2 and 255, which
            // AssertSamePackage reads back.
            var note = CategoryTree.NoteData(0, 1, 3, 100, Guid.NewGuid());
            note.FreeFormNote = "Cracked tile, \"see photo\"";
            note.Photos.Add(new JSONPhoto { PK_InspectionImageID = Guid.NewGuid(), Photo = new byte[] { 1, 2, 255 }, Caption = "roof" });
            var node = CategoryTree.NodeData(1000, synced: true);
            node.Photos.Add(new JSONPhoto { Photo = new byte[] { 7 } });
            var package = CategoryTree.Package(CategoryTree.Data(7, node, note));
            package.UserID = Guid.NewGuid();
            package.ClientOS = "Android";
            return package;
        }

        /// <summary>
        /// The package carries no empty list (those come back null from protobuf), so equal JSON
        /// means equal content.
        /// </summary>
        private static void AssertSamePackage(JSONSyncPackage expected, JSONSyncPackage actual)
        {
            // Comparing the JSON text checks every field at once, nested lists included.
            Assert.Equal(new JSONHelper().Serialize(expected), new JSONHelper().Serialize(actual));
            // The photo bytes are checked directly as well.
            Assert.Equal(new byte[] { 1, 2, 255 }, actual.InspectionData[0].CustomNotesWithData[0].Photos[0].Photo);
        }

        [Fact]
        public void JsonHelperRoundTripsAPackageAsTextAndCompressed()
        {
            var package = Package();
            var helper = new JSONHelper(new CompressionToMemoryUtil());

            string json = helper.Serialize(package);
            AssertSamePackage(package, helper.Deserialize<JSONSyncPackage>(json));

            byte[] compressed = helper.InMemorySerializeAndCompress(package);
            // 0x1f 0x8b is the gzip header, so the compressed form is standard gzip.
            Assert.Equal(new byte[] { 0x1f, 0x8b }, compressed[..2]);
            AssertSamePackage(package, helper.InMemoryDeserializeAndDecompress<JSONSyncPackage>(compressed));

            // The compressed stream itself can be read back, from its start.
            var compresser = new CompressionToMemoryUtil();
            // The already-compressed bytes go through a second compress and then a decompress, and
            // must come out exactly as they went in.
            var stream = compresser.DecompressToStream(compresser.CompressToStream(new MemoryStream(compressed)));
            Assert.Equal(compressed, ((MemoryStream)stream).ToArray());
        }

        [Fact]
        public void ProtoBufHelperRoundTripsAPackageAsBase64AndCompressed()
        {
            var package = Package();
            var helper = new ProtoBufHelper(new CompressionToMemoryUtil());

            // The protobuf helper's text form is Base64.
            string base64 = helper.Serialize(package);
            AssertSamePackage(package, helper.Deserialize(base64));

            byte[] compressed = helper.InMemorySerializeAndCompress(package);
            // The compressed form holds the Base64 text, not the raw protobuf bytes.
            Assert.Equal(base64, Encoding.UTF8.GetString(((MemoryStream)new CompressionToMemoryUtil().DecompressToStream(new MemoryStream(compressed))).ToArray()));
            AssertSamePackage(package, helper.InMemoryDeserializeAndDecompress(compressed));
        }

        [Fact]
        public void EmptyListsComeBackNullUntilFixNullPhotoListsFillsThem()
        {
            var helper = new ProtoBufHelper();
            // One node with no photos and no notes: after the round trip, its empty lists come
            // back null.
            var back = helper.Deserialize(helper.Serialize(CategoryTree.Package(CategoryTree.Data(7, CategoryTree.NodeData(1)))));
            var none = helper.Deserialize(helper.Serialize(CategoryTree.Package()));

            var inspection = back.InspectionData[0];
            Assert.Null(inspection.CustomNotesWithData);
            Assert.Null(inspection.NodesWithData[0].Photos);
            Assert.Null(none.InspectionData);
            // FixNullPhotoLists replaces null lists with empty ones, both inside inspections and
            // at package level.
            back.FixNullPhotoLists();
            none.FixNullPhotoLists();
            Assert.Empty(inspection.CustomNotesWithData);
            Assert.Empty(inspection.NodesWithData[0].Photos);
            Assert.Empty(none.InspectionData);
        }

        [Fact]
        public void UnboundPhotosHelperRoundTripsAsBase64AndCompressed()
        {
            // Key 8 has an empty list, and the JSON comparison below requires it to come back in
            // the same form.
            var package = new UnboundPhotoSyncPackage
            {
                UserID = Guid.NewGuid(),
                UnboundPhotos = new Dictionary<int, List<JSONPhoto>>
                {
                    { 7, new List<JSONPhoto> { new JSONPhoto { PK_InspectionImageID = Guid.NewGuid(), Photo = new byte[] { 9, 8 }, Filename = "a.jpg", IsDirty = true } } },
                    { 8, new List<JSONPhoto>() }
                }
            };
            var helper = new ProtoBufUnboundPhotosHelper(new CompressionToMemoryUtil());

            // The plain route and the compressed route must each return an equal package.
            foreach (var back in new[] { helper.Deserialize(helper.Serialize(package)), helper.InMemoryDeserializeAndDecompress(helper.InMemorySerializeAndCompress(package)) })
            {
                Assert.Equal(new JSONHelper().Serialize(package), new JSONHelper().Serialize(back));
                // Photo bytes and the dictionary lookup by inspection ID both survive the round
                // trip.
                Assert.Equal(new byte[] { 9, 8 }, back.UnboundPhotos[7][0].Photo);
            }
        }
    }
}
