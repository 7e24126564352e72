/*
 * Builds one SQL condition for a Query by starting from a column and adding text as fluent methods
 * and overloaded operators are applied. Each Condition keeps the text built so far in sqlString
 * and the operator applied last in prevOp. It also holds a reference to its Query, which supplies
 * quoting, single-table or table.column naming, the parameter mode and the shared Params
 * collection. Comparison, arithmetic, LIKE, AND, OR and NOT change the instance they are called on
 * and return it, while Between, NotBetween, In and NotIn change a clone. Every path goes through
 * ParseBefore, so Query must be assigned before any operator runs, and the execution methods pass
 * the finished condition to Query.Where.
 */
namespace NDO
{
	using System;
	using System.Text;
	using System.Collections;
	using System.Data;
	/// <summary>
	/// Where子查询中的条件
	/// </summary>
	/// <example>
	/// <code>
	/// 
	/// Condition con1 = new Condition("p_Name");
	/// Condition con2 = new Condition("p_Age");
	/// Condition con3 = new Condition("p_Type");
	/// 
	/// //组合成嵌套条件
	/// Condition con = (con1 + con2 - con3)* 10 ;
    /// 
	/// </code>
	/// </example>
	public class Condition
	{

		/// <summary>
		/// 包含该Condition的 Query
		/// </summary>
		protected Query query = null;
		/// <summary>
		/// 所查询的表名
		/// </summary>
		protected string tableName = null;
		/// <summary>
		/// 列名
		/// </summary>
		protected string name = null;
		/// <summary>
		/// 别名
		/// </summary>
		protected string alias = null;
		/// <summary>
		/// 是否查询时忽略大小写
		/// </summary>
		protected bool isIgnoreCase = false;

		/// <summary>
		/// 前一个操作符
		/// </summary>
		protected ConditionOp prevOp = ConditionOp.None;

		/// <summary>
		/// 所产生的SQL
		/// </summary>
		private string sqlString = "";

		/// <summary>
		/// 初始化一个新Condition
		/// 并指定Condition所抽取的列
		/// </summary>
		/// <param name="column"></param>
		public Condition(string column)
		{
			if(column == null || column.Trim() == "") throw new ArgumentNullException("column","列不允许为空！");

			// At most one dot is allowed. "Orders.Price" gives table "Orders" and column "Price",
			// "Price" leaves the table null, and "a.b.c" throws FormatException.
			string[] cols = column.Split(new char[]{'.'});
			if(cols.Length > 2) throw new FormatException("列的格式错误，列名中最多允许一个'.'");
			if(cols.Length == 2)
			{
				this.tableName = cols[0];
				this.Name = cols[1];
			}
			else
			{
				this.Name = cols[0];
			}
		}

		/// <summary>
		/// Construct an instance of Condition with the specified tableName and column name.
		/// </summary>
		/// <example>
		/// <code>
		/// Condition con1 = new Condition("表名","列名");
		/// </code>
		/// </example>
		/// <param name="tableName"></param>
		/// <param name="column"></param>
		public Condition(string tableName,string column) : this(column)
		{
			// The one-argument constructor has already run, so this replaces the table part of a
			// dotted column: ("T", "A.B") ends with table "T" and column "B".
			if(tableName == null || tableName.Trim() == "") throw new ArgumentNullException("tableName","表名不允许为空！");
			this.tableName = tableName;
		}
		/// <summary>
		/// 查询所对应的Query对象
		/// </summary>
		public Query Query
		{
			get{return query;}
			set{query=value;}
		}
		/// <summary>
		/// 要查询的表名
		/// </summary>
		public string TableName
		{
			get{return tableName;}
			set{tableName=value;}
		}
		/// <summary>
		/// 要查询的列名
		/// </summary>
		public string Name
		{
			get{return name;}
			set{name=value;}
		}
		/// <summary>
		/// 表别名、字段别名
		/// </summary>
		public string Alias
		{
			get{return alias;}
			set{alias=value;}
		}
		/// <summary>
		/// Quote a column name and/or a table name.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public string Quote(string name)
		{
			// Query must already be assigned, because the provider that does the quoting is
			// reached through it.
			return query.Provider.Quote(name);
		}
		/// <summary>
		/// Ignore Case when query.
		/// Maybe only worked while works with Like,NotLike,In and NotIn.
		/// </summary>
		public void IgnoreCase()
		{
			// Sets the flag on this instance only. Clones made afterwards copy it, and values
			// passed to later operators are lowered from then on.
			isIgnoreCase = true;
		}
		/// <summary>
		/// 范围查询(between and)
		/// 
		/// if(val1 == null || val2 == null || val1 == val2) 
		///     ignore() ==>无操作
		/// else
		///     name between val1 and val2
		/// </summary>
		/// <param name="val1"></param>
		/// <param name="val2"></param>
		public Condition Between(object val1,object val2)
		{
			// Works on a copy, so the condition this is called on keeps its text and the returned
			// condition carries the clause.
			Condition con = Clone();
			
			// The != here has two object operands, so it compares references. When either bound is
			// null the clause is skipped, but prevOp is still set to Between below.
			if(val1 != null && val2 != null && val1 != val2)
			{
				con.ParseBefore();
				if(isIgnoreCase)
				{
					val1 = val1.ToString().ToLower();
					val2 = val2.ToString().ToLower();
				}
				con.sqlString += " BETWEEN ";
				// Worked case with parameters on a single-table query: Between(1, 10) on column
				// Age writes the provider prefix before Age and before _Another_Age, and stores 1
				// under "Age" and 10 under "_Another_Age". A multi-table query uses Orders_Age and
				// Orders_Another_Age instead.
				if(con.query.IsParamQuery)
				{
					if(con.query.IsSingleTableQuery)
					{
						con.sqlString = con.sqlString + con.query.Provider.NamedPrefix + con.name + " AND "
							+ con.query.Provider.NamedPrefix + "_Another_" + con.name;
						con.query.Params[name] = val1;
						con.query.Params["_Another_"+name] = val2;
					}
					else
					{
						con.sqlString = con.sqlString + con.query.Provider.NamedPrefix + con.tableName + "_" + con.name + " AND "
									+ con.query.Provider.NamedPrefix + con.tableName + "_" + "Another_" + con.name;
						con.query.Params[tableName+"_"+name] = val1;
						con.query.Params[tableName+"_"+"Another_"+name] = val2;
					}
				}
				else
				{
					// Without parameters, the bounds are written as their ToString() text with
					// nothing added around them.
					con.sqlString = con.sqlString + val1.ToString() + " AND " + val2.ToString();
				}
			}
			
			con.prevOp = ConditionOp.Between;
			return con;
		}

