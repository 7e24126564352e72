/*
 * Builds and runs the SQL for a single active record, taking its table, database, changed
 * ("dirty") column values and ID from the record it is bound to. Insert generates the INSERT text,
 * prepares parameters, executes it and then calls Clear. Each Generate*Sql method uses the first
 * criterion that is present, in the order filter text, where object, condition, and finally the
 * record's own key or changed columns. Parameter values go into the inherited parameters
 * collection while the text is built, so the SQL and its parameters must come from the same build.
 */
using System;
using System.Data;
using NDO.Configuration;
using Exception = System.Exception;

namespace NDO
{
    #region ActiveRecordIQueryable Class
    /// <summary>
    /// 查询器：负责解析并执行对象的CRUD操作
    /// </summary>
    public sealed class ARQuery : Query
    {
        /// <summary>
        /// The bound record, read by every builder for its dirty column settings, its current
        /// values and its ID.
        /// </summary>
        internal ActiveRecord AR;      

        /// <summary>
        /// The base query is set up with the record's own table and database, so the statements
        /// always target that record's table.
        /// </summary>
        internal ARQuery(ActiveRecord AR):base(AR.Table,AR.Db)
        {
           this.AR = AR;              
        }

        #region method public

        public override int Insert()
        {
            // The text must be built before PrepareParameter, because building it fills the
            // parameters collection.
            stmt.CommandText = GenerateInsertSql();
            PrepareParameter();
            int res = -1;
            // When the provider supports it, the identity select is added after a semicolon, so
            // one scalar call both inserts the row and returns the new identity; in that branch
            // res is set to 1 rather than to an affected-row count.
            if (stmt.DbManager.DBProvider.SupportsIdentitySelectInInsert)
            {
                stmt.CommandText += ";" + stmt.DbManager.DBProvider.IdentitySelectString;
               
                object scalar = stmt.GetScalar();

                // Only the first key column is checked; the returned scalar becomes the record's
                // ID only when that column is an identity.
                if (Table.Key.Columns[0].IsIndentity) AR.ID = scalar;

                res = 1;
            }
            else res = stmt.Update();

            // Reached on both branches, but only if execution did not throw.
            Clear();

            return res;
        }

        public override string GenerateSelectSql()
        {
            // Precedence: a non-blank filter wins over a where object, which wins over a condition
            // whose SQL is non-empty; with none of these the record itself supplies the criteria.
            if (filterParser.Filter != null && filterParser.Filter.Trim() != "") commandText = SelectFilterBuild();

            else if (where != null) commandText = SelectWhereBuild();

            else if (!Condition.Equals(conditon, null) && !String.IsNullOrEmpty(conditon.GenerateSqlString())) commandText = SelectConditionBuild();

            else commandText = SelectSimpleBuild();

            // Debug.WriteLine is compiled only into debug builds, so this logging of the statement
            // adds nothing in release builds.
            System.Diagnostics.Debug.WriteLine(""); 
            System.Diagnostics.Debug.WriteLine(commandText);

            return commandText;
        }        

        #endregion method public

