/*
 * Tests for the UID02110A region maintenance screen that drive it through Browser requests against
 * a freshly seeded database. Open rebuilds the data and loads the DEMO live block, and Shown
 * condenses the form's status, code and name into one string. Each Click posts the page's current
 * state, so the steps inside a test depend on what came before. Assertions check field values,
 * rendered HTML, the region list, reported exceptions and, for saves and deletes, the stored rows
 * through Db.Exec.
 */
using System;
using System.Linq;
using Xunit;

namespace Ixlelin.Tests
{
    public class UID02110AUITests
    {
        /// <summary>
        /// Rebuilds the database on every call. The sql argument is appended after the five seeded
        /// regions (R01 to R05, "Region 1" to "Region 5"), so it can update or delete seeded rows.
        /// The query argument is appended to the opening request, for example
        /// "&amp;lnk_REGNCDM_REGN_CODE=R02" to open on R02.
        /// </summary>
        private static Browser Open(string sql = "", string query = "")
        {
            Db.Fresh(Db.Regions(5) + sql);
            Browser page = new Browser();
            page.Open("ZZLiveBlock=DEMO" + query);
            return page;
        }

        /// <summary>
        /// Joins status, code and name with colons so one assertion covers all three. A first open
        /// with no event yields an empty status, for example ":R01:Region 1".
        /// </summary>
        private static string Shown(Browser page)
        {
            return page.Value("ZZVIEW_STATUS_CODE") + ":" + page.Value("Txt_REGNCDM_REGN_CODE") + ":" + page.Value("Txt_REGNCDM_REGN_NAME01");
        }

        [Fact]
        public void OpenShowsTheFirstOrTheLinkedRegionWithFormToolbarLookupAndList()
        {
            Browser page = Open();
            Assert.Equal(":R01:Region 1", Shown(page));
            Assert.Contains(">Region code *</th>", page.Html);
            // The button's formaction carries the event as RETRIEVE%3bNEXT (the semicolon
            // URL-encoded), with &amp; separating the parameters inside the HTML attribute.
            Assert.Contains("formaction=\"?ZZEventArgs=RETRIEVE%3bNEXT&amp;ZZEventStatus=VIEW&amp;ZZEventStage=\">Next</button>", page.Html);
            Assert.Contains("<input type=\"text\" name=\"Txt_Quick_Lookup\" value=\"\">", page.Html);
            // List marks the current region with a trailing asterisk.
            Assert.Equal("R01*,R02,R03,R04,R05", page.List());
            // A lnk_ parameter on a plain open selects that region instead of the first.
            page.Open("ZZLiveBlock=DEMO&lnk_REGNCDM_REGN_CODE=R03");
            Assert.Equal(":R03:Region 3", Shown(page));
        }

        [Fact]
        public void NavigationButtonsMoveAndShowTheEnds()
        {
            Browser page = Open();
            page.Click("Last");
            Assert.Equal("VIEW:R05:Region 5", Shown(page));
            page.Click("Next");
            // Moving past the last region leaves the record and reports the exception as "field:
            // code argument".
            Assert.Equal("REGN_CODE: DataEOF DataEOF", page.Exceptions());
            page.Click("Prev");
            Assert.Equal("R04", page.Value("Txt_REGNCDM_REGN_CODE"));
            page.Click("First");
            page.Click("Next");
            Assert.Equal("R02", page.Value("Txt_REGNCDM_REGN_CODE"));
            page.Click("First");
            page.Click("Prev");
            Assert.Equal("REGN_CODE: DataBOF DataBOF", page.Exceptions());
            // Cancelling an edit of R05 shows R01, not the region that was being edited.
            page.Click("Last");
            page.Click("Edit");
            page.Click("Cancel");
            Assert.Equal("VIEW:R01:Region 1", Shown(page));
        }

