/*
 * Checks the HTML summary that HtmlReportBuilder produces from an inspection's node and note
 * entries, laid against a fixed category tree. App builds a two-category tree and a TestApp whose
 * data cache holds inspection 7 with the given rows. Report runs the builder on the first cached
 * inspection, using the shared list details. The cases cover entry order, trimming and HTML
 * encoding, empty fields and the backup ID row, notes of an inspection no longer cached, and
 * failures returned as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HorizonMobile.Tests.Helpers;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;
using Xunit;
using static HorizonMobile.Tests.Helpers.CategoryTree;

namespace HorizonMobile.Tests.Library
{
    public class HtmlReportBuilderTests
    {
        /// <summary>
        /// The report number and address feed both the title and the heading, and the ampersand
        /// shows they are HTML-encoded (&amp;amp;).
        /// </summary>
        private static readonly InspectionForList Details = new InspectionForList { InspectionID = 7, ReportNumber = "R-1", Address = "1 Main & Oak" };

        /// <summary>
        /// Roofing (order 1) holds a Descriptions and a Recs classification, and Attic (order 2)
        /// holds one node. The entry for item 1010 in "Private Notes" must never reach the HTML.
        /// </summary>
        private static TestApp App(params object[] rows)
        {
            var categories = new List<JSONCategory>
            {
                Cat(1, "Roofing", 1,
                    Cls(1, "Descriptions", 1, Sub(10, "Covering", 1,
                        Node(100, "Shingles", 1, false, Item(1000, "Asphalt", 1), Note(500, "Worn", 2)),
                        Node(101, "Private Notes", 2, false, Item(1010, "Secret")))),
                    Cls(3, "Recs", 3, Sub(30, "Gutters", 1, Node(300, "Leak", 1, false, Item(3000, "Drip"))))),
                Cat(2, "Attic", 2, Cls(1, "Descriptions", 1, Sub(20, "Framing", 1, Node(200, "Rafters", 1, false, Item(2000, "Wood")))))
            };
            // Inspection 7 matches Details.InspectionID, and the rows become its entries.
            return TestApp.For(categories, Data(7, rows));
        }

        private static string Report(TestApp app, bool backup = false)
        {
            return new HtmlReportBuilder().GetReportDataAsHtml(app, backup, Details, app.DataCache.InspectionData[0]);
        }

        [Fact]
        public void ReportListsEntriesByTreeOrderWithBoldedItemsAndEncodedText()
        {
            // The rows below are passed out of tree order, together with item 9999, which the tree
            // lacks, so the builder has to do the sorting itself.
            var asphalt = NodeData(1000);
            // The surrounding spaces must be trimmed and the angle brackets encoded in the output.
            asphalt.Notes = " Needs <care> ";
            asphalt.Location = "Roof";
            asphalt.Cost = "500";
            asphalt.ModelNumber = "M1";
            var worn = NoteData(500, 1, 1, 100);
            worn.FreeFormNote = "See photo";
            // A note with custom note ID 0 and node 0 under Attic/Descriptions is expected to
            // render as "General\Blank Item".
            var rootNote = NoteData(0, 2, 1, 0);
            var app = App(NodeData(2000), rootNote, NodeData(3000), NodeData(1010), asphalt, worn, NodeData(9999));

            string html = Report(app);

            Assert.StartsWith("<!DOCTYPE html>\n<html>\n<head>\n<title>Horizon report R-1, 1 Main &amp; Oak</title>", html);
            Assert.Contains("<h2>Report R-1, 1 Main &amp; Oak</h2>", html);
            // Location and cost share one row, joined by a space, and the model number gets its
            // own row.
            Assert.Contains("<div class='h'>Roofing\\Descriptions\\Shingles\\<b>Asphalt</b></div>\n<div class='i'>Needs &lt;care&gt;</div>\n<div class='i'>Roof 500</div>\n<div class='i'>M1</div>", html);
            Assert.DoesNotContain("Secret", html);
            // The System ID row appears only in backup mode.
            Assert.DoesNotContain("System ID", html);
            // The expected sequence is: the hidden-path text, then the Shingles note with its
            // free-form text before the Asphalt item, then the Recs entry, then one <br/>, then
            // Attic's General note before Rafters.
            var order = new[]
            {
                "the path to this item is likely hidden", "Shingles\\<b>Worn</b>", "See photo", "<b>Asphalt</b>",
                "Roofing\\Recs\\Gutters\\Leak\\<b>Drip</b>", "<br/>", "Attic\\Descriptions\\General\\<b>Blank Item</b>", "Rafters\\<b>Wood</b>"
            }.Select(s => html.IndexOf(s, StringComparison.Ordinal)).ToList();
            // Every marker must be present, and their positions must rise in list order.
            Assert.DoesNotContain(-1, order);
            Assert.Equal(order.OrderBy(i => i), order);
            // Exactly one <br/> appears, separating the two categories.
            Assert.Single(html.Split("<br/>").Skip(1));
        }

        [Fact]
        public void EmptyFieldsLeaveNoEmptyRowsAndBackupShowsTheClientID()
        {
            var row = NodeData(2000);
            string html = Report(App(row), backup: true);

            // Blank notes, location, cost and model number produce no empty rows.
            Assert.DoesNotContain("<div class='i'></div>", html);
            Assert.Contains($"<div class='w'><div class='h'>Attic\\Descriptions\\Rafters\\<b>Wood</b></div>\n<div class='i'>System ID: {row.ClientSideNodeWithDataID}</div>\n</div>", html);
        }

        [Fact]
        public void ACustomNoteOfAnInspectionMissingFromTheCacheIsReportedAsHidden()
        {
            // The inspection data is captured first and the cache list is then cleared, so the
            // builder cannot find the note's inspection.
            var app = App(NoteData(500, 1, 1, 100));
            var data = app.DataCache.InspectionData[0];
            app.DataCache.InspectionData.Clear();

            Assert.Contains("\\General\\<b>Hidden</b>", new HtmlReportBuilder().GetReportDataAsHtml(app, false, Details, data));
        }

        [Fact]
        public void ReportFailureComesBackAsText()
        {
            var app = App();
            // A null entry list makes the build fail inside the builder. The result is the error
            // text with the inspection ID, not an exception.
            app.DataCache.InspectionData[0].NodesWithData = null;

            Assert.StartsWith("Error generating HTML summary of for inspectionID 7, error: ", Report(app));
        }
    }
}
