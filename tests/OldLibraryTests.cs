/*
 * Checks the older Excelbehavior namespace the same way. Host builds a DataGrid, attaches
 * UseExtender<Item> with "No" as the first argument, the copy format and an optional change log,
 * then wraps the grid in a PluginHost. The key tests show rows numbered 1 to n in No, renumbered
 * after deletes and pastes. Step is a minimal AsyncAction for checking AsyncActionRunner's
 * sequencing. The last test redirects Console.Out to capture what TestAsyncActionRunner prints.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Excelbehavior;
using SilverlightStandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Excelbehavior, the older copy, as a library: a grid on its own, with keys pressed through the stand-in's plumbing.
    /// </summary>
    public class OldLibraryTests
    {
        public class Item
        {
            public string Name { get; set; }
            public int No { get; set; }
        }

        class Step : AsyncAction
        {
            /// <summary>
            /// Set by Execute, so a test can see which steps the runner has started.
            /// </summary>
            public bool Started;

            public override void Execute()
            {
                Started = true;
            }

            public void Finish()
            {
                // Completion is signalled by hand, so the test decides when each step ends.
                OnCompleted();
            }
        }

        static PluginHost Host(ObservableCollection<Item> rows, bool useXmlCopy = true, List<string> changes = null)
        {
            var grid = new DataGrid();
            // The callback guards against a null list, so hosts built without a change log still
            // work.
            grid.UseExtender<Item>("No", useXmlCopy, (g, e) => { if (changes != null) changes.Add(e.Type); });
            grid.ItemsSource = rows;
            return new PluginHost(grid);
        }

        static ObservableCollection<Item> Items(params string[] names)
        {
            return new ObservableCollection<Item>(names.Select(n => new Item { Name = n }));
        }

        static string[] Shown(ObservableCollection<Item> rows)
        {
            return rows.Select(r => r.Name + " " + r.No).ToArray();
        }

        [Fact]
        public void InsertF8AndDeleteActOnKeyDownAndRowsAreRenumbered()
        {
            ObservableCollection<Item> rows = Items("a", "b");
            var changes = new List<string>();
            PluginHost host = Host(rows, changes: changes);
            // Attaching the extender numbers the existing rows 1 and 2 in No.
            Assert.Equal(new[] { "a 1", "b 2" }, Shown(rows));

            host.Press(Key.Insert);
            // Insert appends a copy of the selected first row, numbered 3, and selects it.
            Assert.Equal(new[] { "a 1", "b 2", "a 3" }, Shown(rows));
            Assert.Equal(2, host.Grid.SelectedIndex);

            host.Press(Key.F8);
            // F8 adds five more rows, bringing three to eight, and selects the last.
            Assert.Equal(8, rows.Count);
            Assert.Equal(7, host.Grid.SelectedIndex);

            host.Press(Key.Delete);
            Assert.Equal(Enumerable.Range(1, 7), rows.Select(r => r.No));
            // After the delete the seven rows are numbered 1 to 7 with no gap. The log holds one
            // Add for Insert, five for F8 and one Delete.
            Assert.Equal(new[] { "Add", "Add", "Add", "Add", "Add", "Add", "Delete" }, changes);
        }

        [Fact]
        public void KeysTypedIntoAnEditedCellDoNotAddOrDeleteRows()
        {
            ObservableCollection<Item> rows = Items("a");
            PluginHost host = Host(rows);

            // B opens an edit, so the following keys go to the text box instead of the row
            // commands.
            host.Press(Key.B);
            host.Press(Key.Insert);
            host.Press(Key.Delete);
            host.Press(Key.F8);

            Assert.Single(rows);
        }

        [Fact]
        public void AnEmptyGridAndAReloadedGridKeepTheirKeys()
        {
            ObservableCollection<Item> rows = Items();
            PluginHost host = Host(rows);

            host.Press(Key.A);
            host.Reload();
            host.Press(Key.Insert);

            Assert.Null(rows.Single().Name);
        }

        [Fact]
        public void TypingBeginsAnEditWithTheKeyAndShiftGivesUpperCase()
        {
            ObservableCollection<Item> rows = Items("a");
            PluginHost host = Host(rows);

            // X opens the edit with a lower-case "x", and Shift+Y appends an upper-case "Y".
            host.Press(Key.X);
            host.Press(Key.Y, ModifierKeys.Shift);
            host.Press(Key.Enter);
            Assert.Equal("xY", rows[0].Name);

            host.Press(Key.Z, ModifierKeys.Shift);
            // Shift+Z on the committed cell opens a new edit holding only "Z", replacing "xY".
            Assert.Equal("Z", ((TextBox)host.Grid.CurrentColumn.GetCellContent(rows[0])).Text);
        }

        [Fact]
        public void XmlCopyAndPasteOverwriteTheSelectionAndInsertTheRest()
        {
            ObservableCollection<Item> rows = Items("a", "b");
            PluginHost host = Host(rows);

            // Ctrl-clicking row 1 keeps row 0 selected as well, so both rows are copied.
            host.Click(1, ctrl: true);
            host.Press(Key.C, ModifierKeys.Control);
            host.Click(1);
            host.Press(Key.V, ModifierKeys.Control);

            // "a" overwrites the clicked row 1 and "b" is inserted after it, and the rows are
            // renumbered 1 to 3.
            Assert.Equal(new[] { "a 1", "a 2", "b 3" }, Shown(rows));
            // The selection ends on the last pasted row.
            Assert.Equal(2, host.Grid.SelectedIndex);
        }

        [Fact]
        public void FlatCopyAndPasteUseTabbedCellTexts()
        {
            ObservableCollection<Item> rows = Items("a", "b");
            PluginHost host = Host(rows, useXmlCopy: false);

            host.Press(Key.C, ModifierKeys.Control);
            // Only the first row is selected, so one line is copied: Name and No separated by a
            // tab.
            Assert.Equal("a\t1", Clipboard.GetText());

            Clipboard.SetText("x\t9\r\ny\t8");
            host.Press(Key.V, ModifierKeys.Control);
            // "x" overwrites row 0, which keeps No 1. The inserted "y" keeps the pasted 8, while
            // "b" after it is renumbered to 3.
            Assert.Equal(new[] { "x 1", "y 8", "b 3" }, Shown(rows));

            host.Click(0);
            new CopyPasteFlatStrategy<Item>(host.Grid).SetData("p\t7\r\nq\t6\r\n");
            // The trailing "\r\n" adds no empty row: "p" overwrites row 0, "q" is inserted keeping
            // 6, and the rows after it become 3 and 4.
            Assert.Equal(new[] { "p 1", "q 6", "y 3", "b 4" }, Shown(rows));
        }

        [Fact]
        public void HelpersOfTheOldCopy()
        {
            Assert.Equal(new[] { "ab ", "word" }, "ab word".Split(4));
            Assert.Equal(new[] { "ab", "中" }, "ab中".Split(3));
            Assert.Equal("   abc  ", "abc".PadMiddleExt(8));
            Assert.Equal("  中", "中".PadLeftExt(4));
            // The SBC and DBC conversions undo each other, so the round trip ends where the first
            // ToSBC did.
            Assert.Equal("Ａ　ｂ", "A b".ToSBC().ToDBC().ToSBC());
            Assert.Equal("'a','O''Neil'", new[] { "a", "O'Neil" }.ToSQLList());
            Assert.Equal("1, 2", new[] { 1, 2 }.ToString(", "));

            var target = new Item { Name = "b", No = 2 };
            target.CopyForm(new Item { Name = "a", No = 1 }, "No");
            Assert.Equal("a 2", target.Name + " " + target.No);
            Assert.Equal(1, new Item { No = 1 }.CopyByField().No);
            // Copy also works on a type with a getter-only property, here Row's Code.
            Assert.Equal("a", new LibraryTests.Row { Name = "a" }.Copy().Name);
            Assert.Equal("a", new List<Item> { new Item { Name = "a" } }.ToXml().ToEntityList<Item>().Single().Name);
            Assert.Empty("not xml".ToEntityList<Item>());
            Assert.Equal("inner", new Exception("outer", new InvalidOperationException("inner")).GetMessage());
        }

        [Fact]
        public void TheRunnerRunsEachActionAfterTheLastCompletesThenCompletes()
        {
            var steps = new[] { new Step(), new Step() };
            // The runner takes an enumerator and pulls each action from it in turn.
            var runner = new AsyncActionRunner(((IEnumerable<IAsyncAction>)steps).GetEnumerator());
            bool done = false;
            runner.Completed += (s, e) => done = true;

            runner.Execute();
            Assert.True(steps[0].Started);
            // Execute starts only the first step; the second waits for the first to complete.
            Assert.False(steps[1].Started);

            steps[0].Finish();
            Assert.True(steps[1].Started);
            // Finishing the first step starts the second, but the runner is not complete until the
            // last step is done.
            Assert.False(done);

            steps[1].Finish();
            Assert.True(done);
        }

        [Fact]
        public void RunAllAsyncTasksRunsTheSampleActionsAndSaysSo()
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            // Console.Out is swapped for a StringWriter and restored in finally, so a failure
            // still leaves the console as it was.
            Console.SetOut(output);
            try
            {
                new TestAsyncActionRunner().RunAllAsyncTasks();
            }
            finally
            {
                Console.SetOut(console);
            }

            // The sample tasks print nothing themselves: the only output is the single completion
            // line.
            Assert.Equal("All Async task done!" + Environment.NewLine, output.ToString());
        }
    }
}
