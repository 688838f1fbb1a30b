/*
 * xUnit tests of the UID02110AM business logic against a prepared database. Each test first calls
 * Db.Fresh, in some tests with SQL of its own, then takes a logic object from Db.Logic. It calls
 * Verify, Default, Search, Retrieves, AddNew, Update, Delete or UserDefine, and checks the
 * returned entity's fields and its exceptions, written as "Name:Logistic" by Codes. Tests that
 * write commit and close the logic's context before reading stored rows back with Scalar. The last
 * test repeats the calls for the user "GUEST" and expects each one refused with nothing stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ixlelin.Framework;
using Ixlelin.UserPanel;
using Xunit;

namespace Ixlelin.Tests
{
    public class UID02110AMTests
    {
        /// <summary>
        /// For example, one missing code gives "REGN_CODE:DataMiss", and no exceptions give "".
        /// </summary>
        private static string Codes(UID02110AE e)
        {
            return string.Join(",", e.Exceptions.Select(x => x.Name + ":" + x.Logistic));
        }

        /// <summary>
        /// The name defaults to "", so an entity can be built from a code alone.
        /// </summary>
        private static UID02110AE Entity(string code, string name = "")
        {
            UID02110AE e = new UID02110AE();
            e.REGN_CODE = code;
            e.REGN_NAME01 = name;
            return e;
        }

        /// <summary>Retrieves in a mode from a code (and P_DATA); the code shown, or its exceptions.</summary>
        private static string Retrieve(UID02110AM logic, string mode, string code = "", string pData = "", string lookup = "", string column = "")
        {
            // The mode goes in UDEF_CODE. LOOKUP also passes the search text and the column list
            // through Data. Returning either the code or the exception codes lets one string check
            // either outcome.
            XEventArgs args = new XEventArgs();
            args.UDEF_CODE = mode;
            if (mode == "LOOKUP")
            {
                args.Data["LOOKUP_DATA"] = lookup;
                args.Data["LOOKUP_COLUMN_NAME"] = column;
            }
            UID02110AE e = Entity(code);
            e.P_DATA = pData;
            e = logic.Retrieves(args, e);
            return e.Exceptions.Count > 0 ? Codes(e) : e.REGN_CODE;
        }

        private static object Scalar(string sql)
        {
            return Db.Exec(sql);
        }

        [Fact]
        public void VerifyTrimsTheCodeAndReportsMissingFields()
        {
            Db.Fresh();
            UID02110AM logic = Db.Logic();
            // Surrounding spaces in the code are expected to be trimmed, with no exceptions
            // raised.
            UID02110AE e = logic.Verify(Entity("  R1 ", "One"));
            Assert.Equal("R1", e.REGN_CODE);
            Assert.Empty(e.Exceptions);
            // A code of only spaces counts as missing. Each entity in the list carries its own
            // exceptions.
            List<UID02110AE> list = logic.Verify(new List<UID02110AE> { Entity("   ", "One"), Entity("R2") });
            Assert.Equal("REGN_CODE:DataMiss", Codes(list[0]));
            Assert.Equal("REGN_NAME01:DataMiss", Codes(list[1]));
        }

        [Fact]
        public void DefaultTakesTheStoredDefaultElseKeepsTheValue()
        {
            // The stored default for REGN_NAME01 becomes "Unnamed", and REGN_CODE's default is
            // removed. The test then expects the name replaced and the code kept.
            Db.Fresh("UPDATE ZZDEFAULT SET DEFAULT_VALUE = 'Unnamed' WHERE COLUMN_NAME = 'REGN_NAME01';"
                + "DELETE FROM ZZDEFAULT WHERE COLUMN_NAME = 'REGN_CODE';");
            UID02110AE e = Db.Logic().Default(Entity("R7", "Old"));
            Assert.Equal("R7", e.REGN_CODE);
            Assert.Equal("Unnamed", e.REGN_NAME01);
        }

        [Fact]
        public void SearchFiltersRestrictsAndKeysTheRows()
        {
            Db.Fresh(Db.Regions(12));
            UID02110AM logic = Db.Logic();
            // Filters come in column/value pairs numbered from 1: {"A","x","B","y"} sets T1=A,
            // V1=x, T2=B, V2=y.
            Func<int, string[], string[]> search = (top, filters) =>
            {
                XEventArgs args = new XEventArgs();
                args.Top = top;
                for (int i = 0; i < filters.Length; i += 2)
                {
                    args.Data["T" + (i / 2 + 1)] = filters[i];
                    args.Data["V" + (i / 2 + 1)] = filters[i + 1];
                }
                // Each row of the Wxf table is read as "code/PK_DATA".
                return logic.Search(args, Entity("")).Wxf.Table.Rows.Cast<System.Data.DataRow>()
                    .Select(r => r["REGN_CODE"] + "/" + r["PK_DATA"]).ToArray();
            };
            string[] all = search(20, new string[0]);
            Assert.Equal(12, all.Length);
            // PK_DATA is expected as the Base64 of "REGN_CODE=R01", the token form that
            // VContexts.ToString writes and Spliter.Decode reads.
            Assert.Equal("R01/" + Convert.ToBase64String(Encoding.UTF8.GetBytes("REGN_CODE=R01")), all[0]);
            // With Top at 2, the search is expected to give three rows.
            Assert.Equal(3, search(2, new string[0]).Length);
            // A pair with an empty value and a pair with an empty column are both expected to add
            // no filter. The name filter "region 1" then matches R01 and R10 to R12 regardless of
            // letter case.
            Assert.Equal(new[] { "R01", "R10", "R11", "R12" }, search(20,
                new[] { "REGNCDM.REGN_CODE", "", "REGNCDM.REGN_NAME01", "region 1", "", "x" }).Select(r => r.Split('/')[0]));
            // The two filters are expected to combine: a code containing "R1" and a name
            // containing "2" leave only R12.
            Assert.Equal(new[] { "R12" }, search(20,
                new[] { "REGN_CODE", "R1", "REGN_NAME01", "2" }).Select(r => r.Split('/')[0]));
        }

        [Fact]
        public void RetrievesMoveThroughTheRegionsInEveryMode()
        {
            // Renaming R05 to "Capital" gives the LOOKUP on "capital" below a single match.
            Db.Fresh(Db.Regions(5) + "UPDATE REGNCDM SET REGN_NAME01 = 'Capital' WHERE REGN_CODE = 'R05';");
            UID02110AM logic = Db.Logic();
            Assert.Equal("R01", Retrieve(logic, "FIRST"));
            Assert.Equal("R05", Retrieve(logic, "LAST"));
            Assert.Equal("R03", Retrieve(logic, "NEXT", "R02"));
            // With P_DATA "R04", NEXT from R02 is expected to give R05 rather than R03.
            Assert.Equal("R05", Retrieve(logic, "NEXT", "R02", "R04"));
            Assert.Equal("R02", Retrieve(logic, "PREV", "R03"));
            // CANCEL is expected to return the first region, whatever code was given.
            Assert.Equal("R01", Retrieve(logic, "CANCEL", "R03"));
            Assert.Equal("R04", Retrieve(logic, "", "R04"));
            Assert.Equal("R03", Retrieve(logic, "ACTIVETAB", "R03"));
            Assert.Equal("REGN_CODE:DataEOF", Retrieve(logic, "NEXT", "R05"));
            Assert.Equal("REGN_CODE:DataBOF", Retrieve(logic, "PREV", "R01"));
            Assert.Equal("R04", Retrieve(logic, "LOOKUP", lookup: "Region 4", column: "REGNCDM.REGN_NAME01"));
            // The column list starts with ';' and names both columns. The lookup is expected to
            // match on either column, ignoring case.
            string any = ";REGNCDM.REGN_CODE;REGNCDM.REGN_NAME01";
            Assert.Equal("R05", Retrieve(logic, "LOOKUP", lookup: "capital", column: any));
            Assert.Equal("R02", Retrieve(logic, "LOOKUP", lookup: "R02", column: any));
            // When the lookup finds nothing, the entity's own code R09 is expected back with no
            // exceptions, even though no region R09 exists.
            Assert.Equal("R09", Retrieve(logic, "LOOKUP", "R09", lookup: "Nowhere", column: any));
        }

        [Fact]
        public void RetrievesFollowTheDescendingSettingAndTheDataRights()
        {
            // ADMIN's 'NO' for ZZOrderByAsc is expected to win over the '*' 'YES', so the order is
            // descending. R02 is the only region without security code 'A'.
            Db.Fresh(Db.Regions(5) + "INSERT INTO ZZSETTING VALUES ('*', 'ZZOrderByAsc', 'YES'), ('ADMIN', 'ZZOrderByAsc', 'NO');"
                + "UPDATE ZZDATAAUTH SET SECURITY_CODE1 = 'A'; UPDATE REGNCDM SET ZSECURITY_CODE1 = 'A' WHERE REGN_CODE <> 'R02';");
            UID02110AM logic = Db.Logic();
            Assert.Equal("R05", Retrieve(logic, "FIRST"));
            Assert.Equal("R01", Retrieve(logic, "LAST"));
            // NEXT from R03 in descending order is expected to skip R02, which lies outside the
            // data rights. Retrieving R02 by its code still finds it.
            Assert.Equal("R01", Retrieve(logic, "NEXT", "R03"));
            Assert.Equal("R04", Retrieve(logic, "PREV", "R03"));
            Assert.Equal("REGN_CODE:DataEOF", Retrieve(logic, "NEXT", "R01"));
            Assert.Equal("R02", Retrieve(logic, "", "R02"));
            // The context is closed before Db.Exec runs, and a fresh logic then expects DataBlank
            // for an empty table.
            logic.Trans.Close();
            Db.Exec("DELETE FROM REGNCDM");
            Assert.Equal("REGN_CODE:DataBlank", Retrieve(Db.Logic(), "FIRST"));
        }

        [Fact]
        public void AddNewStampsAndInsertsTheRegion()
        {
            // The test expects security code S1 and right 30 from this setup to be stamped onto
            // the inserted row.
            Db.Fresh(Db.Regions(1) + "UPDATE ZZDATAAUTH SET SECURITY_CODE1 = 'S1', SECURITY_RIGHT = 30;");
            UID02110AM logic = Db.Logic();
            UID02110AE e = logic.AddNew(Entity(" R09", "Nine"));
            Assert.Empty(e.Exceptions);
            Assert.Equal("Verified", e.DATA_STATUS_CODE);
            Assert.Equal("ADMIN", e.UZADD_USER);
            Assert.NotEqual("", e.UZADD_DATE);
            Assert.Equal("S1", e.USECURITY_CODE1);
            // A second insert of an existing code is expected to give DataExist, and a missing
            // name DataMiss.
            Assert.Equal("REGN_CODE:DataExist", Codes(logic.AddNew(Entity("R01", "Again"))));
            Assert.Equal("REGN_NAME01:DataMiss", Codes(logic.AddNew(Entity("R10"))));
            logic.Trans.Commit();
            logic.Trans.Close();
            // The count of 2 means only R09 was added to the one seeded region.
            Assert.Equal("Nine/S1/30/ADMIN", Scalar("SELECT REGN_NAME01 || '/' || ZSECURITY_CODE1 || '/' || ZSECURITY_RIGHT || '/' || ZADD_USER FROM REGNCDM WHERE REGN_CODE = 'R09'"));
            Assert.Equal(2L, Scalar("SELECT COUNT(*) FROM REGNCDM"));
        }

        [Fact]
        public void UpdateChangesTheNameWithinTheUsersRights()
        {
            // R02 has right 60, which the test expects to lie outside ADMIN's rights. Both rows
            // get ZADD_USER "OTHER" so the test can check that an update keeps the original adder.
            Db.Fresh(Db.Regions(2) + "UPDATE REGNCDM SET ZSECURITY_RIGHT = 60, ZADD_USER = 'OTHER' WHERE REGN_CODE = 'R02';"
                + "UPDATE REGNCDM SET ZADD_USER = 'OTHER' WHERE REGN_CODE = 'R01';");
            UID02110AM logic = Db.Logic();
            UID02110AE e = logic.Update(Entity("R01", "Renamed"));
            Assert.Empty(e.Exceptions);
            Assert.Equal("ADMIN", e.UZCHG_USER);
            Assert.Equal("OTHER", e.UZADD_USER);
            // A row outside the rights is expected to report DataNotFd, the same as a code that
            // does not exist.
            Assert.Equal("REGN_CODE:DataNotFd", Codes(logic.Update(Entity("R02", "Out of rights"))));
            Assert.Equal("REGN_CODE:DataNotFd", Codes(logic.Update(Entity("R99", "Missing"))));
            // Contains is used because an empty code may report more than one exception.
            Assert.Contains("REGN_CODE:DataMiss", Codes(logic.Update(Entity("", "No code"))));
            logic.Trans.Commit();
            logic.Trans.Close();
            Assert.Equal("Renamed/ADMIN", Scalar("SELECT REGN_NAME01 || '/' || ZCHG_USER FROM REGNCDM WHERE REGN_CODE = 'R01'"));
            Assert.Equal("Region 2", Scalar("SELECT REGN_NAME01 FROM REGNCDM WHERE REGN_CODE = 'R02'"));
        }

        [Fact]
        public void DeleteRemovesTheRegion()
        {
            Db.Fresh(Db.Regions(2) + "UPDATE REGNCDM SET ZSECURITY_RIGHT = 60 WHERE REGN_CODE = 'R02';");
            UID02110AM logic = Db.Logic();
            Assert.Empty(logic.Delete(Entity("R01")).Exceptions);
            // R02, outside the rights, is expected to be refused as DataNotFd and to stay stored.
            Assert.Equal("REGN_CODE:DataNotFd", Codes(logic.Delete(Entity("R02"))));
            Assert.Equal("REGN_CODE:DataNotFd", Codes(logic.Delete(Entity("R99"))));
            Assert.Equal("REGN_CODE:DataMiss", Codes(logic.Delete(Entity(""))));
            logic.Trans.Commit();
            logic.Trans.Close();
            Assert.Equal("R02", Scalar("SELECT group_concat(REGN_CODE) FROM REGNCDM"));
        }

        [Fact]
        public void UserDefineKeepsTheEntityAndMissingRightsTouchNothing()
        {
            Db.Fresh(Db.Regions(1));
            UID02110AE e = Entity("R01", "Same");
            UID02110AM logic = Db.Logic();
            // UserDefine is expected to return the very same instance, unchanged and without
            // exceptions.
            Assert.Same(e, logic.UserDefine(new XEventArgs(), e));
            logic.Trans.Close();
            Assert.Equal("R01/Same/", e.REGN_CODE + "/" + e.REGN_NAME01 + "/" + Codes(e));

            UID02110AM guest = Db.Logic("GUEST");
            XEventArgs args = new XEventArgs();
            args.UDEF_CODE = "FIRST";
            // Every call by GUEST is expected to be refused with a right-specific code under
            // UID02110A, and Retrieves is expected to leave the code empty.
            Assert.Equal("UID02110A:NotAccessRight", Codes(guest.Search(args, Entity(""))));
            UID02110AE none = guest.Retrieves(args, Entity(""));
            Assert.Equal("UID02110A:NotAccessRight", Codes(none));
            Assert.Equal("", none.REGN_CODE);
            Assert.Equal("UID02110A:NotAddnewRight", Codes(guest.AddNew(Entity("R02", "Two"))));
            Assert.Equal("UID02110A:NotUpdateRight", Codes(guest.Update(Entity("R01", "Changed"))));
            Assert.Equal("UID02110A:NotDeleteRight", Codes(guest.Delete(Entity("R01"))));
            guest.Trans.Commit();
            guest.Trans.Close();
            // Even after a commit, only the original R01 row with its seeded name remains.
            Assert.Equal("R01/Region 1", Scalar("SELECT group_concat(REGN_CODE || '/' || REGN_NAME01) FROM REGNCDM"));
        }
    }
}