        [Fact]
        public void NewThenSaveAddsTheRegionOrKeepsTheFormInAddMode()
        {
            Browser page = Open();
            page.Click("New");
            Assert.Equal("ADDNEW::", Shown(page));
            Assert.Contains("name=\"Txt_REGNCDM_REGN_CODE\" value=\"\" size=\"8\"", page.Html);
            // A save with no name fails with DataMiss on REGN_NAME01. The form stays in ADDNEW and
            // keeps the typed code R09.
            page.Click("Save", "Txt_REGNCDM_REGN_CODE=R09");
            Assert.Equal("REGN_NAME01: DataMiss ", page.Exceptions());
            Assert.Equal("ADDNEW:R09:", Shown(page));
            // An existing code is rejected with DataExist naming that code, and the form remains
            // in add mode.
            page.Click("Save", "Txt_REGNCDM_REGN_CODE=R02", "Txt_REGNCDM_REGN_NAME01=Taken");
            Assert.Equal("REGN_CODE: DataExist R02", page.Exceptions());
            Assert.Equal("ADDNEW", page.Value("ZZVIEW_STATUS_CODE"));
            // Quotes and an ampersand are stored verbatim. The page HTML-encodes them on render,
            // as the next assertions show.
            page.Click("Save", "Txt_REGNCDM_REGN_CODE=R09", "Txt_REGNCDM_REGN_NAME01=\"Nine\" & Co");
            Assert.Equal("VIEW:R09:\"Nine\" & Co", Shown(page));
            Assert.Contains("&quot;Nine&quot; &amp; Co", page.Html);
            // A successful add fills the add-audit fields with the DEMO block's user and a
            // non-empty date.
            Assert.Equal("ADMIN", page.Value("Txt_REGNCDM_UZADD_USER"));
            Assert.NotEqual("", page.Value("Txt_REGNCDM_UZADD_DATE"));
            Assert.Equal("\"Nine\" & Co", Db.Exec("SELECT REGN_NAME01 FROM REGNCDM WHERE REGN_CODE = 'R09'"));
        }

        [Fact]
        public void EditSaveRenamesAndDeleteMovesToTheNextRegion()
        {
            Browser page = Open("", "&lnk_REGNCDM_REGN_CODE=R02");
            page.Click("Edit");
            Assert.Equal("UPDATE:R02:Region 2", Shown(page));
            // In UPDATE mode the key field renders readonly, so only the name can change.
            Assert.Contains("name=\"Txt_REGNCDM_REGN_CODE\" value=\"R02\" readonly", page.Html);
            page.Click("Save", "Txt_REGNCDM_REGN_NAME01=South");
            Assert.Equal("VIEW:R02:South", Shown(page));
            Assert.Equal("ADMIN", page.Value("Txt_REGNCDM_UZCHG_USER"));
            Assert.Equal("South", Db.Exec("SELECT REGN_NAME01 FROM REGNCDM WHERE REGN_CODE = 'R02'"));
            // After the delete, the form moves to the next region in code order, R03.
            page.Click("Delete");
            Assert.Equal("VIEW:R03:Region 3", Shown(page));
            // COUNT(*) comes back as a long, hence 0L.
            Assert.Equal(0L, Db.Exec("SELECT COUNT(*) FROM REGNCDM WHERE REGN_CODE = 'R02'"));
        }

