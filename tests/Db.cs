/*
 * Sets up the tests' database. Fresh finds the repository root, points DataDirectory at a new
 * temporary folder and runs the schema, seed data, sign-in rows and any extra SQL there. Exec runs
 * SQL on that folder's database, Regions writes region rows to pass to Fresh, and Logic gives a
 * signed-in business object.
 */
using System;
using System.IO;
using Dot.StreamObject;
using Mono.Data.Sqlite;
using Ixlelin.UserPanel;
using Xunit;

// DataDirectory is one per AppDomain, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixlelin.Tests
{
    /// <summary>A fresh database from db/ and the sign-in stand-in, in a folder of its own.</summary>
    public static class Db
    {
        public static void Fresh(string sql = "")
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries until a folder holds db/schema.sql.
            while (!File.Exists(Path.Combine(root, "db/schema.sql")))
                root = Path.GetDirectoryName(root);
            string dir = Path.Combine(Path.GetTempPath(), "uid02110a-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Exec builds its path from DataDirectory, so each Fresh gives later calls a new
            // database.
            AppDomain.CurrentDomain.SetData("DataDirectory", dir);
            // The scripts run as one batch in this order, so the caller's sql can use the tables
            // and rows created before it.
            Exec(File.ReadAllText(Path.Combine(root, "db/schema.sql")) + File.ReadAllText(Path.Combine(root, "db/data.sql"))
                + File.ReadAllText(Path.Combine(root, "stubs/signin/liveblock.sql")) + sql);
        }

        public static object Exec(string sql)
        {
            using (SqliteConnection c = new SqliteConnection("Data Source=" + AppDomain.CurrentDomain.GetData("DataDirectory") + "/ixlelin.db"))
            {
                c.Open();
                SqliteCommand cmd = c.CreateCommand();
                cmd.CommandText = sql;
                // Returns the first column of the first row the SQL yields, or null when it yields
                // none.
                return cmd.ExecuteScalar();
            }
        }

        public static string Regions(int count)
        {
            string sql = "";
            // With count 3 this writes R01, R02 and R03, named Region 1 to Region 3; count 0 gives
            // an empty string.
            for (int i = 1; i <= count; i++)
                sql += string.Format("INSERT INTO REGNCDM (REGN_CODE, REGN_NAME01, ZSECURITY_RIGHT) VALUES ('R{0:00}', 'Region {0}', 50);", i);
            return sql;
        }

        /// <summary>The business object as a caller joins it: Trans, live block and user, then Initialize.</summary>
        public static UID02110AM Logic(string user = "ADMIN")
        {
            StreamContext trans = new StreamContext("IXLELIN");
            trans.Writeable = true;
            UID02110AM logic = new UID02110AM();
            logic.Trans = trans;
            logic.ZZLiveBlock = "DEMO";
            logic.ZZLOGON_ID = user;
            logic.Initialize();
            return logic;
        }
    }
}
