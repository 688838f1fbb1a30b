using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dot.StreamObject;
using Ixlelin.Framework.Util;

namespace Ixlelin.Framework.Business
{
    /// <summary>The configured defaults of a screen's fields (table ZZDEFAULT).</summary>
    public class ZZDefault : BLogic
    {
        public string UID_CODE { get; set; } = "";

        /// <summary>The stored default of (UID_CODE, column), else the current value.</summary>
        public string getDefault(string column, string current)
        {
            List<VContexts> rows = VContexts.Load(Trans,
                "SELECT DEFAULT_VALUE FROM ZZDEFAULT WHERE UID_CODE = @v0 AND COLUMN_NAME = @v1", UID_CODE, column);
            return rows.Count > 0 ? rows[0]["DEFAULT_VALUE"] : current;
        }
    }

    /// <summary>A user's data rights on a table (table ZZDATAAUTH): security codes and right.</summary>
    public class ZZDataPermission : BLogic
    {
        public string TABLE_NAME { get; set; } = "";
        public VContexts ACCESS_AUTH { get; private set; } = new VContexts();

        public void DataAccessRight()
        {
            List<VContexts> rows = VContexts.Load(Trans,
                "SELECT * FROM ZZDATAAUTH WHERE LOGON_ID = @v0 AND TABLE_NAME = @v1", ZZLOGON_ID, TABLE_NAME);
            ACCESS_AUTH = rows.Count > 0 ? rows[0] : new VContexts();
        }

        /// <summary>Rows need ZSECURITY_CODEn equal to each of the user's non-empty SECURITY_CODEn.</summary>
        public void AccessCondition(Condition condition)
        {
            for (int n = 1; n <= 6; n++)
            {
                string code = ACCESS_AUTH["SECURITY_CODE" + n];
                if (code != "")
                    condition.Equals("ZSECURITY_CODE" + n, code);
            }
        }

        /// <summary>As AccessCondition, and the row's ZSECURITY_RIGHT not above the user's.</summary>
        public void UpdateCondition(Condition condition)
        {
            AccessCondition(condition);
            condition.LessThan("ZSECURITY_RIGHT", ACCESS_AUTH.getInteger("SECURITY_RIGHT") + 1);
        }

        public void DeleteCondition(Condition condition)
        {
            UpdateCondition(condition);
        }
    }

    /// <summary>A user's rights on a screen (table ZZDOCSAUTH).</summary>
    public class ZZDocsPermission : BLogic
    {
        public bool AccessRight(string uid, string logon, string right)
        {
            return VContexts.Load(Trans,
                "SELECT 1 FROM ZZDOCSAUTH WHERE UID_CODE = @v0 AND LOGON_ID = @v1 AND RIGHT_CODE = @v2",
                uid, logon, right).Count > 0;
        }
    }

    /// <summary>Settings (table ZZSETTING): the user's row, else the row for all users ('*').</summary>
    public class ZZSetting : BLogic
    {
        public bool getBoolean(string code, string byDefault)
        {
            List<VContexts> rows = VContexts.Load(Trans,
                "SELECT SETTING_VALUE FROM ZZSETTING WHERE SETTING_CODE = @v0 AND LOGON_ID IN (@v1, '*') ORDER BY LOGON_ID = '*'",
                code, ZZLOGON_ID);
            return (rows.Count > 0 ? rows[0]["SETTING_VALUE"] : byDefault) == "YES";
        }
    }

    public class XConvert : BLogic
    {
        public string ToDateTimeString(DateTime value)
        {
            return value == DateTime.MinValue ? "" : value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public string ToString(string value)
        {
            return value ?? "";
        }
    }

    /// <summary>Whether a column belongs to its table's own primary key.</summary>
    public class ZZCOLUMN : BLogic
    {
        public bool PK_COLUMN_BIT { get; private set; }

        public void getDefault(string table, string column)
        {
            PK_COLUMN_BIT = VContexts.Load(Trans,
                "SELECT 1 FROM pragma_table_info(@v0) WHERE name = @v1 AND pk > 0", table, column).Count > 0;
        }
    }