        [Fact]
        public void QuickLookupOnAnyColumnOrOneColumnFiltersTheList()
        {
            // Renaming R02 to "Capital R04" makes the any-column search for "r04" match R02 by
            // name and R04 by code, case-insensitively. The first match, R02, becomes current.
            Browser page = Open("UPDATE REGNCDM SET REGN_NAME01 = 'Capital R04' WHERE REGN_CODE = 'R02';");
            Assert.Contains("name=\"Txt_Quick_Field\" value=\"ZZLOOKUP_ANY_COLUMN\"", page.Html);
            page.Click("Find", "Txt_Quick_Lookup=r04");
            Assert.Equal("R02", page.Value("Txt_REGNCDM_REGN_CODE"));
            Assert.Equal("R02*,R04", page.List());

            // Setting ZZLOOKUP_ANY_COLUMN to NO makes Txt_Quick_Field limit the search to one
            // column. Code "R04" then matches only R04, and name "capital" matches only R02.
            page = Open("INSERT INTO ZZSETTING VALUES ('*', 'ZZLOOKUP_ANY_COLUMN', 'NO');"
                + "UPDATE REGNCDM SET REGN_NAME01 = 'Capital R04' WHERE REGN_CODE = 'R02';");
            page.Click("Find", "Txt_Quick_Field=REGNCDM.REGN_CODE", "Txt_Quick_Lookup=R04");
            Assert.Equal("R04*", page.List());
            page.Click("Find", "Txt_Quick_Field=REGNCDM.REGN_NAME01", "Txt_Quick_Lookup=capital");
            Assert.Equal("R02*", page.List());
            Assert.Contains("value=\"REGNCDM.REGN_NAME01\" selected", page.Html);
        }

        [Fact]
        public void TheListPagesByFifteenAndPicksARow()
        {
            // Twenty regions with fifteen per page give a first page R01 to R15 and a second page
            // of five.
            Db.Fresh(Db.Regions(20));
            Browser page = new Browser();
            page.Open("ZZLiveBlock=DEMO");
            Assert.Equal(15, page.List().Split(',').Length);
            Assert.DoesNotContain("Previous page", page.Html);
            page.Click("Next page");
            Assert.Equal("R16,R17,R18,R19,R20", page.List());
            Assert.DoesNotContain("Next page", page.Html);
            // Pick takes the first row of the page on screen (R16), and the list stays on that
            // page.
            page.Click("Pick");
            Assert.Equal("VIEW:R16:Region 16", Shown(page));
            Assert.Equal("R16*,R17,R18,R19,R20", page.List());
            page.Click("Previous page");
            Assert.StartsWith("R01,R02", page.List());
        }

        [Fact]
        public void TheTabRestoresLookupColumnStageAndRegionFromThePanels()
        {
            Browser page = Open();
            page.Click("Find", "Txt_Quick_Lookup=Region 4", "ZZEventStage=S2");
            // Clicking the screen's own tab ignores the values posted with it. The lookup text,
            // search column, stage S2 and region R04 come back from the earlier Find.
            page.Click("UID02110A", "Txt_Quick_Lookup=other", "Txt_REGNCDM_REGN_CODE=R01", "Txt_Quick_Field=REGNCDM.REGN_CODE", "ZZEventStage=S9");
            Assert.Equal("VIEW:R04:Region 4", Shown(page));
            Assert.Equal("S2", page.Value("Txt_REGNCDM_USTAGE_CODE"));
            Assert.Equal("Region 4", page.Value("Txt_Quick_Lookup"));
            Assert.Equal("ZZLOOKUP_ANY_COLUMN", page.Value("Txt_Quick_Field"));
            Assert.Equal("R04*", page.List());
        }

        [Fact]
        public void AUserDefinedEventLeavesTheRegion()
        {
            Browser page = Open("", "&lnk_REGNCDM_REGN_CODE=R03");
            // A user-defined PRINT;LABEL event on a VIEW postback keeps the typed name on screen
            // and reports no exception.
            page.Open("ZZLiveBlock=DEMO&IsPostBack=YES&Txt_REGNCDM_REGN_CODE=R03&Txt_REGNCDM_REGN_NAME01=Typed&ZZEventArgs=PRINT;LABEL&ZZEventStatus=VIEW");
            Assert.Equal("VIEW:R03:Typed", Shown(page));
            Assert.Equal("", page.Exceptions());
        }

