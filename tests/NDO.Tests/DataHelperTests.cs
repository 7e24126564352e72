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

    public class DataHelperTests
    {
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
            Person one = (Person)DataHelper.PopulateObject(reader, typeof(Person));
            Assert.True(reader.IsClosed);
            // Columns match properties by name whatever the case, and values are converted.
            Assert.Equal(1, one.Id);
            Assert.Equal("ann", one.Name);

            Array all = DataHelper.PopulateObjectArray(People().CreateDataReader(), typeof(Person));
            Assert.Equal(2, all.Length);
            Person two = (Person)all.GetValue(1);
            Assert.Equal("", two.Name);
            Assert.Equal(0, two.Age);
        }

        [Fact]
        public void SerializesClonesAndInitializes()
        {
            Tagged t = new Tagged { Name = "x", Count = 3, Tags = new ArrayList { "a", "b" } };
            XmlDocument doc = DataHelper.Serialize(t);
            Assert.Equal("x", doc.SelectSingleNode("//Name").InnerText);

            Tagged copy = (Tagged)DataHelper.CloneObject(t);
            Assert.Equal(3, copy.Count);
            Assert.NotSame(t.Tags, copy.Tags);
            Assert.Equal(t.Tags, copy.Tags);

            DataHelper.InitializeObject(copy);
            Assert.Equal("", copy.Name);
            Assert.Equal(0, copy.Count);
            Assert.Null(copy.Tags);
            Tagged fresh = (Tagged)DataHelper.NewAndInitializeObject(typeof(Tagged));
            Assert.Equal(DateTime.MinValue, fresh.When);
            Assert.Equal("", fresh.Name);
        }
    }
}