		/// <summary>
		/// 不再范围查询(not between and)
		/// 
		/// if(val1 == null || val2 == null || val1 == val2) 
		///     ignore() ==>无操作
		/// else
		///     name not between val1 and val2
		/// </summary>
		/// <param name="val1"></param>
		/// <param name="val2"></param>
		public  Condition NotBetween(object val1,object val2)
		{
			// Follows the same steps and parameter names as Between; only the keyword differs.
			Condition con = Clone();
			
			if(val1 != null && val2 != null && val1 != val2)
			{
				con.ParseBefore();
				if(isIgnoreCase)
				{
					val1 = val1.ToString().ToLower();
					val2 = val2.ToString().ToLower();
				}
				con.sqlString += " NOT BETWEEN ";
				if(con.query.IsParamQuery)
				{
					if(con.query.IsSingleTableQuery)
					{
						con.sqlString = con.sqlString + con.query.Provider.NamedPrefix + con.name + " AND "
							+ con.query.Provider.NamedPrefix + "_Another_" + con.name;
						con.query.Params[name] = val1;
						con.query.Params["_Another_"+name] = val2;
					}
					else
					{
						con.sqlString = con.sqlString + con.query.Provider.NamedPrefix + con.tableName + "_" + con.name + " AND "
							+ con.query.Provider.NamedPrefix + con.tableName + "_" + "Another_" + con.name;
						con.query.Params[tableName+"_"+name] = val1;
						con.query.Params[tableName+"_"+"Another_"+name] = val2;
					}
				}
				else
				{
					con.sqlString = con.sqlString + val1.ToString() + " AND " + val2.ToString();
				}
			}
			
			con.prevOp = ConditionOp.NotBetween;
			return con;
		}
		/// <summary>
		/// name in(val1,val2...valn)
		/// </summary>
		/// <param name="values"></param>
		public Condition In(params object[] values)
		{
			Condition con = Clone();
			
			// A null or empty array adds no clause, yet prevOp is still set to In.
			if(values != null && values.Length> 0 )
			{
				con.ParseBefore();
				con.sqlString += " IN (";
				string tmpStr = "";
				string tmpStr2 = "";
				// Worked case without parameters, quoting left out: In(1, null, 3) on Age appends
				// " IN (1,3 ) ".
				foreach(object val in values)
				{
					if(val != null)
					{
						tmpStr2 = val.ToString();
						if(isIgnoreCase) tmpStr2 = tmpStr2.ToLower();
						// In a parameter query each value is bound instead of being written into the SQL.
						if(con.query.IsParamQuery) tmpStr2 = con.query.Bind(isIgnoreCase ? tmpStr2 : val);
						tmpStr = tmpStr + tmpStr2 + ",";
					}
				}
				// Null values are skipped; with none left the list is written as (NULL).
				tmpStr = tmpStr.Length == 0 ? "NULL" : tmpStr.Remove(tmpStr.Length-1,1);
				con.sqlString = con.sqlString + tmpStr + " ) ";
			}
			
			con.prevOp = ConditionOp.In;
			return con;
		}
		/// <summary>
		/// name not in(val1,val2...valn)
		/// </summary>
		/// <param name="values"></param>
		public  Condition NotIn(params object[] values)
		{
			// Builds the same value list as In, with NOT IN in front.
			Condition con = Clone();
			if(values != null && values.Length> 0)
			{
				con.ParseBefore();
				con.sqlString += " NOT IN (";
				string tmpStr = "";
				string tmpStr2 = "";
				foreach(object val in values)
				{
					if(val != null)
					{
						tmpStr2 = val.ToString();
						if(isIgnoreCase) tmpStr2 = tmpStr2.ToLower();
						// In a parameter query each value is bound instead of being written into the SQL.
						if(con.query.IsParamQuery) tmpStr2 = con.query.Bind(isIgnoreCase ? tmpStr2 : val);
						tmpStr = tmpStr + tmpStr2 + ",";
					}
				}
				// Null values are skipped; with none left the list is written as (NULL).
				tmpStr = tmpStr.Length == 0 ? "NULL" : tmpStr.Remove(tmpStr.Length-1,1);
				con.sqlString = con.sqlString + tmpStr + " ) ";
			}
			
			con.prevOp = ConditionOp.NotIn;
			return con;
		}
        
