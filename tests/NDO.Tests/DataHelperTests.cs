/*
 * Exercises DataHelper, which fills objects from reader rows by matching column names to property
 * names. It also covers DataHelper's XML serialization, deep cloning and default initialization.
 * People supplies one full row and one all-null row, so a single table shows both value conversion
 * and the defaults that nulls turn into. The small types each set off one case: a list to clone
 * (Tagged), an enum target (Styled), lists nested in generic collections (Shelf), and a
 * constructor that throws (Refused).
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;
using NDO;
using Xunit;

namespace NDO.Tests
{
    public class Tagged
    {
        public string Name { get; set; }
        public int Count { get; set; }
        public DateTime When { get; set; }
        public ArrayList Tags { get; set; }
    }

    public enum Kind { Plain, Bold }

    public class Styled
    {
        public long Id { get; set; }
        public Kind Name { get; set; }
        public int Age { get; set; }
    }

    public class Shelf
    {
        public System.Collections.Generic.List<ArrayList> Rows { get; set; }
        public System.Collections.Generic.Dictionary<string, ArrayList> Named { get; set; }
    }

    public class Refused
    {
        /// <summary>
        /// The constructor always throws, so any helper that creates a Refused fails. The test uses
        /// this to show the reader is still closed afterwards.
        /// </summary>
        public Refused() { throw new InvalidOperationException("no"); }
        public int Id { get; set; }
    }

    public class DataHelperTests
    {
        /// <summary>
        /// The column names differ in case from Person's properties ("Id", "name", "age"). Row 2
        /// holds DBNull in name and age.
        /// </summary>
        private static DataTable People()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Id", typeof(long));
            dt.Columns.Add("name", typeof(string));
            dt.Columns.Add("age", typeof(int));
            dt.Rows.Add(1L, "ann", 30);
            dt.Rows.Add(2L, DBNull.Value, DBNull.Value);
            return dt;
        }

        [Fact]
        public void PopulatesObjectsFromAReader()
        {
            IDataReader reader = People().CreateDataReader();
            reader.Read();
            // PopulateObject maps the row the reader is on and then closes the reader.
            Person one = (Person)DataHelper.PopulateObject(reader, typeof(Person));
            Assert.True(reader.IsClosed);
            // Columns match properties by name whatever the case, and values are converted.
            Assert.Equal(1, one.Id);
            Assert.Equal("ann", one.Name);

            Array all = DataHelper.PopulateObjectArray(People().CreateDataReader(), typeof(Person));
            Assert.Equal(2, all.Length);
            Person two = (Person)all.GetValue(1);
            // The null name and null age become "" and 0, not null.
            Assert.Equal("", two.Name);
            Assert.Equal(0, two.Age);

            // A text that names no enum member is passed over, as other failed conversions are.
            IDataReader styled = People().CreateDataReader();
            // Name is an enum, and "ann" names no Kind member, so Name keeps its default Plain.
            // Age is still set to 30, so one failed property does not stop the rest of the row.
            Styled s = (Styled)DataHelper.PopulateObjectByManaged(styled, typeof(Styled));
            Assert.Equal(Kind.Plain, s.Name);
            Assert.Equal(30, s.Age);
            // The reader is closed when the type has nothing to fill, and when a row fails.
            IDataReader none = People().CreateDataReader();
            // object has no properties to fill, so the result is empty, yet the reader is still
            // closed.
            Assert.Empty(DataHelper.PopulateObjectArray(none, typeof(object)));
            Assert.True(none.IsClosed);
            // window is passed by ref and may be swapped, so held keeps the original reader for
            // the closed check.
            IDataReader window = People().CreateDataReader(), held = window;
            Assert.Empty(DataHelper.PopulateObjectSet(typeof(object), ref window, 0, 1));
            Assert.True(held.IsClosed);
            IDataReader failing = People().CreateDataReader();
            Assert.ThrowsAny<Exception>(() => DataHelper.PopulateObjectArray(failing, typeof(Refused)));
            Assert.True(failing.IsClosed);
        }

        [Fact]
        public void SerializesClonesAndInitializes()
        {
            Tagged t = new Tagged { Name = "x", Count = 3, Tags = new ArrayList { "a", "b" } };
            // Serialize produces an element named after each property.
            XmlDocument doc = DataHelper.Serialize(t);
            Assert.Equal("x", doc.SelectSingleNode("//Name").InnerText);

            Tagged copy = (Tagged)DataHelper.CloneObject(t);
            Assert.Equal(3, copy.Count);
            // The clone gets its own Tags list holding equal elements, so changing one list does
            // not touch the other.
            Assert.NotSame(t.Tags, copy.Tags);
            Assert.Equal(t.Tags, copy.Tags);
            // Null values are copied as null; a list that cannot clone itself is copied element by element.
            Assert.Null(((Tagged)DataHelper.CloneObject(new Tagged())).Name);
            ArrayList row = new ArrayList { "a" };
            Shelf shelf = new Shelf { Rows = new System.Collections.Generic.List<ArrayList> { row },
                Named = new System.Collections.Generic.Dictionary<string, ArrayList> { { "r", row } } };
            Shelf shelfCopy = (Shelf)DataHelper.CloneObject(shelf);
            Assert.NotSame(shelf.Rows, shelfCopy.Rows);
            // The original still holds row, while the copy holds a new list with the same
            // contents.
            Assert.Same(row, shelf.Rows[0]);
            Assert.NotSame(row, shelfCopy.Rows[0]);
            Assert.Equal(row, shelfCopy.Rows[0]);
            Assert.Same(row, shelf.Named["r"]);
            // The dictionary's value is checked for equal contents only.
            Assert.Equal(row, shelfCopy.Named["r"]);

            // InitializeObject resets the object in place: strings become "" and ints 0, but the
            // ArrayList becomes null.
            DataHelper.InitializeObject(copy);
            Assert.Equal("", copy.Name);
            Assert.Equal(0, copy.Count);
            Assert.Null(copy.Tags);
            Tagged fresh = (Tagged)DataHelper.NewAndInitializeObject(typeof(Tagged));
            // An uninitialized DateTime stays at DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, fresh.When);
            Assert.Equal("", fresh.Name);
        }
    }
}