    public class ZZHDKeyLib : BLogic
    {
    }

    /// <summary>Builds the ZZQLite of a stored list query (table ZZUSQL: its columns in order).</summary>
    public class ZZSQLStatement : BLogic
    {
        public string UID_CODE { get; set; } = "";
        public int Restrict { get; set; }
        public ZZQLite oZZQLite { get; private set; }

        public void Process(string code)
        {
            oZZQLite = new ZZQLite(Trans);
            oZZQLite.Restrict = Restrict;
            foreach (VContexts row in VContexts.Load(Trans,
                "SELECT TABLE_NAME, COLUMN_NAME, NAME FROM ZZUSQL WHERE USQL_CODE = @v0 ORDER BY ORDINAL", code))
            {
                oZZQLite.AttributeMappings.Add(new AttributeMapping
                    { TableName = row["TABLE_NAME"], ColumnName = row["COLUMN_NAME"], Name = row["NAME"] });
            }
        }
    }

    /// <summary>
    /// A list query: its columns, where clauses (ANDed) and row restriction. Make() writes
    /// SQLStatement and sets its values, @p0, @p1, ..., among the context's parameters.
    /// </summary>
    public class ZZQLite
    {
        private StreamContext _Trans;
        private List<string> _Where = new List<string>();
        private List<object> _Values = new List<object>();

        public ZZQLite(StreamContext trans)
        {
            _Trans = trans;
        }

        public List<AttributeMapping> AttributeMappings { get; private set; } = new List<AttributeMapping>();
        public int Restrict { get; set; }
        public string SQLStatement { get; private set; } = "";

        /// <summary>
        /// The column contains the value, whatever its letter case; with key ZZLOOKUP_ANY_COLUMN, column is a ';' list and
        /// any of them may contain it. An empty column or value adds nothing.
        /// </summary>
        public void AddXWhereClause(string key, string column, string value)
        {
            if (string.IsNullOrEmpty(column) || string.IsNullOrEmpty(value))
                return;
            string[] columns = key == "ZZLOOKUP_ANY_COLUMN" ? column.Split(';').Where(c => c != "").ToArray() : new[] { column };
            string name = Value(value);
            _Where.Add("(" + string.Join(" OR ", columns.Select(c => "instr(lower(" + StreamContext.Quote(c) + "), lower(" + name + ")) > 0")) + ")");
        }

        public void Make()
        {
            SQLStatement = "SELECT " + string.Join(", ", AttributeMappings.Select(m => Column(m)))
                + " FROM " + string.Join(", ", AttributeMappings.Select(m => StreamContext.Quote(m.TableName)).Distinct())
                + (_Where.Count == 0 ? "" : " WHERE " + string.Join(" AND ", _Where))
                + " ORDER BY " + Column(AttributeMappings[0])
                + (Restrict > 0 ? " LIMIT " + Value(Restrict) : "");
            for (int i = 0; i < _Values.Count; i++)
                _Trans.Parameters["@p" + i] = _Values[i];
        }

        private string Value(object value)
        {
            _Values.Add(value);
            return "@p" + (_Values.Count - 1);
        }

        private static string Column(AttributeMapping mapping)
        {
            return StreamContext.Quote(mapping.TableName + "." + mapping.ColumnName);
        }
    }

    /// <summary>The screens' captions (table ZZCAPTION), by screen and label.</summary>
    public class ZZCaptions
    {
        private Dictionary<string, string> _Captions = new Dictionary<string, string>();

        public string DbName { get; set; } = "";

        public void LoadCaption()
        {
            foreach (VContexts row in VContexts.Load(new StreamContext(DbName), "SELECT UID_CODE, LABEL_ID, CAPTION FROM ZZCAPTION"))
                _Captions[row["UID_CODE"] + "|" + row["LABEL_ID"]] = row["CAPTION"];
        }

        /// <summary>The stored caption, else the label itself.</summary>
        public string Caption(string uid, string label)
        {
            string caption;
            return _Captions.TryGetValue(uid + "|" + label, out caption) ? caption : label;
        }
    }
}