		/// <summary>
		/// name in(select sql query)
		/// name = all(select sql query)
		/// name = some(select sql query)
		/// </summary>
		/// <param name="selectSql"></param>
		public  Condition In(string selectSql)
		{
			// Text that is no sub-select is the one value to match: In("ann").
			if(selectSql != null && !Ex.IsSelect(selectSql)) return In(new object[]{selectSql});
			Condition con = Clone();
			// Null select text, or text of 12 characters or fewer after trimming, adds no clause.
			if(selectSql != null && selectSql.Trim().Length > 12)//select .from transform.
			{
				con.ParseBefore();
				con.sqlString = con.sqlString + " IN (" + selectSql + " ) ";
			}
			
			con.prevOp = ConditionOp.In;
			return con;
		}
		/// <summary>
		/// name not in(select sql query)
		/// name <> all(select sql query)
		/// name <> some(select sql query)
		/// </summary>
		/// <param name="selectSql"></param>
		public Condition NotIn(string selectSql)
		{
			// Text that is not a sub-select is matched as a single value, just as in In(string).
			if(selectSql != null && !Ex.IsSelect(selectSql)) return NotIn(new object[]{selectSql});
			Condition con = Clone();
			if(selectSql != null && selectSql.Trim().Length > 12)//select .from transform.
			{
				con.ParseBefore();
				con.sqlString = con.sqlString + " NOT IN (" + selectSql + " ) ";
			}
			
			con.prevOp = ConditionOp.NotIn;
			return con;
		}
		/// <summary>
		/// name in(select sql query)
		/// name = all(select sql query)
		/// name = some(select sql query)
		/// </summary>
		/// <param name="selectQuery">select query sql</param>
		public  Condition In(Query selectQuery)
		{
			Condition con = Clone();
			if(selectQuery == null) return con;
            
			// The nested SQL is generated first, and then its parameters are added to this
			// condition's Query, so the outer command carries the values for the placeholders
			// inside the sub-select.
			con = con.In(selectQuery.GenerateSelectSql());
			if(selectQuery.parameters.Count > 0)
			{
				foreach(DictionaryEntry di in selectQuery.parameters)
				{
					con.query.Params.Add(di.Key,di.Value);
				}
			}
			return con;
		}
		/// <summary>
		/// name not in(select sql query)
		/// name <> all(select sql query)
		/// name <> some(select sql query)
		/// </summary>
		/// <param name="selectQuery">select query sql</param>
		public Condition NotIn(Query selectQuery)
		{
			Condition con = Clone();
			if(selectQuery == null) return con;
            
			// Mirrors In(Query): the nested SQL comes first, then its parameters are copied.
			con = con.NotIn(selectQuery.GenerateSelectSql());
			if(selectQuery.parameters.Count > 0)
			{
				foreach(DictionaryEntry di in selectQuery.parameters)
				{
					con.query.Params.Add(di.Key, di.Value);
				}
			}
			return con;
		}
		/// <summary>
		/// name in(select sql query)
		/// name = all(select sql query)
		/// name = some(select sql query)
		/// </summary>
		/// <param name="con">query addCondition</param>
		public  Condition In(Condition con)
		{
			Condition tmpCon = Clone();
			// The static Equals is used because == on a Condition builds an EQ clause and returns
			// a Condition instead of a bool.
			if(Equals(null,con)) return tmpCon;

			// Clone shares the Query reference. The argument's own Query therefore gets this
			// column selected, the clone as its where clause and, at the end, a Clear().
			Condition con2 = con.Clone();
			// This selects this condition's column name, not the argument's:
			// Condition("Orders.CustId").In(c) makes the nested select return CustId filtered by
			// c.
			con2.query.Select(name);
			con2.query.Where(con2);
            
			tmpCon = tmpCon.In(con2.query.GenerateSelectSql());
			if(con2.query.parameters.Count > 0)
			{
				foreach(DictionaryEntry di in con2.query.parameters)
				{
					tmpCon.query.Params.Add(di.Key,di.Value);
				}
			}
            
			// After the nested SQL and its parameters have been taken, the argument's shared Query
			// is left empty.
			con2.query.Clear();
			return tmpCon;
		}
		/// <summary>
		/// name not in(select sql query)
		/// name <> all(select sql query)
		/// name <> some(select sql query)
		/// </summary>
		/// <param name="con">query addCondition</param>
		public Condition NotIn(Condition con)
		{
			// Mirrors In(Condition), including the Clear() of the argument's shared Query.
			Condition tmpCon = Clone();
			if(Equals(null,con)) return tmpCon;

			Condition con2 = con.Clone();
			con2.query.Select(name);
			con2.query.Where(con2);
            
			tmpCon = tmpCon.NotIn(con2.query.GenerateSelectSql());
			if(con2.query.parameters.Count > 0)
			{
				foreach(DictionaryEntry di in con2.query.parameters)
				{
					tmpCon.query.Params.Add(di.Key, di.Value);
				}
			}

			con2.query.Clear();
			return tmpCon;
		}
		/// <summary>
		///  name like val
		/// </summary>
		/// <param name="val"></param>
		public Condition Like(string val)
		{
			// Null or blank patterns change nothing. Unlike Between and In, this method edits and
			// returns the same instance.
			if(Equals(null,val) ||val.Trim() == "" ) return this;

			Parse(ConditionOp.Like,val);
			prevOp = ConditionOp.Like;
			return this;
		}
		/// <summary>
		///  name not like val
		/// </summary>
		/// <param name="val"></param>
		public Condition NotLike(string val)
		{
			// Only null is skipped, so an empty pattern still produces a NOT LIKE clause.
			if(Equals(null,val)) return this;
			Parse(ConditionOp.NotLike,val);
			prevOp = ConditionOp.NotLike;
			return this;
		}
		/// <summary>
		/// not name
		/// </summary>
		/// <returns></returns>
		public  Condition Not()
		{
			// Parse with a null value puts NOT in front of everything built so far: after EQ(1)
			// without parameters, the text becomes " NOT Age = 1" (quoting left out).
			Parse(ConditionOp.Not,null);
			prevOp = ConditionOp.Not;
			return this;
		}
		/// <summary>
		/// name and val | name and Condition
		/// </summary>
		/// <param name="val"></param>
		public Condition And(object val)
		{
			if(Equals(null,val)) return this;
			Type t = val.GetType();
			// The accepted values are strings, value types such as numbers and dates, and other
			// Conditions; anything else throws FormatException. The comparison and arithmetic
			// methods below apply the same rule.
			if(! (val is string) && !t.IsValueType && !(val is Condition) )
			{
				throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
			}
			// Parse runs before prevOp is updated, so inside Parse prevOp still names the operator
			// applied before this one. The _OR parameter suffix and the parentheses added for * /
			// % depend on this order.
			Parse(ConditionOp.And,val);
			prevOp = ConditionOp.And;
			return this;
		}
		
