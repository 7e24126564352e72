/*
 * Exercises ActiveRecord against the ar_book table in two ways: through a plain ActiveRecord built
 * from a table name, and through the ar_book subclass, which has no table of its own to give.
 * xUnit builds a new test-class instance for every test, so the constructor runs before each one
 * and every test starts on an empty table whose auto-increment ids begin at 1; the assertions on
 * ids 1 to 5 depend on that. The tests follow a record from insert to update, load, conditional
 * update, paged find, count and delete, then check the errors raised for bad input and for a
 * dropped table.
 */
using System;
using System.Collections;
using System.Data;
using NDO;
using Xunit;

namespace NDO.Tests
{
    /// <summary>
    /// An ActiveRecord named after its table.
    /// </summary>
    public class ar_book : ActiveRecord
    {
        /// <summary>
        /// Title maps onto the "title" column through the record's indexer, so the subclass needs
        /// no other mapping code.
        /// </summary>
        public string Title
        {
            get { return (string)this["title"]; }
            set { this["title"] = value; }
        }
    }

    public class ActiveRecordTests
    {
        public ActiveRecordTests()
        {
            // title is NOT NULL with no default, so a record saved without a title is refused.
            // pages defaults to 0, the value that the conditional update test matches on.
            Db.Exec("DROP TABLE IF EXISTS ar_book",
                "CREATE TABLE ar_book (id INT AUTO_INCREMENT PRIMARY KEY, title VARCHAR(40) NOT NULL, pages INT NOT NULL DEFAULT 0, note VARCHAR(40) NULL)");
        }

        [Fact]
        public void SaveLoadUpdateThroughATableName()
        {
            ActiveRecord book = new ActiveRecord("ar_book");
            book["title"] = "Dune";
            book["pages"] = 412;
            // Save returns the number of affected rows. The first Save inserts; afterwards ID
            // holds the generated key 1 and IsNew is false, so the next Save updates row 1 instead
            // of inserting a second row.
            Assert.Equal(1, book.Save());
            Assert.Equal(1, Convert.ToInt32(book.ID));
            Assert.False(book.IsNew);

            book["pages"] = 500;
            Assert.Equal(1, book.Save());
            // Reads the row straight from the database to confirm that the second Save stored 500.
            Assert.Equal(500, Convert.ToInt32(Db.Scalar("SELECT pages FROM ar_book WHERE id = 1")));

            ActiveRecord loaded = new ActiveRecord("ar_book");
            loaded.LoadByKey(1);
            Assert.Equal("Dune", loaded["title"]);
            // note was never set, so the loaded value is null. A record that was just loaded
            // reports no changes.
            Assert.Null(loaded["note"]);
            Assert.False(loaded.IsDirty);
            Assert.Equal("Dune", ((ActiveRecord)ActiveRecord.FindById("ar_book", 1))["title"]);
            // Inspect(false) writes plain "name: value" lines ending in CRLF; the default form
            // writes HTML table cells.
            Assert.Contains("title: Dune\r\n", loaded.Inspect(false));
            Assert.Contains("<td><b>pages</b></td><td>500</td>", loaded.Inspect());
            loaded["note"] = "classic";
            Assert.Contains("note: classic", loaded.InspectDirtyColumn(false));
            // InspectDirtyColumn lists only the columns changed since the load, so title, which
            // was not touched, is absent.
            Assert.DoesNotContain("title", loaded.InspectDirtyColumn(false));
        }

        [Fact]
        public void LoadedRecordUpdatesOneColumn()
        {
            // Inserts row 1 with a title only, so pages takes its default of 0.
            new ar_book { Title = "Emma" }.Save();
            ActiveRecord loaded = new ActiveRecord("ar_book");
            loaded.LoadByKey(1);
            loaded["pages"] = 7;
            Assert.Equal(1, loaded.Save());
            Assert.Equal(7, Convert.ToInt32(Db.Scalar("SELECT pages FROM ar_book WHERE id = 1")));
            // title keeps its value after the update, so the update changed only pages.
            Assert.Equal("Emma", Db.Scalar("SELECT title FROM ar_book WHERE id = 1"));
        }

        [Fact]
        public void ConditionOnAChangedColumnUpdates()
        {
            new ar_book { Title = "Emma" }.Save();
            ActiveRecord a = new ActiveRecord("ar_book");
            a["pages"] = 9;
            // The record has no key, so the condition pages = 0 alone picks the row. Row 1 still
            // has its default 0 and gets the changed value 9, giving one affected row.
            Assert.Equal(1, a.NewCondition("pages").Equal(0).Update());
            Assert.Equal(9, Convert.ToInt32(Db.Scalar("SELECT pages FROM ar_book WHERE id = 1")));
        }

