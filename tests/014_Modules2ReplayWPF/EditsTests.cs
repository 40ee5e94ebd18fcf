/*
 * Replay edit paths. One test builds a small xlsx with a shared string table and an inline string
 * and checks where the tag reader puts each text; one imports a clip, plays it and sends engine
 * replies that set its out point; one checks that speed and audio edits raise one request each;
 * one checks that output type changes reach a server registered under the engine's name.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using FrameWork.Communication3.CLR;
using Modules2.Replay.WPF;
using Xunit;

namespace Tests
{
    public class ReplayEditsTests
    {
        /// <summary>Plays the engine: keeps the messages sent to its name.</summary>
        private class EngineMessages : CommunicationsServerInterface
        {
            /// <summary>
            /// Filled in arrival order and read only after the server is disposed.
            /// </summary>
            public readonly List<string> Received = new List<string>();
            public override void ProcessXml(Xml p_msg) { Received.Add(p_msg.GetDataString()); }
        }

        /// <summary>
        /// A shared-string cell stores an index into the workbook's shared string table, not the
        /// text itself.
        /// </summary>
        private static Cell Shared(string reference, int index)
        {
            return new Cell { CellReference = reference, DataType = CellValues.SharedString, CellValue = new CellValue(index.ToString()) };
        }

        [Fact]
        public void XlsxTagsComeFromSharedStringsAtTheirCells()
        {
            string path = Path.Combine(Path.GetTempPath(), "replay-tags-" + System.Guid.NewGuid() + ".xlsx");
            try
            {
                // Disposing the document saves and closes the package before the reader opens it.
                using (var doc = SpreadsheetDocument.Create(path, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
                {
                    WorkbookPart wb = doc.AddWorkbookPart();
                    wb.Workbook = new Workbook(new Sheets(new Sheet { Name = "Game", SheetId = 1, Id = "rId1" }));
                    wb.AddNewPart<SharedStringTablePart>().SharedStringTable = new SharedStringTable(
                        new SharedStringItem(new Text("Goal")), new SharedStringItem(new Text("Save")));
                    // The part's relationship id "rId1" matches the Sheet's Id, which is how the
                    // workbook resolves the sheet.
                    wb.AddNewPart<WorksheetPart>("rId1").Worksheet = new Worksheet(new SheetData(
                        new Row(Shared("A1", 0), Shared("D1", 1)) { RowIndex = 1 },
                        new Row(new Cell { CellReference = "B2", DataType = CellValues.InlineString, InlineString = new InlineString(new Text("Foul")) }) { RowIndex = 2 }));
                }
                var model = new MainModel();
                new MainController(model).Ops.ReadTagsFromFile(path);

                // The tag set takes the sheet's name.
                Tags tags = model.TagsCollection.Single(t => t.Name == "Game");
                Assert.Equal("Goal", tags[0].Name);
                // The assertions fit index = (row − 1) × NO_TAGS_ROW + column: A1 gives 0, D1
                // gives 3, B2 gives NO_TAGS_ROW + 1, and the empty B1 leaves a tag with no name.
                Assert.Null(tags[1].Name);
                Assert.Equal("Save", tags[3].Name);
                Assert.Equal("Foul", tags[Tags.NO_TAGS_ROW + 1].Name);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void EngineMarkSetsTheOutPointOfAnImportedClip()
        {
            string file = Path.GetTempFileName();
            try
            {
                var clips = new ClipsModel(1, "Clips");
                clips.import_clips(new ArrayList { file }, false);
                var playa = new PlaybackController(0);
                var project = new ProjectPlayer();
                playa.Load(project);
                project.Add(new ClipPlayer(clips[0]));

                string reply = PlaybackController.ResponseName(0);
                // Both replies name the same player ID, and the item is made current before the
                // mark arrives.
                new Xml("<current_item id=\"" + project[0].ID + "\"/>").Send(reply);
                new Xml("<mark_out id=\"" + project[0].ID + "\" time=\"12.5\"/>").Send(reply);
                Assert.Equal(12.5, clips[0].OutTC);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SpeedAndAudioEditsAskToDescribeTheItemAgain()
        {
            var item = new PlayListItem("1-1", "a.mov", 0, 4);
            var clip = new Clip(1, 1, "b.mov", 0, 4, 4);
            var asked = new List<ItemPlayer>();
            ItemPlayer itemPlayer = new PlayListItemPlayer(item), clipPlayer = new ClipPlayer(clip);
            // The list's Add serves as the handler, so asked records each raising player in order.
            itemPlayer.CommandParamSetEvent += asked.Add;
            clipPlayer.CommandParamSetEvent += asked.Add;

            item.Speed = 50;
            clip.AudioLevel = -6;
            clip.AudioEnabled = false;
            // One request per edit: the speed change on the item, then the level and enable
            // changes on the clip.
            Assert.Equal(new[] { itemPlayer, clipPlayer, clipPlayer }, asked);
        }

        [Fact]
        public void OutputTypeChangesReachTheEngine()
        {
            var engine = new EngineMessages();
            using (new Server(PlaybackController.EngineName, engine))
            {
                var model = new MainModel();
                new MainController(model);
                model.Output(1).AnalogType = OutputModel.ConnectionType.eYC;
                model.AuxAnalogConnection = OutputModel.ConnectionType.eYC;
            }
            // Building the controller sends nothing here; only the two edits reach the engine, and
            // eYC is written as "yc".
            Assert.Equal(2, engine.Received.Count);
            Assert.Contains("<output index=\"1\" analog=\"yc\" />", engine.Received[0]);
            Assert.Contains("<aux analog=\"yc\" />", engine.Received[1]);
        }
    }
}
