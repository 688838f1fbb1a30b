/*
 * Builds each page as plain HTML on the server, with no script. Every button is a submit button
 * whose formaction query carries the event, so one post sends both the form fields and the event
 * keys. Window writes the request state back as hidden inputs, then the panel tabs, the toolbar,
 * the quick lookup, any exceptions, the XForm fields and the WebCellsPanel list. A page is
 * expected to call OnInit from the request, then Process on the list, then Render, because Render
 * only writes what the earlier steps stored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using Dot.StreamObject;
using Ixlelin.Framework.Business;
using Ixlelin.Framework.Event;
using Ixlelin.Framework.Util;

namespace Ixlelin.Framework.UI
{
    /// <summary>HTML pieces: every value written into the page is encoded.</summary>
    internal static class Html
    {
        public static string E(object value)
        {
            // Convert.ToString with the invariant culture turns null into an empty string and
            // formats numbers the same way on every server, and the result is then HTML-encoded.
            return HttpUtility.HtmlEncode(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public static string Input(string type, string name, string value, string more = "")
        {
            // Name and value are encoded, but type and more go in raw, so callers pass only fixed
            // attribute text in more.
            return "<input type=\"" + type + "\" name=\"" + E(name) + "\" value=\"" + E(value) + "\"" + more + ">";
        }

        /// <summary>A submit button whose own query carries its event, so the page needs no script.</summary>
        public static string Button(string caption, string eventArgs, string status, string stage, params string[] more)
        {
            // Each value is URL-encoded here, and the whole query is HTML-encoded again when it is
            // put into the attribute, so a ';' in "RETRIEVE;PICKUP" survives both steps.
            string query = "?ZZEventArgs=" + HttpUtility.UrlEncode(eventArgs) + "&ZZEventStatus=" + HttpUtility.UrlEncode(status)
                + "&ZZEventStage=" + HttpUtility.UrlEncode(stage);
            // more is read as pairs, a field name and then its value. Only the value is
            // URL-encoded.
            for (int i = 0; i < more.Length; i += 2)
                query += "&" + more[i] + "=" + HttpUtility.UrlEncode(more[i + 1]);
            // HttpRequest's indexer looks in the query string before the form. That is why the
            // event keys in this formaction, and any page field they repeat, win over the posted
            // hidden inputs.
            return "<button type=\"submit\" formaction=\"" + E(query) + "\">" + E(caption) + "</button>";
        }

        /// <summary>Whether a ',' list of view statuses holds the status; an empty status is VIEW.</summary>
        public static bool Lists(string statuses, string status)
        {
            // Wrapping both sides in commas makes only whole entries match: "ADDNEW,UPDATE" holds
            // UPDATE, because ",ADDNEW,UPDATE," contains ",UPDATE,", but a list holding only
            // PREVIEW does not hold VIEW.
            return ("," + statuses + ",").Contains("," + (status == "" ? "VIEW" : status) + ",");
        }
    }

    /// <summary>
    /// A form field. STATUS_CODE lists the view statuses in which it is editable; elsewhere it is a
    /// readonly input, which still posts, and HIDDEN makes it a hidden input.
    /// </summary>
    public class AComponent
    {
        public string Name { get; set; } = "";
        public string Caption { get; set; } = "";
        /// <summary>
        /// Virtual so that WebOption can fall back to its first option when nothing was posted.
        /// </summary>
        public virtual string Text { get; set; } = "";
        /// <summary>
        /// Either a ',' list of view statuses, or HIDDEN, which Render checks before anything else.
        /// </summary>
        public string STATUS_CODE { get; set; } = "";
        public string OnBlurEvents { get; set; } = "";
        /// <summary>
        /// When above zero, it sets both size and maxlength of a text input; zero leaves both out.
        /// </summary>
        public int Length { get; set; }
        public int Height { get; set; }
        public int Decimal_Point { get; set; }
        public int COLSPAN { get; set; }
        public int ROWSPAN { get; set; }
        public int Index { get; set; }
        public bool Compulsory { get; set; }
        /// <summary>
        /// XForm.Rows starts a new table row at a field with this set.
        /// </summary>
        public bool NEW_LINE { get; set; }
        public bool NEW_CELL { get; set; }
        public bool LINE_REVEAL { get; set; }

        public virtual bool Editable(string viewStatus)
        {
            return Html.Lists(STATUS_CODE, viewStatus);
        }

        public string Render(bool editable)
        {
            // A HIDDEN field becomes a hidden input whatever its editable flag.
            if (STATUS_CODE == "HIDDEN")
                return Html.Input("hidden", Name, Text);
            // readonly is used rather than disabled because a readonly input still posts, so
            // Window.OnInit reads the value back on the next request.
            return editable ? RenderInput() : Html.Input("text", Name, Text, " readonly");
        }

        protected virtual string RenderInput()
        {
            return Html.Input("text", Name, Text, Length > 0 ? " size=\"" + Length + "\" maxlength=\"" + Length + "\"" : "");
        }
    }

    public class WebTextBox : AComponent
    {
    }

    public class WebHideBox : AComponent
    {
    }

    public class WebDateBox : AComponent
    {
        protected override string RenderInput() { return Html.Input("date", Name, Text); }
    }

    public class WebCheckBox : AComponent
    {
        /// <summary>
        /// The box posts "YES" only when checked, and an unchecked box posts nothing, which
        /// Window.OnInit turns into an empty Text. A box that is not editable falls back to a
        /// readonly text input showing its Text.
        /// </summary>
        protected override string RenderInput() { return Html.Input("checkbox", Name, "YES", Text == "YES" ? " checked" : ""); }
    }

    public class WebFloatBox : AComponent
    {
        protected override string RenderInput()
        {
            // Decimal_Point 2 gives a step of 10^-2 = 0.01, and 0 gives 1. The invariant culture
            // keeps the decimal point a '.'.
            return Html.Input("number", Name, Text, " step=\"" + Math.Pow(10, -Decimal_Point).ToString(CultureInfo.InvariantCulture) + "\"");
        }
    }

    /// <summary>A read-only caption.</summary>
    public class WebCaption : AComponent
    {
        /// <summary>
        /// Never editable, so it renders as a readonly input unless its STATUS_CODE is HIDDEN.
        /// </summary>
        public override bool Editable(string viewStatus) { return false; }
    }

    /// <summary>A select of options; its Text is the posted value, else the first option's key.</summary>
    public class WebOption : AComponent
    {
        /// <summary>
        /// Options keep the order in which Add was called, and that order is also the order written
        /// into the select.
        /// </summary>
        private List<KeyValuePair<string, string>> _Options = new List<KeyValuePair<string, string>>();

        public string VIEW_STATUS_CODE { get; set; } = "";

        public void Add(string key, string caption)
        {
            _Options.Add(new KeyValuePair<string, string>(key, caption));
        }

        public override string Text
        {
            // With no posted value the first option's key stands in. A select with no options
            // reports the empty base text.
            get { return base.Text != "" || _Options.Count == 0 ? base.Text : _Options[0].Key; }
            set { base.Text = value; }
        }

        protected override string RenderInput()
        {
            // An option is marked selected when its key equals Text, so with nothing posted the
            // first option is selected.
            return "<select name=\"" + Html.E(Name) + "\">" + string.Concat(_Options.Select(o => "<option value=\"" + Html.E(o.Key) + "\""
                + (o.Key == Text ? " selected" : "") + ">" + Html.E(o.Value) + "</option>")) + "</select>";
        }
    }

    /// <summary>The quick lookup: a text box with its column option and a Find button.</summary>
    public class WebLookup : AComponent
    {
        public WebLookup()
        {
            // Window.OnInit reads the request field of this name into Text.
            Name = "Txt_Quick_Lookup";
            // The lookup text is editable only in VIEW, or an empty status, and readonly
            // elsewhere.
            STATUS_CODE = "VIEW";
        }

        public string UGET_CODE { get; set; } = "";
        public StreamContext Trans { get; set; }
        public string DbName { get; set; } = "";
        public WebOption XWebOption { get; set; } = new WebOption();
    }

    /// <summary>The stored buttons of a toolbar.</summary>
    public class WebBTNS : List<VContexts>
    {
    }

    /// <summary>Values by (panel, key); the window keeps them in a hidden field of the page.</summary>
    public class WebPanels
    {
        /// <summary>
        /// The name of the hidden input that Window writes and that dbTab.Create reads back.
        /// </summary>
        public const string FIELD = "ZZPanels";
        private Dictionary<string, VContexts> _Panels = new Dictionary<string, VContexts>();

        public WebPanels()
        {
        }

        public WebPanels(string text)
        {
            // Panels are encoded twice, first the keys of each panel and then the map of panel
            // names to those strings. This constructor undoes both steps in the same order in
            // which ToString applies them.
            Spliter panels = Spliter.Decode(text);
            foreach (string panel in panels.Keys)
                _Panels[panel] = Spliter.Decode(panels[panel]);
        }

        public string this[string panel, string key]
        {
            // A panel that was never set reads as an empty string instead of failing.
            get { VContexts values; return _Panels.TryGetValue(panel, out values) ? values[key] : ""; }
            set
            {
                // The first write to a panel creates it, so callers need not declare panels first.
                if (!_Panels.ContainsKey(panel))
                    _Panels[panel] = new VContexts();
                _Panels[panel][key] = value;
            }
        }

        public IEnumerable<string> Names { get { return _Panels.Keys; } }

        public void setValue(string panel, string key, VContexts value)
        {
            // A whole VContexts is stored as one encoded string under a single key, and
            // getVContexts decodes it again.
            this[panel, key] = value.ToString();
        }

        public VContexts getVContexts(string panel, string key)
        {
            return Spliter.Decode(this[panel, key]);
        }

        public override string ToString()
        {
            // Each panel is encoded on its own and then the whole map is encoded, which is the
            // shape the string constructor expects.
            VContexts panels = new VContexts();
            foreach (KeyValuePair<string, VContexts> panel in _Panels)
                panels[panel.Key] = panel.Value.ToString();
            return panels.ToString();
        }
    }

    /// <summary>
    /// The fields of a form in Index order, then the read-only captions. A stored dependency keeps
    /// a field read-only while the field it depends on is empty.
    /// </summary>
    public class XForm
    {
        /// <summary>
        /// Fields added with AuthObject are written after the others and are never editable.
        /// </summary>
        private List<AComponent> _AuthObjects = new List<AComponent>();
        /// <summary>
        /// Rows with NAME and DEPEND_NAME, as XDepend loads them.
        /// </summary>
        private List<VContexts> _Depends = new List<VContexts>();

        public string UID_CODE { get; set; } = "";
        public string DbName { get; set; } = "";
        public List<AComponent> Objects { get; private set; } = new List<AComponent>();

        public void AddObject(AComponent component) { Objects.Add(component); }
        public void AuthObject(AComponent component) { _AuthObjects.Add(component); }
        public void AddXDepend(List<VContexts> depends) { _Depends.AddRange(depends); }

        public void Render(HtmlTextWriter objTextWriter, string viewStatus)
        {
            objTextWriter.Write("<table class=\"form\">");
            // OrderBy is stable, so fields with equal Index keep the order in which they were
            // added. A field is editable only when its status list allows it and no dependency
            // locks it.
            Rows(objTextWriter, Objects.OrderBy(c => c.Index), c => c.Editable(viewStatus) && !Locked(c));
            Rows(objTextWriter, _AuthObjects, c => false);
            objTextWriter.Write("</table>");
        }

        private bool Locked(AComponent component)
        {
            // If field B depends on A and A's posted Text is empty, B is written readonly. A
            // dependency on a name that is not among Objects never locks anything.
            return _Depends.Any(d => d["NAME"] == component.Name && Objects.Any(o => o.Name == d["DEPEND_NAME"] && o.Text == ""));
        }

        private static void Rows(HtmlTextWriter objTextWriter, IEnumerable<AComponent> components, Func<AComponent, bool> editable)
        {
            // Tracks whether a table row is open, so the first visible field always starts a row.
            bool open = false;
            foreach (AComponent c in components)
            {
                // Hidden fields get no caption or cell and do not start a row.
                if (c.STATUS_CODE == "HIDDEN")
                {
                    objTextWriter.Write(c.Render(false));
                    continue;
                }
                // For fields A, B (NEW_LINE) and C this writes one row holding A, then a second
                // row holding B and C.
                if (c.NEW_LINE || !open)
                    objTextWriter.Write((open ? "</tr>" : "") + "<tr>");
                open = true;
                objTextWriter.Write("<th>" + Html.E(c.Caption) + (c.Compulsory ? " *" : "") + "</th><td>" + c.Render(editable(c)) + "</td>");
            }
            // Closes the last row only if a visible field opened one.
            if (open)
                objTextWriter.Write("</tr>");
        }
    }

    /// <summary>
    /// The paged list: PageSize rows of the page kept in VIEW_STATUS, from the USQL_CODE query with
    /// the where clauses, each with the PK_DATA of its key columns.
    /// </summary>
    public class WebCellsPanel
    {
        /// <summary>
        /// Each clause is kept as (key, column, value) and passed to ZZQLite only in Process, in
        /// the order added.
        /// </summary>
        private List<string[]> _Where = new List<string[]>();
        private bool _More;
        private string _LOGON_ID = "";

        public string ZZMUKI_EDITION { get; set; } = "";
        public string Name { get; set; } = "";
        public string UID_CODE { get; set; } = "";
        public string USQL_CODE { get; set; } = "";
        public string STATUS_CODE { get; set; } = "";
        public bool IsRender { get; set; }
        public string DbName { get; set; } = "";
        public int PageSize { get; set; }
        public bool WxfLook_Up { get; set; }
        public VContexts VIEW_STATUS { get; set; } = new VContexts();
        public StreamContext Trans { get; set; }
        public string VIEW_STATUS_CODE { get; set; } = "";
        public string VIEW_STAGEU_CODE { get; set; } = "";
        public string ZZEventArgs { get; set; } = "";
        public string Pointer_Value { get; set; } = "";
        public Wxf Wxf { get; private set; } = new Wxf();

        /// <summary>
        /// A missing page, or one below 1, is treated as page 1.
        /// </summary>
        private int Page { get { return Math.Max(1, VIEW_STATUS.getInteger("PAGE")); } }

        /// <summary>The request field that carries the list's page number.</summary>
        internal string PageField { get { return Name + "_PAGE"; } }

        public void OnInit(HttpContext objHttpContext)
        {
            VIEW_STATUS["PAGE"] = objHttpContext.Request[PageField];
            // The user comes from the live block in the request, and an unknown block gives an
            // empty LOGON_ID.
            _LOGON_ID = XLiveManagement.getInstance()[objHttpContext.Request["ZZLiveBlock"]].getValue("LOGON_ID");
        }

        public void AddXWhereClause(string key, string column, string value)
        {
            _Where.Add(new[] { key, column, value });
        }

        /// <summary>Lists nothing for a user without the ACCESS right on the screen.</summary>
        public void Process()
        {
            ZZDocsPermission permission = new ZZDocsPermission();
            permission.Trans = Trans;
            if (!IsRender || !permission.AccessRight(UID_CODE, _LOGON_ID, "ACCESS"))
                return;
            ZZSQLStatement statement = new ZZSQLStatement();
            statement.Trans = Trans;
            statement.UID_CODE = UID_CODE;
            // One row past the end of the page is fetched to learn whether a next page exists.
            // Page 2 with PageSize 10 gives LIMIT 21.
            statement.Restrict = Page * PageSize + 1;
            statement.Process(USQL_CODE);
            ZZQLite query = statement.oZZQLite;
            foreach (string[] where in _Where)
                query.AddXWhereClause(where[0], where[1], where[2]);
            // Make also places the clause values into Trans.Parameters as @p0, @p1 and so on, so
            // it must run before the query is opened.
            query.Make();

            QueryRows rows = new QueryRows(Trans);
            rows.CommandText = query.SQLStatement;
            rows.Open();
            Wxf = new Wxf();
            Wxf.XDeclareStart();
            query.AttributeMappings.ForEach(Wxf.XDeclare);
            Wxf.XDeclareFinal();
            ZZCOLUMN column = new ZZCOLUMN();
            column.Trans = Trans;
            // Key columns are looked up once per column before the rows are read, with one lookup
            // per column.
            List<bool> isKey = query.AttributeMappings.Select(m =>
            {
                column.getDefault(m.TableName, m.ColumnName);
                return column.PK_COLUMN_BIT;
            }).ToList();
            for (int n = 0; !rows.EOF; rows.MoveNext(), n++)
            {
                // In the example of LIMIT 21, rows 0 to 9 are skipped, rows 10 to 19 are kept, and
                // row 20 sets _More. After the loop, _More tells whether that extra row came back.
                _More = n >= Page * PageSize;
                if (n < (Page - 1) * PageSize || _More)
                    continue;
                List<string> key = new List<string>();
                Wxf.AddNew();
                for (int i = 0; i < query.AttributeMappings.Count; i++)
                {
                    AttributeMapping mapping = query.AttributeMappings[i];
                    // rows[i] is read by position, which works because the SELECT lists its
                    // columns in AttributeMappings order.
                    Wxf[mapping.Name] = rows[i];
                    if (isKey[i])
                        key.Add(ZZGeneral.Base64Encoder(mapping.ColumnName + "=" + rows[i]));
                }
                Wxf.PK_DATA = string.Join("|", key);
                Wxf.Update();
            }
            rows.Close();
        }

        public void Render(HtmlTextWriter objTextWriter)
        {
            if (!IsRender)
                return;
            // PK_DATA identifies the row but is not shown as a column.
            DataColumn[] columns = Wxf.Table.Columns.Cast<DataColumn>().Where(c => c.ColumnName != "PK_DATA").ToArray();
            // The extra empty header lines up with the Pick cell of each row.
            objTextWriter.Write("<table class=\"list\"><tr>" + (WxfLook_Up ? "<th></th>" : "")
                + string.Concat(columns.Select(c => "<th>" + Html.E(c.ColumnName) + "</th>")) + "</tr>");
            foreach (DataRow row in Wxf.Table.Rows)
            {
                string key = row["PK_DATA"].ToString();
                // The row whose PK_DATA equals Pointer_Value is marked current and shown bold by
                // the page style.
                objTextWriter.Write((key == Pointer_Value ? "<tr class=\"current\">" : "<tr>")
                    + (WxfLook_Up ? "<td>" + Html.Button("Pick", "RETRIEVE;PICKUP", "VIEW", VIEW_STAGEU_CODE, "ZZEventOpts", key) + "</td>" : "")
                    + string.Concat(columns.Select(c => "<td>" + Html.E(row[c]) + "</td>")) + "</tr>");
            }
            // The hidden page field keeps the current page on any other post. The page buttons
            // override it through their query.
            objTextWriter.Write("</table>" + Html.Input("hidden", PageField, Page.ToString()));
            if (Page > 1)
                objTextWriter.Write(Html.Button("Previous page", "RETRIEVE;", "VIEW", VIEW_STAGEU_CODE, PageField, (Page - 1).ToString()));
            // Next page is shown only when the query returned the extra row.
            if (_More)
                objTextWriter.Write(Html.Button("Next page", "RETRIEVE;", "VIEW", VIEW_STAGEU_CODE, PageField, (Page + 1).ToString()));
        }
    }

    /// <summary>
    /// The page: request state as hidden inputs, panels and their tabs, toolbar, quick lookup,
    /// exceptions, form and list.
    /// </summary>
    public class Window
    {
        private WebPanels _Panels = new WebPanels();
        private WebLookup _Lookup = new WebLookup();
        private XForm _Form = new XForm();
        /// <summary>
        /// Stays null when no list is added, and Render checks for that.
        /// </summary>
        private WebCellsPanel _WxfPanel;
        private WebBTNS _ToolBar = new WebBTNS();

        public StreamContext Trans { get; set; }
        public string ZZLiveBlock { get; set; } = "";
        public string LOGON_LANG { get; set; } = "";
        public string DbName { get; set; } = "";
        public string UID_CODE { get; set; } = "";
        public string Template { get; set; } = "";
        public string VIEW_STATUS_CODE { get; set; } = "";
        public string VIEW_STAGEU_CODE { get; set; } = "";
        public XStatus WindowsStatus { get; set; } = new XStatus();
        public List<LogisticException> Exceptions { get; set; } = new List<LogisticException>();

        public void AddPanels(WebPanels panels) { _Panels = panels; }
        public void AddLookUp(WebLookup lookup) { _Lookup = lookup; }
        public void AddWebForm(XForm form) { _Form = form; }
        public void AddWxfPanel(WebCellsPanel panel) { _WxfPanel = panel; }
        public void AddToolBar(WebBTNS toolbar) { _ToolBar = toolbar; }

        /// <summary>Sets the form fields, the lookup text and its option from the request.</summary>
        public void OnInit(HttpContext objHttpContext)
        {
            // Only the form, lookup and option that are already added are read, so AddWebForm and
            // AddLookUp must come first. A field missing from the request becomes an empty string.
            foreach (AComponent component in _Form.Objects.Concat(new AComponent[] { _Lookup, _Lookup.XWebOption }))
                component.Text = objHttpContext.Request[component.Name] ?? "";
        }

        public void Render(HtmlTextWriter objTextWriter)
        {
            // An empty status counts as VIEW in every Html.Lists check below.
            string status = VIEW_STATUS_CODE;
            objTextWriter.Write("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + Html.E(UID_CODE)
                + "</title><style>tr.current { font-weight: bold; }</style></head><body><form method=\"post\">");
            foreach (string key in XStatus.LASTING)
                objTextWriter.Write(Html.Input("hidden", key, key == "IsPostBack" ? "YES" : WindowsStatus[key]));
            objTextWriter.Write(Html.Input("hidden", WebPanels.FIELD, _Panels.ToString()) + "<nav class=\"tabs\">");
            foreach (string panel in _Panels.Names)
                objTextWriter.Write(Html.Button(panel, "RETRIEVE;ACTIVETAB", "VIEW", VIEW_STAGEU_CODE));
            objTextWriter.Write("</nav><nav class=\"toolbar\">");
            // A stored button appears only when its VIEW_STATUS_CODES list holds the current
            // status.
            foreach (VContexts button in _ToolBar.Where(b => Html.Lists(b["VIEW_STATUS_CODES"], status)))
                objTextWriter.Write(Html.Button(button["BTN_NAME"], button["EVENT_ARGS"], button["EVENT_STATUS"], VIEW_STAGEU_CODE));
            WebOption option = _Lookup.XWebOption;
            // Find sets the list's page field to 1, so a new lookup starts at the first page.
            objTextWriter.Write("</nav><div class=\"lookup\">" + option.Render(option.Editable(status)) + _Lookup.Render(_Lookup.Editable(status))
                + Html.Button("Find", "RETRIEVE;LOOKUP", "VIEW", VIEW_STAGEU_CODE, _WxfPanel == null ? "" : _WxfPanel.PageField, "1") + "</div>");
            if (Exceptions.Count > 0)
                objTextWriter.Write("<ul class=\"exceptions\">" + string.Concat(Exceptions.Select(x =>
                    "<li>" + Html.E(x.Message) + "</li>")) + "</ul>");
            _Form.Render(objTextWriter, status);
            if (_WxfPanel != null)
                _WxfPanel.Render(objTextWriter);
            objTextWriter.Write("</form></body></html>");
        }
    }
}