        [Fact]
        public void SubclassFindsCountsAndDeletes()
        {
            foreach (string title in new[] { "a", "b", "c", "d", "e" })
                new ar_book { Title = title }.Save();

            IList all = new ar_book().Find();
            Assert.Equal(5, all.Count);
            Assert.IsType<ar_book>(all[0]);
            // Find(1, 2) returns c and d. That matches page 1 of size 2, counted from zero: 1 × 2
            // = 2 rows skipped ("a", "b"), then 2 rows taken.
            IList page = new ar_book().Find(1, 2);
            Assert.Equal(new[] { "c", "d" }, new[] { ((ar_book)page[0]).Title, ((ar_book)page[1]).Title });
            Assert.Equal("e", ((ar_book)ActiveRecord.FindById(typeof(ar_book), 5)).Title);
            // Count returns a long, hence 5L.
            Assert.Equal(5L, new ar_book().Count());

            ar_book first = (ar_book)ActiveRecord.FindById(typeof(ar_book), 1);
            // Four delete routes: Delete on a loaded record, Delete(key) on a blank one, and
            // DeleteById by type and by table name. Each removes one row and leaves only row 5.
            Assert.Equal(1, first.Delete());
            Assert.Equal(1, new ar_book().Delete(2));
            Assert.Equal(1, ActiveRecord.DeleteById(typeof(ar_book), 3));
            Assert.Equal(1, ActiveRecord.DeleteById("ar_book", 4));
            Assert.Equal(1L, new ar_book().Count());
        }

        [Fact]
        public void FailedLoadsAndFindsReportTheirErrors()
        {
            new ar_book { Title = "a" }.Save();
            new ar_book().Find();
            // The connection is closed again once Find returns.
            Assert.False(NDOManager.Instance.IsOpen());

            // Rows with a column the schema does not know, or without one it has.
            INDOManager mgr = NDOManager.Instance;
            using (IDataReader dr = mgr.CreateStatement("SELECT id, 1 AS extra FROM ar_book").GetReader())
            {
                Assert.True(dr.Read());
                // The reader has a column, "extra", that the table does not have, and Load throws
                // on it.
                Assert.ThrowsAny<Exception>(() => new ActiveRecord("ar_book").Load(dr));
            }
            Assert.ThrowsAny<Exception>(() => new ar_book().PopulateList(mgr.CreateStatement("SELECT title, 1 AS extra FROM ar_book").GetReader()));
            Assert.ThrowsAny<Exception>(() => new ar_book().PopulateList(mgr.CreateStatement("SELECT id FROM ar_book").GetDataTable()));
            // The connection is not left open after these failures either.
            Assert.False(mgr.IsOpen());

            // No table at all: the database's own error, with where it was raised.
            ActiveRecord gone = new ActiveRecord("ar_book");
            // The record is created before the drop, so the later calls fail inside the database
            // and the message names the missing table.
            Db.Exec("DROP TABLE ar_book");
            Assert.Contains("ar_book", Assert.ThrowsAny<Exception>(() => gone.Load()).Message);
            Assert.Contains("ar_book", Assert.ThrowsAny<Exception>(() => gone.LoadByKey(1)).Message);
            // The stack traces show where each call failed: FindById_ inside LoadByKey, and
            // DeleteById_ inside ActiveRecord.Delete.
            Assert.Contains("LoadByKey", Assert.ThrowsAny<Exception>(() => ActiveRecord.FindById_(typeof(ar_book), 1)).StackTrace);
            Assert.Contains("ActiveRecord.Delete(", Assert.ThrowsAny<Exception>(() => ActiveRecord.DeleteById_(typeof(ar_book), 1)).StackTrace);
        }

        [Fact]
        public void RequiredColumnsAndUnknownColumnsAreRefused()
        {
            ActiveRecord book = new ActiveRecord("ar_book");
            book["pages"] = 10;
            // title is unset, so Save throws ColumnValueNullException before writing anything; the
            // count of 0 below confirms it.
            Assert.Throws<ColumnValueNullException>(() => book.Save());
            // Setting a column the table lacks throws ActiveRecordException.
            Assert.Throws<ActiveRecordException>(() => book.Query.Set("nothing", 1));
            Assert.Equal(0L, new ar_book().Count());
        }
    }
}
