// Stand-in for the Dot.StreamObject ORM, which can't be had here: entities map to tables by their
// AttributeMapping attributes, criteria become SQL whose every value is a parameter, and all of it
// runs on SQLite through Mono.Data.Sqlite with the connection string that the context is named by.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Dot.StreamObject
{
    [AttributeUsage(AttributeTargets.Property)]
    public class AttributeMapping : Attribute
    {
        public string TableName { get; set; }
        public string ColumnName { get; set; }
        public string Name { get; set; }
    }

    public class EntityObject
    {
        /// <summary>True once the entity has been loaded from, or saved to, its row.</summary>
        public bool Verified { get; internal set; }
    }

    public class StreamContext
    {
        private SqliteConnection _Connection;
        private SqliteTransaction _Transaction;

        /// <summary>Values named in statement texts (@p0, @p1, ...); a command binds those its text names.</summary>
        public Dictionary<string, object> Parameters = new Dictionary<string, object>();

        public StreamContext(string dbName)
        {
            _Connection = new SqliteConnection(ConfigurationManager.ConnectionStrings[dbName].ConnectionString);
        }

        #region Transaction
        public bool Writeable
        {
            get { return _Transaction != null; }
            set
            {
                if (!value || _Transaction != null)
                    return;
                if (_Connection.State != ConnectionState.Open)
                    _Connection.Open();
                _Transaction = _Connection.BeginTransaction();
            }
        }

        public void Commit()
        {
            _Transaction.Commit();
            _Transaction = _Connection.BeginTransaction();
        }

        public void RollBack()
        {
            _Transaction.Rollback();
            _Transaction = _Connection.BeginTransaction();
        }

        /// <summary>Closes the connection; what was not committed is dropped.</summary>
        public void Close()
        {
            if (_Transaction != null)
                _Transaction.Dispose();
            _Transaction = null;
            _Connection.Close();
        }
        #endregion

        #region Entities
        public List<T> RetrieveEntitys<T>(CriteriaRetrieve criteria) where T : EntityObject
        {
            return Select(criteria, null).Cast<T>().ToList();
        }

        /// <summary>The first row that the criteria match, as a new entity, or null.</summary>
        public EntityObject RetrieveEntity(CriteriaRetrieve criteria)
        {
            criteria.Top = 1;
            return Select(criteria, null).FirstOrDefault();
        }

        /// <summary>Loads the row with the entity's key into it; Verified tells whether it was found.</summary>
        public void RetrieveEntity(EntityObject entity)
        {
            CriteriaRetrieve criteria = new CriteriaRetrieve(entity.GetType());
            Condition condition = criteria.NewCondition();
            foreach (KeyValuePair<PropertyInfo, AttributeMapping> m in KeyOf(entity))
                condition.Equals(m.Value.ColumnName, ToDb(m.Key.GetValue(entity)));
            entity.Verified = Select(criteria, entity).Count > 0;
        }

        /// <summary>Inserts an entity that is not Verified, else updates its row by key.</summary>
        public void SaveChanges(EntityObject entity)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            List<KeyValuePair<PropertyInfo, AttributeMapping>> map = Map(entity.GetType());
            List<string> columns = map.Select(m => Quote(m.Value.ColumnName)).ToList();
            List<string> names = map.Select(m => Value(values, ToDb(m.Key.GetValue(entity)))).ToList();
            string sql = entity.Verified
                ? "UPDATE " + Quote(map[0].Value.TableName) + " SET "
                    + string.Join(", ", columns.Select((c, i) => c + " = " + names[i])) + KeyWhere(entity, values)
                : "INSERT INTO " + Quote(map[0].Value.TableName) + " (" + string.Join(", ", columns)
                    + ") VALUES (" + string.Join(", ", names) + ")";
            Run(sql, values, cmd => cmd.ExecuteNonQuery());
            entity.Verified = true;
        }

        public void DeleteEntity(EntityObject entity)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            string sql = "DELETE FROM " + Quote(Map(entity.GetType())[0].Value.TableName) + KeyWhere(entity, values);
            Run(sql, values, cmd => cmd.ExecuteNonQuery());
            entity.Verified = false;
        }
        #endregion

        #region SQL
        /// <summary>A column or table name, qualified or not, quoted for SQL.</summary>
        public static string Quote(string name)
        {
            return string.Join(".", name.Split('.').Select(p => "\"" + p.Replace("\"", "\"\"") + "\""));
        }

        internal static string Value(Dictionary<string, object> values, object value)
        {
            string name = "@w" + values.Count;
            values[name] = value;
            return name;
        }

        internal T Run<T>(string sql, Dictionary<string, object> values, Func<SqliteCommand, T> work)
        {
            bool opened = _Connection.State != ConnectionState.Open;
            if (opened)
                _Connection.Open();
            try
            {
                using (SqliteCommand cmd = _Connection.CreateCommand())
                {
                    cmd.CommandText = sql;
                    cmd.Transaction = _Transaction;
                    foreach (string name in Regex.Matches(sql, @"@\w+").Cast<Match>().Select(m => m.Value).Distinct())
                    {
                        object value;
                        if (!values.TryGetValue(name, out value))
                            value = Parameters[name];
                        cmd.Parameters.Add(new SqliteParameter(name, value ?? DBNull.Value));
                    }
                    return work(cmd);
                }
            }
            finally
            {
                if (opened && _Transaction == null)
                    _Connection.Close();
            }
        }

        private List<EntityObject> Select(CriteriaRetrieve criteria, EntityObject into)
        {
            List<KeyValuePair<PropertyInfo, AttributeMapping>> map = Map(criteria.EntityType);
            QueryRows rows = new QueryRows(this);
            rows.CommandText = "SELECT " + string.Join(", ", map.Select(m => Quote(m.Value.ColumnName)))
                + " FROM " + Quote(map[0].Value.TableName) + criteria.Sql(rows.Values);
            rows.Top = criteria.Top;
            rows.Open();
            List<EntityObject> entitys = new List<EntityObject>();
            for (; !rows.EOF; rows.MoveNext())
            {
                EntityObject entity = into ?? (EntityObject)Activator.CreateInstance(criteria.EntityType);
                for (int i = 0; i < map.Count; i++)
                    map[i].Key.SetValue(entity, FromDb(rows[i], map[i].Key.PropertyType));
                entity.Verified = true;
                entitys.Add(entity);
            }
            rows.Close();
            return entitys;
        }

        private static List<KeyValuePair<PropertyInfo, AttributeMapping>> Map(Type type)
        {
            return type.GetProperties()
                .Select(p => new KeyValuePair<PropertyInfo, AttributeMapping>(p, p.GetCustomAttribute<AttributeMapping>()))
                .Where(m => m.Value != null).ToList();
        }

        /// <summary>The mapped properties that make up the table's own primary key.</summary>
        private List<KeyValuePair<PropertyInfo, AttributeMapping>> KeyOf(EntityObject entity)
        {
            List<KeyValuePair<PropertyInfo, AttributeMapping>> map = Map(entity.GetType());
            QueryRows rows = new QueryRows(this);
            rows.Values["@w0"] = map[0].Value.TableName;
            rows.CommandText = "SELECT name FROM pragma_table_info(@w0) WHERE pk > 0";
            rows.Open();
            List<string> key = new List<string>();
            for (; !rows.EOF; rows.MoveNext())
                key.Add(rows[0].ToString());
            rows.Close();
            return map.Where(m => key.Contains(m.Value.ColumnName)).ToList();
        }

        private string KeyWhere(EntityObject entity, Dictionary<string, object> values)
        {
            return " WHERE " + string.Join(" AND ", KeyOf(entity).Select(m =>
                Quote(m.Value.ColumnName) + " = " + Value(values, ToDb(m.Key.GetValue(entity)))));
        }

        private static object ToDb(object value)
        {
            if (value is DateTime)
                return (DateTime)value == DateTime.MinValue ? null : ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
            return value;
        }

        private static object FromDb(object value, Type type)
        {
            if (value == null || value is DBNull)
                return type == typeof(string) ? "" : Activator.CreateInstance(type);
            if (type == typeof(DateTime))
                return DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
        #endregion
    }

    public class CriteriaRetrieve
    {
        private Condition _Condition = new Condition();
        private List<string> _OrderBy = new List<string>();

        public CriteriaRetrieve(Type entityType)
        {
            EntityType = entityType;
        }

        public Type EntityType { get; private set; }

        /// <summary>At most this many rows; 0 is no limit.</summary>
        public int Top { get; set; }

        public Condition NewCondition()
        {
            return _Condition;
        }

        public void OrderBy(string column, bool ascending)
        {
            _OrderBy.Add(StreamContext.Quote(column) + (ascending ? " ASC" : " DESC"));
        }

        internal string Sql(Dictionary<string, object> values)
        {
            string where = _Condition.Sql(values);
            return (where == "" ? "" : " WHERE " + where)
                + (_OrderBy.Count == 0 ? "" : " ORDER BY " + string.Join(", ", _OrderBy));
        }
    }

    /// <summary>
    /// Terms of one condition are ANDed; its children are ORed together, and that group is ANDed
    /// with the terms. A term with an empty column, and a child without terms, add nothing.
    /// </summary>
    public class Condition
    {
        private List<Tuple<string, string, object>> _Terms = new List<Tuple<string, string, object>>();
        private List<Condition> _Children = new List<Condition>();

        public Condition NewCondition()
        {
            Condition child = new Condition();
            _Children.Add(child);
            return child;
        }

        public void Equals(string column, object value) { Add("{0} = {1}", column, value); }
        public void GreaterThan(string column, object value) { Add("{0} > {1}", column, value); }
        public void LessThan(string column, object value) { Add("{0} < {1}", column, value); }
        /// <summary>The column contains the value, whatever its letter case.</summary>
        public void Expression(string column, object value) { Add("instr(lower({0}), lower({1})) > 0", column, value); }

        private void Add(string format, string column, object value)
        {
            if (column != "")
                _Terms.Add(Tuple.Create(format, column, value));
        }

        internal string Sql(Dictionary<string, object> values)
        {
            List<string> parts = _Terms.Select(t =>
                string.Format(t.Item1, StreamContext.Quote(t.Item2), StreamContext.Value(values, t.Item3))).ToList();
            List<string> any = _Children.Select(c => c.Sql(values)).Where(s => s != "").ToList();
            if (any.Count > 0)
                parts.Add("((" + string.Join(") OR (", any) + "))");
            return string.Join(" AND ", parts);
        }
    }

    /// <summary>Runs CommandText and reads at most Top rows (0 is no limit).</summary>
    public class QueryRows
    {
        private StreamContext _Trans;
        private List<object[]> _Rows = new List<object[]>();
        private int _Index;
        internal Dictionary<string, object> Values = new Dictionary<string, object>();

        public QueryRows(StreamContext trans)
        {
            _Trans = trans;
        }

        public string CommandText { get; set; }
        public int Top { get; set; }
        public string[] Names { get; private set; }

        public void Open()
        {
            _Trans.Run(CommandText, Values, cmd =>
            {
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    Names = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
                    while ((Top == 0 || _Rows.Count < Top) && reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        _Rows.Add(row);
                    }
                }
                return _Rows.Count;
            });
            _Index = 0;
        }

        public bool EOF { get { return _Index >= _Rows.Count; } }
        public void MoveNext() { _Index++; }
        public object this[int i] { get { return _Rows[_Index][i]; } }

        public void Close()
        {
            _Rows.Clear();
        }
    }
}