		/// <summary>
		/// name or val | name or Condition
		/// </summary>
		/// <param name="val"></param>
		public Condition Or(object val)
		{
			if(Equals(null,val)) return this;
			Type t = val.GetType();
			if(! (val is string) && !t.IsValueType && !(val is Condition) )
			{
				throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
			}
			// Parse wraps the whole text built so far, this operand included, in parentheses, so a
			// later AND applies to the grouped OR.
			Parse(ConditionOp.Or,val);
			prevOp = ConditionOp.Or;
			return this;
		}
		/// <summary>
		/// name > val
		/// </summary>
		/// <param name="val"></param>
		public Condition GT(object val)
		{
			if(Equals(null,val)) return this;
			Type t = val.GetType();
			if(! (val is string) && !t.IsValueType && !(val is Condition) )
			{
				throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
			}
			Parse(ConditionOp.GreaterThan,val);
			prevOp = ConditionOp.GreaterThan;
			return this;
		}
		/// <summary>
		/// name > val
		/// </summary>
		/// <param name="val"></param>
		public Condition GreaterThan(object val)
		{
			return GT(val);
		}
		/// <summary>
		/// name >= val
		/// </summary>
		/// <param name="val"></param>
		public Condition GE(object val)
		{
			if(Equals(null,val)) return this;
			Type t = val.GetType();
			if(! (val is string) && !t.IsValueType && !(val is Condition) )
			{
				throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
			}
			Parse(ConditionOp.GreaterOrEquals,val);
			prevOp = ConditionOp.GreaterOrEquals;
			return this;
		}
		/// <summary>
		/// name >= val
		/// </summary>
		/// <param name="val"></param>
		public Condition GreaterEquals(object val)
		{
			return GE(val);
		}
		/// <summary>
		/// name = val
		/// </summary>
		/// <param name="val"></param>
		/// <returns>Condition</returns>
		public Condition EQ(object val)
		{
			// A null value leaves the condition unchanged, so con == null never adds a clause.
			if(Equals(null,val)) return this;
			Type t = val.GetType();
			if(! (val is string) && !t.IsValueType && !(val is Condition) )
			{
				throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
			}
			Parse(ConditionOp.Equals,val);
			prevOp = ConditionOp.Equals;
			return this;
		}
		/// <summary>
		/// name = val
		/// </summary>
		/// <param name="val"></param>
		/// <returns>Condition</returns>
		public Condition Equal(object val)
		{
			return EQ(val);
		}
		/// <summary>
		/// name <= val
		/// </summary>
		/// <param name="val"></param>
		public Condition LE(object val)
		{
			if(Equals(null,val)) return this;
			Type t = val.GetType();
			if(! (val is string) && !t.IsValueType && !(val is Condition) )
			{
				throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
			}
			Parse(ConditionOp.LessOrEquals,val);
			prevOp = ConditionOp.LessOrEquals;
			return this;
		}
		/// <summary>
		/// name <= val
		/// </summary>
		/// <param name="val"></param>
		public Condition LessEquals(object val)
		{
			return LE(val);
		}

		/// <summary>
		/// name < val
		/// </summary>
		/// <param name="val"></param>
		public Condition LT(object val)
		{
			if(Equals(null,val)) return this;
			Type t = val.GetType();
			if(! (val is string) && !t.IsValueType && !(val is Condition) )
			{
				throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
			}
			Parse(ConditionOp.LessThan,val);
			prevOp = ConditionOp.LessThan;
			return this;
		}
		/// <summary>
		/// name < val
		/// </summary>
		/// <param name="val"></param>
		public Condition Little(object val)
		{
			return LT(val);
		}
		/// <summary>
		/// name <> val
		/// </summary>
		/// <param name="val"></param>
		public Condition NE(object val)
		{
			if(Equals(null,val)) return this;
			Type t = val.GetType();
			if(! (val is string) && !t.IsValueType && !(val is Condition) )
			{
				throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
			}
			Parse(ConditionOp.NotEquals,val);
			prevOp = ConditionOp.NotEquals;
			return this;
		}

		/// <summary>
		/// name <> val
		/// </summary>
		/// <param name="val"></param>
		public  Condition NotEquals(object val)
		{
			return NE(val);
		}
		