        [Fact]
        public void SecurityCaptionsShowOnlyWithTheSecurityRight()
        {
            Browser page = Open();
            Assert.Contains(">Security code 1</th>", page.Html);
            Assert.Contains(">Added by</th>", page.Html);
            // Removing the SECURITY_CODE right hides both the security captions and the audit
            // inputs.
            page = Open("DELETE FROM ZZDOCSAUTH WHERE RIGHT_CODE = 'SECURITY_CODE';");
            Assert.DoesNotContain("Security code 1", page.Html);
            Assert.DoesNotContain("Txt_REGNCDM_UZADD_USER", page.Html);
        }

        [Fact]
        public void UserDefinedFieldsRenderByTypeAndDependencyLocksAField()
        {
            // The seeded fields cover four CDF types: D renders a date input, L a YES checkbox, N
            // a number input whose step comes from DECIMAL_POINT (2 gives 0.01), and T a text
            // input. WHEN takes its caption from ZZCAPTION through LABEL_ID and gets an asterisk
            // because COLUMN_NULLABLE is NO. The ZZDEPEND row makes NOTE readonly while AREA is
            // empty.
            Browser page = Open("INSERT INTO ZZCAPTION VALUES ('UID02110A', 'lbl_CDF_WHEN', 'Opened on');"
                + "INSERT INTO ZZCDF (UID_CODE, CDF_CODE, CDF_NAME01, LABEL_ID, CDF_TP_CODE, CDF_LENGTH, DECIMAL_POINT, STATUS_CODE, COLUMN_NULLABLE, ORDINAL) VALUES"
                + " ('UID02110A', 'WHEN', 'When', 'lbl_CDF_WHEN', 'D', 10, 0, 'VIEW', 'NO', 200000),"
                + " ('UID02110A', 'OPEN', 'Open', '', 'L', 1, 0, 'VIEW', 'YES', 200001),"
                + " ('UID02110A', 'AREA', 'Area', '', 'N', 10, 2, 'VIEW', 'YES', 200002),"
                + " ('UID02110A', 'NOTE', 'Note', '', 'T', 20, 0, 'VIEW', 'YES', 200003);"
                + "INSERT INTO ZZDEPEND VALUES ('UID02110A', 'Txt_CDF_NOTE', 'Txt_CDF_AREA');");
            Assert.Contains("<th>Opened on *</th><td><input type=\"date\" name=\"Txt_CDF_WHEN\" value=\"\">", page.Html);
            Assert.Contains("<th>Open</th><td><input type=\"checkbox\" name=\"Txt_CDF_OPEN\" value=\"YES\">", page.Html);
            Assert.Contains("<th>Area</th><td><input type=\"number\" name=\"Txt_CDF_AREA\" value=\"\" step=\"0.01\">", page.Html);
            Assert.Contains("<th>Note</th><td><input type=\"text\" name=\"Txt_CDF_NOTE\" value=\"\" readonly>", page.Html);
            // Posting AREA=2.5 unlocks NOTE, which renders with size 20 (its CDF_LENGTH), and the
            // posted OPEN=YES comes back checked.
            page.Click("First", "Txt_CDF_AREA=2.5", "Txt_CDF_OPEN=YES");
            Assert.Contains("name=\"Txt_CDF_NOTE\" value=\"\" size=\"20\"", page.Html);
            Assert.Contains("name=\"Txt_CDF_OPEN\" value=\"YES\" checked", page.Html);
        }

        [Fact]
        public void AUserWithoutAccessSeesNotAccessRightAndNoRegion()
        {
            // The GUEST block is rejected with NotAccessRight, and no region data is loaded or
            // shown.
            Browser page = Open("INSERT INTO ZZLIVEBLOCK VALUES ('GUEST', 'GUEST', 'EN');");
            page.Open("ZZLiveBlock=GUEST");
            Assert.Equal("UID02110A: NotAccessRight ", page.Exceptions());
            Assert.Equal("", page.Value("Txt_REGNCDM_REGN_CODE"));
            Assert.DoesNotContain("Region 1", page.Html);
        }
    }
}