        #region method private
        private string SelectSimpleBuild()
        {
            // This local builder hides the inherited where field inside this method.
            System.Text.StringBuilder where = new System.Text.StringBuilder();
            System.Text.StringBuilder stbSQL = new System.Text.StringBuilder("SELECT ");

            stbSQL.Append(Cons.NewLineTab).Append(Table.strColumns).Append(Environment.NewLine)
            .Append("FROM").Append(Cons.NewLineTab).Append(Quote(Table.Name));

            // A record with no changes produces a SELECT with no WHERE clause, followed only by
            // the optional ORDER BY.
            if (AR.IsDirty)
            {               
                object value = null;

                //如果主键已经赋过值了，那么以主键为查询条件
                if (AR.dirtyColumnSettings.Contains(AR.Table.key.Columns[0].Name))
                {
                    where.Append(Cons.NewLineTab).Append(Quote(AR.Table.key.Columns[0].Name)).Append("=")
                    .Append(provider.NamedPrefix).Append(AR.Table.key.Columns[0].Name);

                    // The key parameter takes AR.ID, not the entry stored in the dirty settings.
                    parameters.Add(AR.Table.key.Columns[0].Name, AR.ID);
                }                
                else
                {
                    // Each changed column becomes an equality joined by AND. For changed columns A
                    // and B the loop gives "A=pA AND", then "B=pB AND", where p is the provider's
                    // named prefix, and removing the last four characters drops the final " AND".
                    foreach (System.Collections.DictionaryEntry dictionEntry in AR.dirtyColumnSettings)
                    {
                        // The value comes from the record's current values through GetValue, not
                        // from the dirty settings entry.
                        value = AR.GetValue(dictionEntry.Key.ToString());

                        where.Append(Cons.NewLineTab).Append(Quote(dictionEntry.Key.ToString())).Append("=")
                        .Append(provider.NamedPrefix).Append(dictionEntry.Key.ToString()).Append(" AND");
                       

                        parameters.Add(dictionEntry.Key.ToString(), value);
                    }

                    where.Remove(where.Length - 4, 4);
                }

                // The WHERE keyword is written here; each condition in the builder already starts
                // with its own newline and tab.
                stbSQL.Append(Environment.NewLine).Append("WHERE")
                .Append(where.ToString());
            }

            // Ordering, when set, is placed after all criteria in every select form.
            if (orderBy != null) stbSQL.Append(Environment.NewLine + orderBy.SqlString);

            return stbSQL.ToString();
        }

        private string SelectWhereBuild()
        {          
            System.Text.StringBuilder stbSQL = new System.Text.StringBuilder("SELECT ").Append(Cons.NewLineTab).Append(Table.strColumns).Append(Environment.NewLine)
            .Append("FROM").Append(Cons.NewLineTab).Append(Quote(Table.Name)).Append(Environment.NewLine)
            .Append("WHERE").Append(Cons.NewLineTab).Append(where.SqlString);

            if (orderBy != null) stbSQL.Append(Environment.NewLine + orderBy.SqlString);

            return stbSQL.ToString();
        }       

        private string SelectFilterBuild()
        {
            System.Text.StringBuilder stbSQL = new System.Text.StringBuilder("SELECT ").Append(Cons.NewLineTab).Append(Table.strColumns).Append(Environment.NewLine)
            .Append("FROM").Append(Cons.NewLineTab).Append(Quote(Table.Name)).Append(Environment.NewLine)
            .Append("WHERE").Append(Cons.NewLineTab).Append(FilterExpression);

            if (orderBy != null) stbSQL.Append(Environment.NewLine + orderBy.SqlString); 

            // Only the filter-based builders pass the finished statement through
            // ValidateParamToken.
            return ValidateParamToken(stbSQL.ToString()); ;
        }

        private string SelectConditionBuild()
        {
            System.Text.StringBuilder stbSQL = new System.Text.StringBuilder("SELECT ").Append(Cons.NewLineTab).Append(Table.strColumns).Append(Environment.NewLine)
            .Append("FROM").Append(Cons.NewLineTab).Append(Quote(Table.Name)).Append(Environment.NewLine)
            .Append("WHERE").Append(Cons.NewLineTab).Append(conditon);

            if (orderBy != null) stbSQL.Append(Environment.NewLine + orderBy.SqlString);

            return  stbSQL.ToString(); 
        }

        //Update-----------------------------------------------------------------
        public override string GenerateUpdateSql()
        {
            // Same precedence as GenerateSelectSql; with no filter, where or condition, the update
            // targets the record's first key column.
            if (filterParser.Filter != null && filterParser.Filter.Trim() != "") commandText = UpdateFilterBuild();

            else if (where != null) commandText = UpdateWhereBuild();

            else if (!Condition.Equals(conditon, null) && !String.IsNullOrEmpty(conditon.GenerateSqlString())) commandText = UpdateConditionBuild();

            else commandText = UpdateSimpleBuild();

            System.Diagnostics.Debug.WriteLine("");
            System.Diagnostics.Debug.WriteLine(commandText);

            return commandText;
        }