		/// <summary>
		/// name is null
		/// </summary>
		public  Condition IsNull()
		{
			// Neither clones nor sets prevOp; it only makes sure the column is written and then
			// appends IS NULL.
			ParseBefore();
			sqlString = sqlString + " IS NULL ";
			return this;
		}
		/// <summary>
		/// name is not null
		/// </summary>
		public  Condition IsNotNull()
		{
			// Like IsNull, this edits this instance and leaves prevOp untouched.
			ParseBefore();
			sqlString = sqlString + " IS NOT NULL ";
			return this;
		}
		/// <summary>
		/// name + val
		/// </summary>
		/// <param name="val"></param>
		public Condition Add(object val)
		{
			if(Equals(null,val)) return this;
			Type t = val.GetType();
			if(! (val is string) && !t.IsValueType && !(val is Condition) )
			{
				throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
			}
			Parse(ConditionOp.Add,val);
			prevOp = ConditionOp.Add;
			return this;
		}
		/// <summary>
		/// name - val
		/// </summary>
		/// <param name="val"></param>
		public Condition Minus(object val)
		{
			if(Equals(null,val)) return this;
			Type t = val.GetType();
			if(! (val is string) && !t.IsValueType && !(val is Condition) )
			{
				throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
			}
			Parse(ConditionOp.Minus,val);
			prevOp = ConditionOp.Minus;
			return this;
		}
		/// <summary>
		/// name * val
		/// </summary>
		/// <param name="val"></param>
		public Condition Multiply(object val)
		{
			if(Equals(null,val)) return this;
			Type t = val.GetType();
			if(! (val is string) && !t.IsValueType && !(val is Condition) )
			{
				throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
			}
			Parse(ConditionOp.Multiply,val);
			prevOp = ConditionOp.Multiply;
			return this;
		}
		/// <summary>
		/// name / val
		/// </summary>
		/// <param name="val"></param>
		public Condition Divide(object val)
		{
			if(Equals(null,val)) return this;
			Type t = val.GetType();
			if(! (val is string) && !t.IsValueType && !(val is Condition) )
			{
				throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
			}
			Parse(ConditionOp.Divide,val);
			prevOp = ConditionOp.Divide;
			return this;
		}
		/// <summary>
		/// name % val
		/// </summary>
		/// <param name="val"></param>
		public Condition Mode(object val)
		{
			if(Equals(null,val)) return this;
			Type t = val.GetType();
			if(! (val is string) && !t.IsValueType && !(val is Condition) )
			{
				throw new FormatException("val 的类型必须是{string,值类型，ICondition}中的一个类型!");
			}
			Parse(ConditionOp.Mode,val);
			prevOp = ConditionOp.Mode;
			return this;
		}
		/// <summary>
		/// 初始化sqlString为所查询的列
		/// </summary>
		private void ParseBefore()
		{
			// Runs only while the text is empty, so the column is written once, at the front,
			// however many operators follow. A multi-table query writes table.column, with each
			// part quoted by the Query.
			if(sqlString == "")
			{
				if(query.IsSingleTableQuery)
					sqlString = query.Quote(name);
				else
					sqlString = query.Quote(tableName)+"."+query.Quote(name);

				// The column's case folding is decided here, so IgnoreCase() called after the
				// first operator no longer wraps the column in LOWER().
				if(isIgnoreCase)
					sqlString = "LOWER("+sqlString+")";
			}
		}
		/// <summary>
		/// 解析Condition对象的连接情况
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="con"></param>
		/// <param name="op"></param>
		private void ParseCondition(ref StringBuilder sb,ref Condition con,ConditionOp op)
		{
			// The right-hand Condition contributes its own GenerateSqlString(), which starts with
			// its column when its text is still empty. Comparing with a Condition therefore
			// compares two columns or expressions and binds no parameter.
			switch(op)
			{
				case ConditionOp.Add:
					sb.Append(" + ").Append(con.GenerateSqlString());
					break;
				case ConditionOp.Minus:
					sb.Append(" - ").Append(con.GenerateSqlString());
					break;
				case ConditionOp.Multiply:
					// Same precedence rule as ParseOther: after a + or -, the text so far is
					// enclosed in parentheses before * / or % is appended.
					if(prevOp != ConditionOp.None)
						if(prevOp == ConditionOp.Add || prevOp == ConditionOp.Minus)
							sqlString = "("+sqlString+") ";

					sb.Append(" * ").Append(con.GenerateSqlString());
					break;
				case ConditionOp.Divide:
					if(prevOp != ConditionOp.None)
						if(prevOp == ConditionOp.Add || prevOp == ConditionOp.Minus)
							sqlString = "("+sqlString+") ";

					sb.Append(" / ").Append(con.GenerateSqlString());
					break;
				case ConditionOp.Mode:
					if(prevOp != ConditionOp.None)
						if(prevOp == ConditionOp.Add || prevOp == ConditionOp.Minus)
							sqlString = "("+sqlString+") ";

					sb.Append(" % ").Append(con.GenerateSqlString());
					break;
				case ConditionOp.GreaterThan:
					sb.Append(" > ").Append(con.GenerateSqlString());
					break;
				case ConditionOp.GreaterOrEquals:
					sb.Append(" >= ").Append(con.GenerateSqlString());
					break;
				case ConditionOp.Equals:
					sb.Append(" = ").Append(con.GenerateSqlString());
					break;
				case ConditionOp.LessOrEquals:
					sb.Append(" <= ").Append(con.GenerateSqlString());
					break;
				case ConditionOp.LessThan:
					sb.Append(" < ").Append(con.GenerateSqlString());
					break;
				case ConditionOp.NotEquals:
					sb.Append(" <> ").Append(con.GenerateSqlString());
					break;
				case ConditionOp.And:
					// Cons.NewLineTab comes before AND; unlike OR, AND adds no parentheses.
					sb.Append(Cons.NewLineTab);
					sb.Append("AND ").Append(con.GenerateSqlString());
					break;
				case ConditionOp.Or:
					sb.Append(" OR ").Append(con.GenerateSqlString());
					break;
				case ConditionOp.Like:
					sb.Append(" LIKE ").Append(con.GenerateSqlString());
					break;
				case ConditionOp.NotLike:
					sb.Append(" NOT LIKE ").Append(con.GenerateSqlString());
					break;
			}
			sqlString += sb.ToString();
			// After OR, the whole text is enclosed in parentheses with the Cons separators inside,
			// so (a OR b) stays grouped when it is later combined with AND.
			if(op == ConditionOp.Or)
				sqlString = "("+Cons.NewLineTab2+sqlString+Cons.NewLineTab+") ";
		}
		/// <summary>
		/// 解析比较运算 ps:little,little equal,equal,great equal,great,not equal,like,not like
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="val"></param>
		/// <param name="op"></param>
		private void ParseCompareForOther(ref StringBuilder sb,object val, ConditionOp op)
		{
			// The value is lowered as text, so when IgnoreCase() is on a number is compared or
			// bound as its string form.
			if(isIgnoreCase)
			{
				val = val.ToString().ToLower();
			}
			if(query.IsParamQuery)
			{
				// The parameter name is the column, or table_column on a multi-table query, with
				// _OR added when the previous operator was OR. Example: with Params already
				// holding Age and two other entries, a second EQ on Age binds as Age_3.
				string paraName = name;
				if(!query.IsSingleTableQuery)
					paraName = tableName+"_"+name;
				if(prevOp == ConditionOp.Or)
					paraName += "_OR";
				// A second comparison on the same column gets a name of its own, so that it does
				// not replace the first one's value.
				if(query.Params.Contains(paraName))
					paraName += "_" + query.Params.Count;
				switch(op)
				{
					case ConditionOp.GreaterThan:
						sb.Append(" > ").Append(query.Provider.NamedPrefix).Append(paraName);
						break;
					case ConditionOp.GreaterOrEquals:
						sb.Append(" >= ").Append(query.Provider.NamedPrefix).Append(paraName);
						break;
					case ConditionOp.Equals:
						sb.Append(" = ").Append(query.Provider.NamedPrefix).Append(paraName);
						break;
					case ConditionOp.LessOrEquals:
						sb.Append(" <= ").Append(query.Provider.NamedPrefix).Append(paraName);
						break;
					case ConditionOp.LessThan:
						sb.Append(" < ").Append(query.Provider.NamedPrefix).Append(paraName);
						break;
					case ConditionOp.NotEquals:
						sb.Append(" <> ").Append(query.Provider.NamedPrefix).Append(paraName);
						break;
					case ConditionOp.Like:
						sb.Append(" LIKE ").Append(query.Provider.NamedPrefix).Append(paraName);
						break;
					case ConditionOp.NotLike:
						sb.Append(" NOT LIKE ").Append(query.Provider.NamedPrefix).Append(paraName);
						break;
					default:
						// Arithmetic, AND and OR write their value in ParseOther and bind nothing.
						return;
				}
				// Reached only for comparisons and LIKE. When IgnoreCase() is on, the stored value
				// is the lowered text.
				query.Params.Add(paraName,val);
			}
			else
			{
				// Without parameters, the value's ToString() text is appended with no quotes
				// added. Arithmetic, AND and OR match no case here and are written by ParseOther.
				switch(op)
				{
					case ConditionOp.GreaterThan:
						sb.Append(" > ").Append(val.ToString());
						break;
					case ConditionOp.GreaterOrEquals:
						sb.Append(" >= ").Append(val.ToString());
						break;
					case ConditionOp.Equals:
						sb.Append(" = ").Append(val.ToString());
						break;
					case ConditionOp.LessOrEquals:
						sb.Append(" <= ").Append(val.ToString());
						break;
					case ConditionOp.LessThan:
						sb.Append(" < ").Append(val.ToString());
						break;
					case ConditionOp.NotEquals:
						sb.Append(" <> ").Append(val.ToString());
						break;
					case ConditionOp.Like:
						sb.Append(" LIKE ").Append(val.ToString());
						break;
					case ConditionOp.NotLike:
						sb.Append(" NOT LIKE ").Append(val.ToString());
						break;
				}
			}
		}
		/// <summary>
		/// 解析其他运算，ps:比较，算术，and,or
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="val"></param>
		/// <param name="op"></param>
		private void ParseOther(ref StringBuilder sb,object val,ConditionOp op)
		{
			// Comparisons and LIKE are written into sb by ParseCompareForOther. The switch below
			// handles only arithmetic, AND and OR, so each operator is written by exactly one of
			// the two.
			ParseCompareForOther(ref sb,val,op);
			switch(op)
			{
				case ConditionOp.Add:
					sb.Append(" + ").Append(val.ToString());
					break;
				case ConditionOp.Minus:
					sb.Append(" - ").Append(val.ToString());
					break;
				case ConditionOp.Multiply:
					// Worked case, quoting left out: on Price, Add(5) gives "Price + 5", then
					// Multiply(2) sees prevOp Add and produces "(Price + 5)  * 2". After * or / no
					// parentheses are added.
					if(prevOp != ConditionOp.None)
						if(prevOp == ConditionOp.Add || prevOp == ConditionOp.Minus)
							sqlString = "("+sqlString+") ";

					sb.Append(" * ").Append(val.ToString());
					break;
				case ConditionOp.Divide:
					if(prevOp != ConditionOp.None)
						if(prevOp == ConditionOp.Add || prevOp == ConditionOp.Minus)
							sqlString = "("+sqlString+") ";

					sb.Append(" / ").Append(val.ToString());
					break;
				case ConditionOp.Mode:
					if(prevOp != ConditionOp.None)
						if(prevOp == ConditionOp.Add || prevOp == ConditionOp.Minus)
							sqlString = "("+sqlString+") ";

					sb.Append(" % ").Append(val.ToString());
					break;
				case ConditionOp.And:
					sb.Append(Cons.NewLineTab);
					sb.Append("AND ").Append(val.ToString());
					break;
				case ConditionOp.Or:
					sb.Append(" OR ").Append(val.ToString());
					break;
			}
			sqlString += sb.ToString();
			if(op == ConditionOp.Or)
				sqlString = "("+Cons.NewLineTab2+sqlString+Cons.NewLineTab+") ";
		}
		/// <summary>
		/// 将Condition对象解析成SQL语句 
		/// </summary>
		/// <param name="op">Op of prev Condition</param>
		/// <param name="val">this Condition' value</param>
		private void Parse(ConditionOp op,object val)
		{
			// ParseBefore runs first on every path, so even a bare GenerateSqlString() returns at
			// least the column.
			ParseBefore();
			StringBuilder sb = new StringBuilder();
			// None with no value is the GenerateSqlString() call, and nothing is appended.
			if(op == ConditionOp.None && val == null) return;
			if(val is Condition)
			{
				Condition con = val as Condition;
				ParseCondition(ref sb,ref con,op);
			}
			else if(val == null)
			{
				// Of the public methods, only Not() passes a null value; any other operator paired
				// with null would append nothing.
				if(op == ConditionOp.Not)
					sqlString = " NOT "+sqlString;
			}
			else
			{
				ParseOther(ref sb,val,op);
			}
		}
		/// <summary>
		/// 通过所有条件进行解析生成where子句中的条件
		/// </summary>
		public virtual string GenerateSqlString()
		{
			// Repeated calls return the same text, since the string is built by the operator calls
			// and not here.
			Parse(ConditionOp.None,null);
			return sqlString;
		}


