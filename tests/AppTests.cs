/*
 * Drives the App through PluginHost, which starts it and replays scripted steps such as clicks,
 * key names and clipboard text, then checks the employee grid's rows, selection and open edit.
 * Rows renders each Employee as name plus index so numbering can be compared as plain strings, and
 * Edited reads the current cell's TextBox to see whether an edit is open. Each test starts a fresh
 * App, but Clipboard is static and several tests set or read it, and the assembly attribute makes
 * the tests run one at a time.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Mirovik.Pelvodex.Excelbehavior;
using SilverlightStandIn;
using TestBatchInput;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The app as the plug-in stand-in starts it, driven through the stand-in's key plumbing.
    /// </summary>
    public class AppTests
    {
        static string[] Rows(PluginHost host)
        {
            // The cast assumes the App binds an ObservableCollection<Employee>; any other source
            // type would throw InvalidCastException here.
            return ((ObservableCollection<Employee>)host.Grid.ItemsSource).Select(e => e.Name + " " + e.Index).ToArray();
        }

        /// <summary>
        /// The text of the current cell while it is edited, or null.
        /// </summary>
        static string Edited(PluginHost host)
        {
            // A cell that is not being edited shows something other than a TextBox, so the as-cast
            // yields null and Edited returns null.
            var box = host.Grid.CurrentColumn.GetCellContent(host.Grid.SelectedItem) as TextBox;
            return box == null ? null : box.Text;
        }

        static PluginHost Start(params string[] lines)
        {
            PluginHost host = PluginHost.Start(new App());
            // Steps run in order, so each step acts on the selection and edit state the previous
            // one left.
            foreach (string line in lines) host.Do(line);
            return host;
        }

        [Fact]
        public void StartShowsTheSampleEmployeesNumbered()
        {
            PluginHost host = Start();

            Assert.Equal(new[] { "Zhang San 1", "Li Si 2", "www.site.example 3" }, Rows(host));
        }

        [Fact]
        public void InsertCopiesTheSelectedRowAndEditsTheNewRowsNextCell()
        {
            // "click 1 Name" selects Li Si's Name cell; Insert then works from that row.
            PluginHost host = Start("click 1 Name", "Insert");

            // The new row copies the name but not the number: it gets the next index, 4, not Li
            // Si's 2.
            Assert.Equal(new[] { "Zhang San 1", "Li Si 2", "www.site.example 3", "Li Si 4" }, Rows(host));
            Assert.Equal(3, host.Grid.SelectedIndex);
            Assert.Equal(1, host.Grid.CurrentColumn.DisplayIndex);
            // The new row is selected and its index cell, at display index 1, is already in edit
            // showing "4".
            Assert.Equal("4", Edited(host));
        }

        [Fact]
        public void F8AddsFiveCopiesAndLeavesTheSelectedCellAsItWas()
        {
            PluginHost host = Start("click 1 Name", "F8");

            // Five copies of Li Si are appended with indexes 4 to 8.
            Assert.Equal(new[] { "Zhang San 1", "Li Si 2", "www.site.example 3", "Li Si 4", "Li Si 5", "Li Si 6", "Li Si 7", "Li Si 8" }, Rows(host));
            Assert.Equal(7, host.Grid.SelectedIndex);
        }

        [Fact]
        public void NumberingGoesOnPast255Rows()
        {
            PluginHost host = Start();
            // Each F8 adds five rows, so 51 presses add 255 rows to the three samples, 258 in all.
            for (int i = 0; i < 51; i++) host.Do("F8");

            // The copies here are of Zhang San, the first row. The row at position 255 carries
            // index 0, while the row count keeps growing.
            Assert.Equal("Zhang San 0", Rows(host)[255]);
            Assert.Equal(258, Rows(host).Length);
        }

        [Fact]
        public void DeleteRemovesTheSelectedRowAndSelectsTheOneAbove()
        {
            PluginHost host = Start("click 2", "Delete");

            Assert.Equal(new[] { "Zhang San 1", "Li Si 2" }, Rows(host));
            // Deleting the third row leaves the selection on the row above it, index 1.
            Assert.Equal(1, host.Grid.SelectedIndex);

            host.Do("click 0");
            host.Do("Subtract");
            // Subtract clears the selection altogether.
            Assert.Equal(-1, host.Grid.SelectedIndex);
            host.Do("Delete");
            // With nothing selected, Delete still removes Zhang San, the row clicked before the
            // selection was cleared, and Li Si is renumbered from 2 to 1.
            Assert.Equal(new[] { "Li Si 1" }, Rows(host));
        }

        [Fact]
        public void CtrlCPutsTheSelectedRowsOnTheClipboardAsXml()
        {
            Start("click 0", "ctrl-click 2", "Ctrl+C");

            // The clipboard holds XML that ToEntityList turns back into employees, in the order
            // the rows were selected.
            List<Employee> copied = Clipboard.GetText().ToEntityList<Employee>();
            Assert.Equal(new[] { "Zhang San", "www.site.example" }, copied.Select(e => e.Name));
        }

        [Fact]
        public void CtrlVOverwritesTheSelectedRowsAndInsertsTheRestAfterThem()
        {
            PluginHost host = Start("click 0", "ctrl-click 1", "Ctrl+C", "click 2", "Ctrl+V");

            // Zhang San overwrites the selected third row and Li Si is inserted after it. The old
            // third row is gone, and the two new rows are numbered 3 and 4.
            Assert.Equal(new[] { "Zhang San 1", "Li Si 2", "Zhang San 3", "Li Si 4" }, Rows(host));
        }

        [Fact]
        public void CtrlVOfTextThatIsNotXmlShowsTheParsersMessageAndChangesNoRow()
        {
            // The "clipboard" step puts tab-separated text on the clipboard, which the XML paste
            // cannot read.
            PluginHost host = Start("clipboard Wang\t7");

            // Do returns what the host showed during the step, including one line for each message
            // box.
            string shown = host.Do("Ctrl+V");

            Assert.Contains("MessageBox: There was an error deserializing", shown);
            // The parser's message comes first and the app's own message is last. Carriage returns
            // are stripped so line endings don't matter.
            Assert.EndsWith("MessageBox: 请选择需要拷贝的数据行。\n", shown.Replace("\r", ""));
            Assert.Equal(new[] { "Zhang San 1", "Li Si 2", "www.site.example 3" }, Rows(host));
        }

        [Fact]
        public void TheFirstKeyBeginsTheEditWithItsCharacter()
        {
            // "type wang" opens the edit with its first letter, and Enter commits the whole word
            // to Li Si's name.
            PluginHost host = Start("click 1 Name", "type wang", "Enter");
            Assert.Equal("wang", Rows(host)[1].Split(' ')[0]);

            host.Do("Escape");
            host.Do("click 2 Index");
            host.Do("NumPad7");
            // A digit key on the index cell replaces the old value 3 with "7" instead of appending
            // to it.
            Assert.Equal("7", Edited(host));

            host.Do("Escape");
            host.Do("click 0 Name");
            host.Do("Back");
            // Back opens the edit on "Zhang San" with its last character already removed.
            Assert.Equal("Zhang Sa", Edited(host));
        }

        [Fact]
        public void TabMovesToTheNextEditableCellThenRowThenAppendsARow()
        {
            PluginHost host = Start("click 0 Name", "Tab");
            // Tab from Name moves to the index cell of the same row and opens it, showing "1".
            Assert.Equal("1", Edited(host));

            host.Do("Tab");
            Assert.Equal(1, host.Grid.SelectedIndex);
            // Tab from the row's last editable cell moves to the next row's Name.
            Assert.Equal("Li Si", Edited(host));

            host.Do("click 2 Index");
            host.Do("Enter");
            // Enter on the last row's last cell appends a fourth row and selects it.
            Assert.Equal(4, Rows(host).Length);
            Assert.Equal(3, host.Grid.SelectedIndex);
        }

        [Fact]
        public void ArrowKeysMoveTheCurrentCellAndBeginItsEdit()
        {
            PluginHost host = Start("click 0 Name", "Down");
            // Down keeps the Name column, moves to Li Si and opens the edit.
            Assert.Equal("Li Si", Edited(host));

            host.Do("Right");
            Assert.Equal("2", Edited(host));
        }

        [Fact]
        public void CommittingAnEmptyNameKeepsTheCellInEditWithItsMessage()
        {
            // "Li Si" has five characters. The first Back opens the edit as "Li S", and the other
            // four empty it.
            PluginHost host = Start("click 1 Name", "Back", "Back", "Back", "Back", "Back");

            string shown = host.Do("Enter");

            // The failed commit leaves the cell in edit with its empty text, instead of writing
            // the empty name.
            Assert.Equal("", Edited(host));
            Assert.Contains("Error: 必须输入姓名。", shown);
        }

        [Fact]
        public void AnExceptionThatEscapesAHandlerIsReportedToTheBrowserAndTheAppGoesOn()
        {
            // Ctrl+C without a click copies the initially selected first row, Zhang San, as XML.
            PluginHost host = Start("Ctrl+C");
            // Taking out the Name element leaves XML that still parses but makes the paste throw
            // inside a handler.
            Clipboard.SetText(Clipboard.GetText().Replace("<Name>Zhang San</Name>", ""));

            string eval = host.Do("Ctrl+V").Split('\n').Single(line => line.StartsWith("Eval: "));

            // The escaped exception is passed to the browser as a JavaScript throw statement whose
            // message begins with the unhandled-error prefix.
            Assert.StartsWith("Eval: throw new Error(\"Unhandled Error in Silverlight Application Exception has been thrown", eval);
            Assert.EndsWith("\");", eval.TrimEnd('\r'));
            host.Do("Insert");
            // After the report the app still handles keys: Insert adds a fourth row.
            Assert.Equal(4, Rows(host).Length);
        }

        [Fact]
        public void UnloadRemovesTheExtenderAndExitIsRaised()
        {
            var app = new App();
            bool exited = false;
            // The handler is attached before Start so the exit raised by Close is seen.
            app.Exit += (s, e) => exited = true;
            PluginHost host = PluginHost.Start(app);

            host.Close();

            Assert.True(exited);
            // After Close, AddEntity throws KeyNotFoundException, which is how the test sees that
            // the grid has no extender left.
            Assert.Throws<KeyNotFoundException>(() => host.Grid.AddEntity<Employee>());
        }
    }
}