        private string GetUpdateSql()
        {
            // Only set fields go into SET. A required column that the record holds no value for,
            // has no default, and is neither key nor identity stops the update with
            // ColumnValueNullException before anything runs; a loaded value counts as held.
            System.Text.StringBuilder stbSQL = new System.Text.StringBuilder("UPDATE ").Append(Quote(tableName)).Append(" SET ");

            object colValue = null;

            #region create sql string
            for (int i = 0; i < Table.Columns.Count; i++)
            {
                TableSchema.ColumnSchema value = Table.Columns[i];

                // A column that is absent from the dirty settings is left out of SET and only
                // checked for a required value.
                if (!AR.dirtyColumnSettings.Contains(value.Name))
                {
                    if ((!value.IsNullable) && (value.DefualtValue == null) && !value.IsPK && !value.IsIndentity && AR.GetValue(value.Name) == null)
                        throw new ColumnValueNullException(value.Name + " 不允许为空!");
                }
                else
                {
                    // A changed identity column is still skipped, so it is never assigned.
                    if (!value.IsIndentity) //Identity不更新
                    {
                        colValue = AR.dirtyColumnSettings[value.Name];
                        // Each assignment ends with a comma so columns can be added without
                        // tracking position.
                        stbSQL.Append(Cons.NewLineTab).Append(SetAssignment(value.Name, colValue)).Append(",");
                    }
                }
            }

            // Drops the comma left by the last assignment.
            stbSQL.Remove(stbSQL.Length - 1, 1);
            #endregion

            return stbSQL.ToString();
        }

        private string UpdateSimpleBuild()
        {
            // The key parameter is added before the SET text is built, and its value is the
            // record's ID.
            parameters.Add(Table.key.Columns[0].Name, AR.ID);

            return new System.Text.StringBuilder(GetUpdateSql()).Append(Environment.NewLine).Append("WHERE")
            .Append(Cons.NewLineTab).Append(Table.key.Columns[0].Name).Append(" = ").Append(provider.NamedPrefix).Append(Table.key.Columns[0].Name).ToString();
        }

        private string UpdateWhereBuild()
        {
            // With where, condition or filter forms, the record's ID plays no part in choosing
            // rows, so every row that matches is updated.
            return new System.Text.StringBuilder(GetUpdateSql()).Append(Environment.NewLine).Append("WHERE")
            .Append(Cons.NewLineTab).Append(where.SqlString).ToString();
        }

        private string UpdateConditionBuild()
        {
            return new System.Text.StringBuilder(GetUpdateSql()).Append(Environment.NewLine).Append("WHERE")
                .Append(Cons.NewLineTab).Append(conditon).ToString();
        }

        private string UpdateFilterBuild()
        {
            string fil = new System.Text.StringBuilder(GetUpdateSql()).Append(Environment.NewLine).Append("WHERE")
            .Append(Cons.NewLineTab).Append(FilterExpression).ToString();

            // The filter expression is validated together with the SET text, because
            // ValidateParamToken gets the whole statement.
            return ValidateParamToken(fil);
        }