		/// <summary>
		/// ex:
		/// con + "ss"
		/// con + 100
		/// </summary>
		/// <param name="con"></param>
		/// <param name="val"></param>
		public static Condition operator + (Condition con,object val)
		{
			return con.Add(val);
		}
		/// <summary>
		/// ex:
		/// con - "ss"
		/// con - 100
		/// </summary>
		/// <param name="con"></param>
		/// <param name="val"></param>
		public static Condition operator - (Condition con,object val)
		{
			return con.Minus(val);
		}
		/// <summary>
		/// ex:
		/// con * "ss"
		/// con * 100
		/// </summary>
		/// <param name="con"></param>
		/// <param name="val"></param>
		public static Condition operator * (Condition con,object val)
		{
			return con.Multiply(val);
		}
		/// <summary>
		/// ex:
		/// con / "ss"
		/// con / 100
		/// </summary>
		/// <param name="con"></param>
		/// <param name="val"></param>
		public static Condition operator / (Condition con,object val)
		{
			return con.Divide(val);
		}
		/// <summary>
		/// ex:
		/// con % 100
		/// con % "ss"//Like
		/// </summary>
		/// <param name="con"></param>
		/// <param name="val"></param>
		public static Condition operator % (Condition con,object val)
		{
			// A string goes the LIKE way and a value type the modulo way. A Condition passes the
			// type check but takes neither branch, so it is returned unchanged.
			if(val == null) return con;
			if(con.Equals(null)) return null;
			Type t = val.GetType();
			if(! (val is string) && !t.IsValueType && !(val is Condition) )
			{
				throw new FormatException("val 的类型必须是{string,值类型}中的一个类型!");
			}
			if(val is string)
			{
				con.Parse(ConditionOp.Like,val);
				con.prevOp = ConditionOp.Like;
			}
			else if(t.IsValueType)
			{
				con.Parse(ConditionOp.Mode,val);
				con.prevOp = ConditionOp.Mode;
			}
			return con;
		}
		/// <summary>
		/// ex:
		/// con % "ss"//Like
		/// </summary>
		/// <param name="con"></param>
		/// <param name="val"></param>
		public static Condition operator % (Condition con,string val)
		{
			// C# picks this overload for arguments typed string, so con % "a%" reaches Like and a
			// blank pattern is ignored. A string held in an object variable uses the overload
			// above, which does not skip blanks.
			return con.Like(val);
		}
		/// <summary>
		/// Equal
		/// </summary>
		/// <param name="con"></param>
		/// <param name="val"></param>
		public static Condition operator == (Condition con,object val)
		{
			// Returns a Condition, not a bool, so con == null is not a null test: it calls
			// EQ(null), which returns con unchanged.
			return con.EQ(val);
		}
		/// <summary>
		/// NotEquals
		/// </summary>
		/// <param name="con"></param>
		/// <param name="val"></param>
		public static Condition operator != (Condition con,object val)
		{
			// Like ==, this builds SQL and returns the same edited instance.
			return con.NotEquals(val);
		}
		/// <summary>
		/// GreaterEquals
		/// </summary>
		/// <param name="con"></param>
		/// <param name="val"></param>
		public static Condition operator >= (Condition con,object val)
		{
			return con.GE(val);
		}
		/// <summary>
		/// GreaterThan
		/// </summary>
		/// <param name="con"></param>
		/// <param name="val"></param>
		public static Condition operator > (Condition con,object val)
		{
			return con.GT(val);
		}
		/// <summary>
		/// LittlerThan
		/// </summary>
		/// <param name="con"></param>
		/// <param name="val"></param>
		public static Condition operator < (Condition con,object val)
		{
			return con.LT(val);
		}
		/// <summary>
		/// LittlerEquals
		/// </summary>
		/// <param name="con"></param>
		/// <param name="val"></param>
		public static Condition operator <= (Condition con,object val)
		{
			return con.LE(val);
		}
		/// <summary>
		/// ex:
		/// ++con
		/// </summary>
		/// <param name="con"></param>
		public static Condition operator ++ (Condition con)
		{
			// Changes con itself, like the other operators: ++con appends + 1.
			return con.Add(1);
		}
		/// <summary>
		/// ex:
		/// --con
		/// </summary>
		/// <param name="con"></param>
		public static Condition operator --(Condition con)
		{
			return con.Minus(1);
		}
		/// <summary>
		/// ex:
		/// !con
		/// </summary>
		/// <param name="con"></param>
		public static Condition operator !(Condition con)
		{
			return con.Not();
		}
		/// <summary>
		/// and operator
		/// </summary>
		/// <param name="con1"></param>
		/// <param name="con2"></param>
		public static Condition operator & (Condition con1,Condition con2)
		{
			// Both operands are edited in place: con1 receives the AND text and is returned.
			return con1.And(con2);
		}
		/// <summary>
		/// or operator
		/// </summary>
		/// <param name="con1"></param>
		/// <param name="con2"></param>
		public static Condition operator | (Condition con1,Condition con2)
		{
			return con1.Or(con2);
		}

