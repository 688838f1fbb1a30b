/*
 * Shared helpers for the business layer, the pages and the tests. VContexts.Load runs a query
 * through a StreamContext and turns each row into a VContexts, a name-to-string map in which a
 * missing name reads as "". VContexts.ToString and Spliter.Decode are a pair: one writes the
 * values as Base64 "name=value" tokens joined by '|', and the other reads them back. Wxf builds a
 * DataTable in a set order: declare the columns, then add and fill one row at a time. The rest
 * carry a business error, read the current request or settings, and write trace lines to standard
 * error.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using Dot.StreamObject;

namespace Ixlelin.Framework.Util
{
    /// <summary>A business error: the field it is about, its code, and a reference value.</summary>
    public class LogisticException : Exception
    {
        /// <summary>
        /// The message joins the three parts. For example, name "REGN_CODE", logistic "DataMiss"
        /// and refx "" give "REGN_CODE: DataMiss " with a trailing space.
        /// </summary>
        public LogisticException(string name, string logistic, string refx)
            : base(name + ": " + logistic + " " + refx)
        {
            Name = name;
            Logistic = logistic;
            Refx = refx;
        }

        public string Name { get; private set; }
        public string Logistic { get; private set; }
        public string Refx { get; private set; }
    }

    public static class Util
    {
        public static bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }

    public static class ZZGeneral
    {
        public static string Base64Encoder(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>The current request's value of a query or form field, or "".</summary>
        public static string XRequest(string name)
        {
            // Outside a request, HttpContext.Current is null and this gives "". HttpRequest's
            // indexer looks in the query string, the form, cookies and server variables, and an
            // absent name also ends as "".
            return HttpContext.Current == null ? "" : HttpContext.Current.Request[name] ?? "";
        }

        public static string DbName()
        {
            // AppSettings gives null when the key is absent.
            return ConfigurationManager.AppSettings["DbName"];
        }
    }

    public static class ZZTrace
    {
        /// <summary>
        /// This is a public static switch that any code can flip at run time. Debug writes only
        /// while it is true, but Error always writes.
        /// </summary>
        public static bool IXLELIN_DEBUG_LOG = false;

        public static void Debug(string file, string message)
        {
            if (IXLELIN_DEBUG_LOG)
                Console.Error.WriteLine(file + ": " + message);
        }

        public static void Error(string file, object error)
        {
            Console.Error.WriteLine(file + ": " + error);
        }
    }

    /// <summary>Named values; a missing name reads as "".</summary>
    public class VContexts
    {
        private Dictionary<string, string> _Values = new Dictionary<string, string>();

        public string this[string name]
        {
            // A name that was never set and one set to "" read the same.
            get { string value; return _Values.TryGetValue(name, out value) ? value : ""; }
            // Null is stored as "", so no stored value is ever null.
            set { _Values[name] = value ?? ""; }
        }

        public int Count { get { return _Values.Count; } }
        public IEnumerable<string> Keys { get { return _Values.Keys; } }

        public string getValue(string name) { return this[name]; }
        /// <summary>
        /// Only the exact, case-sensitive text "YES" counts as true, so "yes", "Y" and "" are all
        /// false.
        /// </summary>
        public bool getBoolean(string name) { return this[name] == "YES"; }

        public int getInteger(string name)
        {
            int value;
            // TryParse leaves 0 when it fails, so "", "abc" and an overflowing "99999999999" all
            // give 0.
            int.TryParse(this[name], out value);
            return value;
        }

        /// <summary>The values as Base64 "name=value" tokens joined by '|', the form that Spliter reads.</summary>
        public override string ToString()
        {
            // Each pair is encoded whole, so a '|' or '=' inside a name or value survives the
            // round trip through Spliter.Decode. For example, REGN_CODE "R01" becomes the Base64
            // of "REGN_CODE=R01". Tokens follow the dictionary's enumeration order.
            return string.Join("|", _Values.Select(v => ZZGeneral.Base64Encoder(v.Key + "=" + v.Value)));
        }

        /// <summary>Runs a query whose values are named @v0, @v1, ... and gives each row by column name.</summary>
        public static List<VContexts> Load(StreamContext trans, string sql, params object[] values)
        {
            // The values go into the context's Parameters by position: the first is "@v0", the
            // second "@v1", and so on. The SQL must refer to them by those names.
            for (int i = 0; i < values.Length; i++)
                trans.Parameters["@v" + i] = values[i];
            QueryRows rows = new QueryRows(trans);
            rows.CommandText = sql;
            rows.Open();
            List<VContexts> list = new List<VContexts>();
            for (; !rows.EOF; rows.MoveNext())
            {
                VContexts row = new VContexts();
                for (int i = 0; i < rows.Names.Length; i++)
                    row[rows.Names[i]] = Convert.ToString(rows[i], CultureInfo.InvariantCulture);
                list.Add(row);
            }
            rows.Close();
            return list;
        }
    }

    /// <summary>Reads "name=value" tokens, Base64-encoded when DecodeBase64, into named values.</summary>
    public class Spliter : VContexts
    {
        private string _Text;

        public Spliter(string text)
        {
            // Null text is treated as empty, so Split then yields no values.
            _Text = text ?? "";
        }

        /// <summary>
        /// These defaults match the form that VContexts.ToString writes.
        /// </summary>
        public char Separator { get; set; } = '|';
        public char Separatorb { get; set; } = '=';
        public bool DecodeBase64 { get; set; }

        /// <summary>The values of Base64 "name=value" tokens joined by '|', as VContexts writes them.</summary>
        public static Spliter Decode(string text)
        {
            Spliter values = new Spliter(text);
            values.DecodeBase64 = true;
            // Every token must be valid Base64, or Convert.FromBase64String throws a
            // FormatException.
            values.Split();
            return values;
        }

        public void Split()
        {
            // Empty tokens are skipped, so "a=1||b=2" and a leading or trailing '|' read the same
            // as "a=1|b=2".
            foreach (string token in _Text.Split(Separator).Where(t => t != ""))
            {
                string pair = DecodeBase64 ? Encoding.UTF8.GetString(Convert.FromBase64String(token)) : token;
                // The text is split at the first '=' only, so "k=a=b" gives k = "a=b". A token
                // with no '=' is ignored, and when a name repeats, the later value wins.
                int at = pair.IndexOf(Separatorb);
                if (at >= 0)
                    this[pair.Substring(0, at)] = pair.Substring(at + 1);
            }
        }
    }

    /// <summary>A list of rows: XDeclare a column per mapping, then AddNew, set values, Update.</summary>
    public class Wxf
    {
        /// <summary>
        /// This is the row being filled. AddNew sets it, the indexer and PK_DATA write into it, and
        /// Update adds it to Table.
        /// </summary>
        private DataRow _Row;

        public DataTable Table { get; private set; } = new DataTable();

        /// <summary>
        /// A new table replaces the old one, so earlier columns and rows are dropped.
        /// </summary>
        public void XDeclareStart() { Table = new DataTable(); }
        public void XDeclare(AttributeMapping mapping) { Table.Columns.Add(mapping.Name); }
        /// <summary>
        /// PK_DATA is always the last column, and the PK_DATA setter needs it to exist.
        /// </summary>
        public void XDeclareFinal() { Table.Columns.Add("PK_DATA"); }
        public void AddNew() { _Row = Table.NewRow(); }
        /// <summary>
        /// Calling Update twice without AddNew in between tries to add the same DataRow again,
        /// which DataTable rejects with an ArgumentException.
        /// </summary>
        public void Update() { Table.Rows.Add(_Row); }

        public object this[string name]
        {
            // Null is stored as DBNull. A name that was not declared with XDeclare makes DataRow
            // throw.
            set { _Row[name] = value ?? DBNull.Value; }
        }

        public string PK_DATA
        {
            set { _Row["PK_DATA"] = value; }
        }
    }
}
