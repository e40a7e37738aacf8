/*
 * Uses Mirovik.Pelvodex.Excelbehavior without the App. Each grid test builds a bare DataGrid,
 * attaches the extender through UseExtender<Row> with the options under test, sets ItemsSource and
 * wraps the grid in a PluginHost whose Click and Press simulate input. Row pairs the writable Name
 * and Note with a read-only Code, so copy and paste can be checked against a column that cannot be
 * written. Checked implements IRaiseDataError over an EntityErrorHelper and records each
 * RaiseDataError call. The remaining tests call the string, list, object, XML and exception
 * extension helpers directly and compare exact outputs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Mirovik.Pelvodex.Excelbehavior;
using SilverlightStandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Mirovik.Pelvodex.Excelbehavior as a library: a grid on its own, with keys pressed through the stand-in's plumbing.
    /// </summary>
    public class LibraryTests
    {
        public class Row
        {
            public string Name { get; set; }
            /// <summary>
            /// Code has no setter and always returns "fixed", so its grid column cannot take pasted
            /// text.
            /// </summary>
            public string Code { get { return "fixed"; } }
            public string Note { get; set; }
        }

        /// <summary>
        /// Error bookkeeping is left to EntityErrorHelper. RaiseDataError both logs the property
        /// name and raises ErrorsChanged, so the tests can count how often the extension methods
        /// raise.
        /// </summary>
        class Checked : IRaiseDataError
        {
            readonly EntityErrorHelper errorHelper = new EntityErrorHelper();
            /// <summary>
            /// Property names in the order RaiseDataError received them, duplicates kept.
            /// </summary>
            public readonly List<string> Raised = new List<string>();

            public EntityErrorHelper ErrorHelper { get { return errorHelper; } }
            public bool HasErrors { get { return errorHelper.HasErrors; } }
            public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

            public IEnumerable GetErrors(string propertyName)
            {
                return errorHelper.GetErrors(propertyName);
            }

            public void RaiseDataError(string propertyName)
            {
                Raised.Add(propertyName);
                // ErrorsChanged is raised only when a handler is attached; the Raised log is
                // written either way.
                if (ErrorsChanged != null) ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        static ObservableCollection<Row> Rows(params string[] names)
        {
            // Each Note is the name plus "!", so Shown reveals whether a paste wrote Note as well
            // as Name.
            return new ObservableCollection<Row>(names.Select(n => new Row { Name = n, Note = n + "!" }));
        }

        static string[] Shown(ObservableCollection<Row> rows)
        {
            return rows.Select(r => r.Name + " " + r.Note).ToArray();
        }

        [Fact]
        public void FlatCopyGivesTabbedCellTextsAndFlatPasteWritesThemThroughTheCells()
        {
            ObservableCollection<Row> rows = Rows("a", "b");
            var grid = new DataGrid();
            // useXmlCopy false selects the tab-separated copy format instead of XML.
            grid.UseExtender<Row>(useXmlCopy: false, copyPropertyList: new[] { "Code" });
            grid.ItemsSource = rows;
            var host = new PluginHost(grid);

            // Ctrl-clicking row 1 adds it to the first row, which is already selected, so both
            // rows are copied.
            host.Click(1, ctrl: true);
            host.Press(Key.C, ModifierKeys.Control);
            // Cells, including the read-only Code, are joined by tabs and rows by a bare "\r",
            // with no trailing line break.
            Assert.Equal("a\tfixed\ta!\rb\tfixed\tb!", Clipboard.GetText());

            // The pasted text uses "\r\n" and supplies a value for Code too.
            Clipboard.SetText("c\tread-only\tc?\r\nd\tread-only\td?");
            host.Click(1);
            host.Press(Key.V, ModifierKeys.Control);
            // "c" overwrites the clicked row 1 and "d" is appended, while row 0 is untouched. The
            // pasted "read-only" text is dropped because Code cannot be set.
            Assert.Equal(new[] { "a a!", "c c?", "d d?" }, Shown(rows));
        }

        [Fact]
        public void PublicCallsFollowTheSelectionAndSkipReadOnlyColumns()
        {
            ObservableCollection<Row> rows = Rows("a", "b", "c");
            var changes = new List<string>();
            var grid = new DataGrid();
            grid.UseExtender<Row>(rowsChanged: (g, e) => changes.Add(e.Type + " " + ((Row)e.ChangedEntities[0]).Name), copyPropertyList: new[] { "Code", "Note" });
            grid.ItemsSource = rows;
            var host = new PluginHost(grid);
            // Ctrl-clicking row 2 makes it the last selected row, the row GetLastSelectdIndex
            // reports below.
            host.Click(2, ctrl: true);

            // GetDataSource gives back the very collection that was bound, not a copy.
            Assert.Same(rows, grid.GetDataSource<Row>());
            Assert.Equal(2, grid.GetLastSelectdIndex<Row>());
            // GetCellText reads the value a column shows for a row, here the getter-only Code of
            // row 0.
            Assert.Equal("fixed", grid.Columns[1].GetCellText(rows[0]));
            Assert.False(grid.IsLastRow());
            Assert.False(grid.IsLastCell());
            grid.NextCellToEdit();
            // NextCellToEdit moves the current column to display index 2, the Note column, which
            // is the last cell.
            Assert.Equal(2, grid.CurrentColumn.DisplayIndex);
            Assert.True(grid.IsLastCell());

            Row added = grid.AddEntity<Row>();
            // The host's queued work is run before the new row is read.
            PluginHost.RunQueue();
            // The new row has Name "a" and an empty Note, Note being one of the names passed as
            // copyPropertyList.
            Assert.Equal("a ", added.Name + " " + added.Note);
            Assert.True(grid.IsLastRow());
            grid.DeleteCurrentRow();
            // The callback fires once for the add and once for the delete, each time with the
            // added row, named "a", as the first changed entity.
            Assert.Equal(new[] { "Add a", "Delete a" }, changes);
            // After the delete the selection ends on index 2, the last of the three original rows.
            Assert.Equal(2, grid.SelectedIndex);
        }

        [Fact]
        public void WithAddingAndDeletingOffTheRowsStayButTheChangesAreStillRaised()
        {
            ObservableCollection<Row> rows = Rows("a");
            var changes = new List<string>();
            var grid = new DataGrid();
            // addable and deleteable are turned off, while the rowsChanged callback stays
            // attached.
            grid.UseExtender<Row>(rowsChanged: (g, e) => changes.Add(e.Type), addable: false, deleteable: false, copyPropertyList: new[] { "Code" });
            grid.ItemsSource = rows;
            new PluginHost(grid);

            grid.AddEntity<Row>();
            grid.AddEntity(new Row(), 0);
            // Both AddEntity overloads, one of them inserting at index 0, and DeleteCurrentRow are
            // called.
            grid.DeleteCurrentRow();

            Assert.Equal(new[] { "a a!" }, Shown(rows));
            // The collection keeps only "a", yet the callback is still raised for every add and
            // delete.
            Assert.Equal(new[] { "Add", "Add", "Delete" }, changes);
        }

        [Fact]
        public void TabOnlyCommitsWhenEnterNavigationIsOff()
        {
            ObservableCollection<Row> rows = Rows("a", "b");
            var grid = new DataGrid();
            grid.UseExtender<Row>(useEnterNavigation: false);
            grid.ItemsSource = rows;
            var host = new PluginHost(grid);

            // Row 1 is the last row and Note its last column, the spot where Tab would otherwise
            // move on or append.
            host.Click(1, "Note");
            host.Press(Key.Tab);

            Assert.Equal(2, rows.Count);
            // No row is appended and the cell shows a TextBlock again: the edit was committed and
            // closed.
            Assert.IsType<TextBlock>(grid.CurrentColumn.GetCellContent(rows[1]));
        }

        [Fact]
        public void AnEmptyGridAndAReloadedGridKeepTheirKeys()
        {
            ObservableCollection<Row> rows = Rows();
            var grid = new DataGrid();
            grid.UseExtender<Row>(copyPropertyList: new[] { "Code" });
            grid.ItemsSource = rows;
            var host = new PluginHost(grid);

            // A key pressed on a grid with no rows is handled, and Reload then rebuilds the grid.
            host.Press(Key.A);
            host.Reload();
            host.Press(Key.Insert);

            // Insert still works after the reload. With no row to copy, the added row has a null
            // Name.
            Assert.Null(rows.Single().Name);
        }

        [Fact]
        public void RaisingAnErrorReplacesTheOldOneAndAnEmptyErrorOnlyClears()
        {
            var entity = new Checked();

            // On an IRaiseDataError entity, AddError keeps only the newest message per property
            // instead of appending.
            entity.AddError("Name", "first");
            entity.AddError("Name", "second");
            Assert.Equal(new[] { "second" }, entity.GetErrors("Name").Cast<string>());
            Assert.True(entity.HasErrors);

            // An empty message leaves no error for Name behind, so HasErrors turns false.
            entity.AddError("Name", "");
            Assert.False(entity.HasErrors);
            entity.AddError("Note", "wrong");
            entity.ClearError("Note");
            Assert.False(entity.HasErrors);
            // Each of the five AddError and ClearError calls raised exactly once, so Raised holds
            // three Name and two Note entries.
            Assert.Equal(new[] { "Name", "Name", "Name", "Note", "Note" }, entity.Raised);
        }

        [Fact]
        public void TheErrorHelperAppendsAndKeepsAClearedKey()
        {
            var helper = new EntityErrorHelper();
            // A property that never had an error gives null, not an empty sequence.
            Assert.Null(helper.GetErrors("Name"));

            helper.AddError("Name", "first");
            helper.AddError("Name", "second");
            // Unlike the entity extension, the helper itself appends, keeping both messages in
            // order.
            Assert.Equal(new[] { "first", "second" }, helper.GetErrors("Name").Cast<string>());

            helper.ClearError("Name");
            // ClearError keeps the key with an empty list, so GetErrors now returns an empty
            // sequence instead of null.
            Assert.Empty(helper.GetErrors("Name"));
            Assert.False(helper.HasErrors);
            Assert.Null(helper.GetErrors(""));
        }

        [Fact]
        public void SplitCutsByDisplayWidthWithoutBreakingALatinOrDigitRun()
        {
            // Split counts each wide character as 2: "中文" fills width 4 exactly, so "abc" starts a
            // new piece.
            Assert.Equal(new[] { "中文", "abc" }, "中文abc".Split(4));
            // "ab" is width 2, and adding "中" would make 4, over the limit of 3.
            Assert.Equal(new[] { "ab", "中" }, "ab中".Split(3));
            // "ab w" would fit width 4, but "word" is kept whole, so the first piece ends after
            // the space.
            Assert.Equal(new[] { "ab ", "word" }, "ab word".Split(4));
            Assert.Equal(new[] { "x ", "123" }, "x 123".Split(3));
            // An empty string gives no pieces at all, not one empty piece.
            Assert.Empty("".Split(3));
        }

        [Fact]
        public void StringHelpersCountWideCharactersTwice()
        {
            // Length counts "中" as 2, so "ab中" is 1 + 1 + 2 = 4.
            Assert.Equal(4, "ab中".Length());
            Assert.Equal("  中", "中".PadLeftExt(4));
            Assert.Equal("中  ", "中".PadRightExt(4));
            // "abc" needs five spaces to reach width 8: three go left and two go right.
            Assert.Equal("   abc  ", "abc".PadMiddleExt(8));
            // ToSBC turns letters and the space into their full-width forms, and ToDBC reverses
            // it.
            Assert.Equal("Ａ　ｂ", "A b".ToSBC());
            Assert.Equal("A b", "Ａ　ｂ".ToDBC());
            Assert.True("1.5".IsNumeric());
            Assert.False("x".IsNumeric());
            // Each quote becomes its typographic counterpart, and "\r" and "\n" each become a
            // space, so the string ends in two spaces.
            Assert.Equal("a”b’  ", "a\"b'\r\n".EscapeSepcChar());
            Assert.Equal(new DateTime(2020, 1, 2), "2020-01-02".ToDateTime());
            // Text that does not parse as a date gives null instead of throwing.
            Assert.Null("x".ToDateTime());
            Assert.Equal("where a=1", "where".Join(true, " a={0}", 1));
            // Join appends the formatted text only when its flag is true.
            Assert.Equal("where", "where".Join(false, " b"));
        }

        [Fact]
        public void ListHelpersJoinAndQuote()
        {
            Assert.Equal("1, 2", new[] { 1, 2 }.ToString(", "));
            // Each item is quoted and embedded single quotes are doubled; an empty array gives "".
            Assert.Equal("'a','O''Neil'", new[] { "a", "O'Neil" }.ToSQLList());
            Assert.Equal("", new string[0].ToSQLList());
        }

        [Fact]
        public void ObjectHelpersCopyAllButTheEscapedProperties()
        {
            var source = new Row { Name = "a", Note = "x" };
            var target = new Row { Name = "b", Note = "y" };

            // Every property except the named ones is copied: Name becomes "a" while Note keeps
            // "y".
            target.CopyForm(source, "Code", "Note");
            Assert.Equal("a y", target.Name + " " + target.Note);
            Assert.Equal("a", source.Copy("Code", "Note").Name);
            // With no names passed, Note is copied too, and the getter-only Code causes no
            // failure.
            target.CopyForm(source);
            Assert.Equal("a x", target.Name + " " + target.Note);
            Assert.Equal("x", source.CopyByField().Note);
            target.SetProperty("Note", "z");
            Assert.Equal("z", target.GetProperty("Note"));
            int runs = 0;
            // The action never throws here, and it still runs all three times.
            ObjectHelper.TryMultiTimes(3, () => runs++);
            Assert.Equal(3, runs);
        }

        [Fact]
        public void XmlRoundTripsAndTextThatIsNotXmlGivesAnEmptyListAndTheParsersMessage()
        {
            // The host is created so that the message box raised by the failed parse below is
            // captured for Render.
            var host = new PluginHost(new DataGrid());
            string xml = new List<Row> { new Row { Name = "a", Note = "x" } }.ToXml();

            Assert.Equal("x", xml.ToEntityList<Row>().Single().Note);
            // Tab-separated text is not XML: the result is an empty list, and the parser's message
            // is shown.
            Assert.Empty("a\tb".ToEntityList<Row>());
            Assert.Contains("MessageBox: There was an error deserializing", host.Render());
        }

        [Fact]
        public void ExceptionHelpersGiveTheInnermostException()
        {
            Exception inner;
            try
            {
                // The exception is thrown and caught so that its StackTrace is filled in.
                throw new InvalidOperationException("inner");
            }
            catch (Exception ex)
            {
                inner = ex;
            }
            var outer = new Exception("outer", inner);

            Assert.Equal("inner", outer.GetMessage());
            // GetStackTrace follows InnerException too, returning the inner exception's trace, not
            // the outer's null one.
            Assert.Equal(inner.StackTrace, outer.GetStackTrace());
            // A null exception gives an empty message instead of throwing.
            Assert.Equal("", ((Exception)null).GetMessage());
        }
    }
}