		//如果不定义以上运算，代码无法编译通过 "无法编译"  as null
		public static bool operator true(Condition con)
		{
			// Both true and false answer false for every condition. So con1 || con2 always falls
			// through to |, con1 && con2 always falls through to &, and if(con) never enters its
			// body.
			return false;
		}
		/// <summary>
		/// as null
		/// </summary>
		/// <param name="con"></param>
		public static bool operator false(Condition con)
		{
			return false;
		}
		public override int GetHashCode()
		{
			// The hash code and the instance Equals keep object's reference identity.
			return base.GetHashCode();
		}

		public override bool Equals(Object obj)
		{
			return base.Equals(obj);
		}
		public static bool Equals(Object objA,Object objB)
		{
			// Both parameters are typed Object, so this == compares references and does not call
			// the Condition operator that builds SQL.
			if(objA == objB)
				return true;
			if(objA == null || objB == null)
				return false;
			else
				return objA.Equals(objB);
		}
		/// <summary>
		/// override toString Method
		/// </summary>
		public override string ToString()
		{
			// Produces the SQL text, so like GenerateSqlString() it needs Query to be assigned.
			return GenerateSqlString();
		}
		/// <summary>
		/// 查询数值
		/// </summary>
		/// <returns></returns>
		public object GetScalar()
		{
			// With no Query there is nothing to run, and the read methods return null while the
			// write methods return -1. Otherwise this condition is set as the where clause of its
			// own Query before the call is passed on.
			if(query == null)
				return null;