        //Insert-------------------------------------------------------------
        public override string GenerateInsertSql()
        {
            System.Text.StringBuilder stbSQL = new System.Text.StringBuilder("INSERT INTO ").Append(Quote(tableName)).Append(" (");

            object value = null;

            System.Text.StringBuilder insertColumns = new System.Text.StringBuilder();
            System.Text.StringBuilder insertValues = new System.Text.StringBuilder();

            for (int i = 0; i < Table.Columns.Count; i++)
            {
                TableSchema.ColumnSchema col = Table.Columns[i];

                // Unlike GetUpdateSql, primary keys are not exempt here and a loaded value does
                // not count; only columns in the dirty settings count as supplied.
                if (!AR.dirtyColumnSettings.Contains(col.Name))
                {
                    // For example, a non-nullable column with no default that was never set throws
                    // ColumnValueNullException before any SQL is returned, even if the record
                    // holds a loaded value for it.
                    if ((!col.IsNullable) && (col.DefualtValue == null) && !col.IsIndentity)
                        throw new ColumnValueNullException(col.Name + " 不允许为空!");
                }
                else
                {

                    if (!col.IsIndentity) //masking Identity columns
                    {
                        value = AR.dirtyColumnSettings[col.Name];
                        // Each inserted column gets a parameter under its own column name,
                        // matching the named placeholder added to the VALUES list.
                        parameters.Add(col.Name, value);

                        insertColumns.Append(Cons.NewLineTab).Append(Quote(col.Name)).Append(",");
                        insertValues.Append(Cons.NewLineTab).Append(provider.NamedPrefix).Append(col.Name).Append(",");
                    }
                }
            }

            // Both lists end in a trailing comma that is removed here, so column and value
            // positions stay paired.
            insertColumns.Remove(insertColumns.Length - 1, 1);
            insertValues.Remove(insertValues.Length - 1, 1);

            commandText = stbSQL.Append(insertColumns.ToString()).Append(Environment.NewLine)
            .Append(") VALUES (").Append(insertValues.ToString()).Append(Environment.NewLine)
            .Append(")").ToString();

            System.Diagnostics.Debug.WriteLine("");
            System.Diagnostics.Debug.WriteLine(commandText);
            return commandText;
        }

        //Delete-------------------------------------------------------------
        private string DeleteSimpleBuild()
        {
            // Like UpdateSimpleBuild, this deletes by the first key column, using the record's ID
            // as the parameter value.
            parameters.Add(Table.key.Columns[0].Name, AR.ID);

            return new System.Text.StringBuilder("DELETE FROM ").Append(Quote(Table.Name)).Append(Environment.NewLine)
            .Append("WHERE").Append(Cons.NewLineTab).Append(Table.key.Columns[0].Name).Append(" = ").Append(provider.NamedPrefix).Append(Table.key.Columns[0].Name).ToString();
        }

        private string DeleteWhereBuild()
        {
            // This form and DeleteConditionBuild put Cons.NewLine after the table name, where the
            // other forms use Environment.NewLine.
            return new System.Text.StringBuilder("DELETE FROM ").Append(Quote(Table.Name)).Append(Cons.NewLine)
            .Append("WHERE").Append(Cons.NewLineTab).Append(where.SqlString).ToString();
        }

        private string DeleteConditionBuild()
        {
            return new System.Text.StringBuilder("DELETE FROM ").Append(Quote(Table.Name)).Append(Cons.NewLine)
                .Append("WHERE").Append(Cons.NewLineTab).Append(conditon).ToString();
        }

        private string DeleteFilterBuild()
        {
            string deleteSql = new System.Text.StringBuilder("DELETE FROM ").Append(Quote(Table.Name)).Append(Environment.NewLine)
                .Append("WHERE").Append(Cons.NewLineTab).Append(FilterExpression).ToString();

            // As with select and update, only the filter form is passed through
            // ValidateParamToken.
            return ValidateParamToken(deleteSql);
        }

        public override string GenerateDeleteSql()
        {
            if (filterParser.Filter != null && filterParser.Filter.Trim() != "") commandText = DeleteFilterBuild();

            else if (where != null) commandText = DeleteWhereBuild();

            else if (AR.ID != null) commandText = DeleteSimpleBuild();

            else if (!Condition.Equals(conditon, null) && !String.IsNullOrEmpty(conditon.GenerateSqlString())) commandText = DeleteConditionBuild();

            else
                commandText = "-2";

            System.Diagnostics.Debug.WriteLine("");
            System.Diagnostics.Debug.WriteLine(commandText);
            return commandText;
        }
        #endregion method private
    }

    #endregion ActiveRecordIQueryableclass
}
