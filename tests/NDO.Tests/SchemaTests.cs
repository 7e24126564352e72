/*
 * Reads schema information through the default DBProvider from a small fixture. The fixture has a
 * customer table, an order table with a foreign key to it, a view joining them, and a procedure
 * with one input and one output. The tests cover the table, view and procedure lists; column
 * types, keys, defaults and nullability; view and parameter schemas; and a whole-database schema
 * whose tables are linked through their foreign keys.
 */
using System;
using System.Data;
using NDO;
using NDO.Provider;
using Xunit;

namespace NDO.Tests
{
    public class SchemaTests
    {
        private readonly DBProvider provider = DBProvider.Instance;

        public SchemaTests()
        {
            // The view and the referencing order table are dropped before the customer table,
            // since the foreign key and the view depend on it.
            Db.Exec("DROP VIEW IF EXISTS sc_view", "DROP TABLE IF EXISTS sc_order", "DROP TABLE IF EXISTS sc_customer",
                "DROP PROCEDURE IF EXISTS sc_proc",
                "CREATE TABLE sc_customer (customer_id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(40) NOT NULL, vip TINYINT(1) NOT NULL DEFAULT 0, note TEXT NULL)",
                "CREATE TABLE sc_order (order_id BIGINT PRIMARY KEY, customer_id INT NOT NULL, amount DECIMAL(10,2) NOT NULL DEFAULT 1.50, placed DATETIME NULL,"
                    + " FOREIGN KEY (customer_id) REFERENCES sc_customer(customer_id))",
                "CREATE VIEW sc_view AS SELECT name, amount FROM sc_customer JOIN sc_order USING (customer_id)",
                "CREATE PROCEDURE sc_proc(IN p_name VARCHAR(40), OUT p_count INT) BEGIN SELECT COUNT(*) INTO p_count FROM sc_customer WHERE name = p_name; END");
        }

        [Fact]
        public void ListsTablesViewsAndProcedures()
        {
            Assert.Contains("sc_customer", provider.GetTableList());
            // Views are listed separately and never appear among the tables.
            Assert.DoesNotContain("sc_view", provider.GetTableList());
            Assert.Contains("sc_view", provider.GetViewList());
            Assert.Contains("sc_proc", provider.GetSPList());
        }

        [Fact]
        public void TableSchemaCarriesColumnsKeysAndDefaults()
        {
            TableSchema customer = provider.GetTableSchema("sc_customer");
            TableSchema.ColumnSchema id = customer.Columns["customer_id"];
            // An AUTO_INCREMENT primary key is reported as key, identity and not nullable.
            Assert.True(id.IsPK && id.IsIndentity && !id.IsNullable);
            Assert.Equal(DbType.Int32, id.DbType);
            // The key holds the same column object as the column list, not a copy.
            Assert.Same(id, customer.Key.Columns[0]);
            Assert.Equal(40, customer.Columns["name"].Length);
            // A NOT NULL column with no DEFAULT reports null, not an empty string.
            Assert.Null(customer.Columns["name"].DefualtValue);
            // Defaults come back as text, so the numeric 0 is "0".
            Assert.Equal("0", customer.Columns["vip"].DefualtValue);
            Assert.True(customer.Columns["note"].IsNullable);
            Assert.Null(customer.Columns["note"].DefualtValue);
            // strColumns joins the backtick-quoted names with a comma, a newline and a tab, in
            // table order.
            Assert.Equal("`customer_id`," + Environment.NewLine + "\t`name`," + Environment.NewLine + "\t`vip`,"
                + Environment.NewLine + "\t`note`", customer.strColumns);

            TableSchema order = provider.GetTableSchema("sc_order");
            TableSchema.ColumnSchema amount = order.Columns["amount"];
            Assert.Equal("decimal", amount.ColumnType);
            Assert.Equal(DbType.Decimal, amount.DbType);
            // DECIMAL(10,2) gives a precision of 10 and a scale of 2, and its default keeps its
            // written form, "1.50".
            Assert.Equal(10, amount.Precision);
            Assert.Equal(2, amount.Scale);
            Assert.Equal("1.50", amount.DefualtValue);
            Assert.True(order.Columns["customer_id"].IsFK);
            // A BIGINT primary key without AUTO_INCREMENT is not an identity.
            Assert.False(order.Columns["order_id"].IsIndentity);
            // The referenced table is looked up by the column name alone.
            Assert.Equal("sc_customer", provider.GetForeignKeyTableName("customer_id"));
        }

        [Fact]
        public void ViewAndProcedureSchemas()
        {
            ViewSchema view = provider.GetViewSchema("sc_view");
            Assert.Equal(2, view.Columns.Count);
            // View columns keep the order of the view's SELECT list, so amount is second.
            Assert.Equal("amount", view.Columns[1].Name);

            ProcedureSchema proc = provider.GetSPSchema("sc_proc");
            // The two parameters split into one input and one output by their IN and OUT modes.
            Assert.Equal(2, proc.Parameters.Count);
            Assert.Single(proc.InputParameters);
            Assert.Single(proc.OutputParameters);
        }

        [Fact]
        public void DbSchemaHoldsEverythingWithRelations()
        {
            DbSchema db = provider.GetDbSchema();
            TableSchema customer = db.Tables["sc_customer"];
            TableSchema order = db.Tables["sc_order"];
            // In the database schema the foreign key column points to the very customer table
            // object, and that table lists the order table among its many-side relations.
            Assert.Same(customer, order.Columns["customer_id"].RelatedTable);
            Assert.True(customer.ManyRelation.Contains(order));
            Assert.NotNull(db.Views["sc_view"]);
            Assert.NotNull(db.Procedures["sc_proc"]);
        }
    }
}