			return query.Where(this).GetScalar();
		}
		/// <summary>
		/// 获取数据IDataReader类型数据集
		/// </summary>
		/// <returns></returns>
		public IDataReader GetReader()
		{
			if(query == null)
				return null;

			return query.Where(this).GetReader();
		}
		/// <summary>
		/// 获取数据DataTable类型数据集
		/// </summary>
		/// <returns></returns>
		public DataTable GetDataTable()
		{
			if(query == null)
				return null;

			return query.Where(this).GetDataTable();
		}
		/// <summary>
		/// 获取数据DataSet类型数据集
		/// </summary>
		/// <returns></returns>
		public DataSet GetDataSet()
		{
			if(query == null)
				return null;

			return query.Where(this).GetDataSet();
		}
		/// <summary>
		/// 获取数据IDataReader类型数据集
		/// </summary>
		/// <returns></returns>
		public IDataReader GetReader(int currentPageIndex,int pageSize)
		{
			if(query == null)
				return null;

			return query.Where(this).GetReader(currentPageIndex,pageSize);
		}
		/// <summary>
		/// 获取数据DataTable类型数据集
		/// </summary>
		/// <returns></returns>
		public DataTable GetDataTable(int currentPageIndex,int pageSize)
		{
			if(query == null)
				return null;

			return query.Where(this).GetDataTable(currentPageIndex,pageSize);
		}
		/// <summary>
		/// 获取数据DataSet类型数据集
		/// </summary>
		/// <returns></returns>
		public DataSet GetDataSet(int currentPageIndex,int pageSize)
		{
			if(query == null)
				return null;

			return query.Where(this).GetDataSet(currentPageIndex,pageSize);
		}
		/// <summary>
		/// 新增数据
		/// </summary>
		/// <returns></returns>
		public int Insert()
		{
			if(query == null)
				return -1;

			return query.Where(this).Insert();
		}
		/// <summary>
		/// 删除数据
		/// </summary>
		/// <returns></returns>
		public int Delete()
		{
			if(query == null)
				return -1;

			return query.Where(this).Delete();
		}
		/// <summary>
		/// 删除数据
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public int Delete(object val)
		{
			if(query == null)
				return -1;

			return query.Where(this).Delete(val);
		}
		/// <summary>
		/// 删除全部数据
		/// </summary>
		/// <returns></returns>
		public int DeleteAll()
		{
			if(query == null)
				return -1;

			return query.Where(this).DeleteAll();
		}
		/// <summary>
		/// 修改数据
		/// </summary>
		/// <returns></returns>
		public int Update()
		{
			if(query == null)
				return -1;

			return query.Where(this).Update();
		}


		public Condition Clone()
		{
			// The one-column constructor, since a condition made from a plain column has no table.
			Condition con = new Condition(this.name);
			// Everything is copied, including the text built so far and prevOp, so a clone
			// continues from where the original stopped. The Query is shared rather than copied,
			// so parameters added through the clone land in the original's Query as well.
			con.tableName = this.tableName;
			con.alias = this.alias;
			con.isIgnoreCase = this.isIgnoreCase;
			con.prevOp = this.prevOp;
			con.query=this.query;
			con.sqlString = this.sqlString;

			return con;
		}
	}
}
