/*
 * Builds and renders an edit-and-browse page for records with a code (REGN_CODE) and a name
 * (REGN_NAME01), plus security and audit captions and extra fields defined in data. OnInit must
 * run first: it reads request status, creates the shared StreamContext (Trans), loads captions,
 * builds the form, the lookup and the paged grid, and attaches them all to one Window. setValue
 * copies control text into the UID02110AE entity, and getValue copies the entity back into the
 * controls and a panel value. Render then builds toolbars, turns the lookup text into a grid
 * filter, writes view codes back into status and draws the window.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.IO;

using Dot.StreamObject;
using Ixlelin.Framework;
using Ixlelin.Framework.Data;
using Ixlelin.Framework.Util;
using Ixlelin.Framework.Business;
using Ixlelin.Framework.Event;
using Ixlelin.Framework.UI;

/**
 * <pre>
 *  User Interface Server Page.
 *  Title: (UID02110AV)User Options Server page.
 * </pre>
 */

namespace Ixlelin.UserPanel
{
    /// <summary>
    /// One instance holds the page's controls, the entity they bind to, and the request status
    /// values that OnInit copies out of _STATUS_DATA into the string properties below.
    /// </summary>
    public class UID02110AV
    {

        /// <summary>
        /// Used as the tag for every ZZTrace call in this class.
        /// </summary>
        private const string ZFILE_NAME = "UID02110AV";
        /// <summary>
        /// Passed to the grid panel as ZZMUKI_EDITION.
        /// </summary>
        private const string IXLELIN_EDITION = "MIN";

        private XForm oXForm;
        private StreamContext Trans;
        /// <summary>
        /// This default instance is replaced in OnInit by the panels dbTab creates, so panel writes
        /// made before OnInit are lost.
        /// </summary>
        private WebPanels objWebPanels = new WebPanels();
        private XEventArgs objXEventArgs = new XEventArgs();
        private ZZDocsPermission _DocsPermission = new ZZDocsPermission();
        /// <summary>
        /// Keyed status store bound to the HttpContext in OnInit. OnInit reads event and view
        /// values from it, and Render writes the view codes back before handing it to the window.
        /// </summary>
        private XStatus _STATUS_DATA = new XStatus();
        private WebLookup _WebLookup = new WebLookup();
        private WebOption _WebOption = new WebOption();
        private Window oWindow = new Window();
        private WebBTNS objWebBTNS = new WebBTNS();
        private WebCellsPanel _WebCellsPanel = new WebCellsPanel();
        /// <summary>
        /// These captions are attached to the form only when the logon has the SECURITY_CODE right,
        /// but getValue fills their text either way.
        /// </summary>
        private WebCaption objREGNCDM_USECURITY_CODE1 = new WebCaption();
        private WebCaption objREGNCDM_USECURITY_CODE2 = new WebCaption();
        private WebCaption objREGNCDM_USECURITY_CODE3 = new WebCaption();
        private WebCaption objREGNCDM_USECURITY_CODE4 = new WebCaption();
        private WebCaption objREGNCDM_USECURITY_CODE5 = new WebCaption();
        private WebCaption objREGNCDM_USECURITY_CODE6 = new WebCaption();
        private WebCaption objREGNCDM_UZADD_DATE = new WebCaption();
        private WebCaption objREGNCDM_UZADD_USER = new WebCaption();
        private WebCaption objREGNCDM_UZCHG_DATE = new WebCaption();
        private WebCaption objREGNCDM_UZCHG_USER = new WebCaption();
        private WebCaption objREGNCDM_USECURITY_RIGHT = new WebCaption();
        private WebCaption objREGNCDM_USTAGE_CODE = new WebCaption();
        private WebHideBox objDATA_VFS_UXDIR_CODE = new WebHideBox();
        private WebCaption objREGNCDM_XUID_CODE = new WebCaption();

        /// <summary>
        /// Receives one component per data-defined field row, in the order ZZCDF returns them.
        /// </summary>
        private List<AComponent> _ZZCDFElect = new List<AComponent>();

        /// <summary>
        /// Handed to oWindow in Render just before drawing.
        /// </summary>
        public List<LogisticException> Exceptions = new List<LogisticException>();

        private string _ATVT_CODE = "";
        /// <summary>
        /// Key for captions, permissions, panels, options and dependencies. OnInit sets it again to
        /// the same value.
        /// </summary>
        private string UID_CODE = "UID02110A";
        private string _DbName = "";
        /// <summary>
        /// Defaults to NONE until a caller sets DATA_STATUS_CODE.
        /// </summary>
        private string _DATA_STATUS_CODE = "NONE";
        private string _LOGON_LANG = "";
        private string _ZZLiveBlock = "";
        private string _ZZEventOpts = "";
        private string _ZZVIEW_STATUS_CODE = "";
        private string _ZZVIEW_STAGEU_CODE = "";
        private string _ZZEventStatus = "";
        private string _ZZEventStage = "";
        private string _ZZEventArgs = "";
        private string _ZZLOGON_ID = "";

        private XConvert _Convert = new XConvert();
        private ZZCaptions _Captions = new ZZCaptions();
        private UID02110AE _UID02110AEntity = new UID02110AE();
        private WebTextBox objREGNCDM_REGN_CODE = new WebTextBox();
        private WebTextBox objREGNCDM_REGN_NAME01 = new WebTextBox();

        /// <summary>
        /// Moves user input from the two text boxes into the entity. On a first request (IsPostBack
        /// empty), a non-empty lnk_REGNCDM_REGN_CODE request value replaces the code box text. For
        /// example, a link carrying R01 gives REGN_CODE "R01" even when the box is blank. Later
        /// posts ignore that value.
        /// </summary>
        public void setValue()
        {
            _UID02110AEntity.REGN_CODE = _Convert.ToString(objREGNCDM_REGN_CODE.Text);
            if (_STATUS_DATA["IsPostBack"] == "")
            {
                if (ZZGeneral.XRequest("lnk_REGNCDM_REGN_CODE") != "")
                {
                    _UID02110AEntity.REGN_CODE = ZZGeneral.XRequest("lnk_REGNCDM_REGN_CODE");
                }
            }
            _UID02110AEntity.REGN_NAME01 = _Convert.ToString(objREGNCDM_REGN_NAME01.Text);
        }

        /// <summary>
        /// Inverse of setValue: pushes entity values into the controls. Call it after OnInit,
        /// because the XREGN_CODE panel write goes to the panels object that OnInit installs.
        /// USECURITY_RIGHT is converted with ToString, while the other captions take the entity
        /// strings as they are.
        /// </summary>
        public void getValue()
        {
            objWebPanels["UID02110A", "XREGN_CODE"] = _Convert.ToString(_UID02110AEntity.REGN_CODE);
            objREGNCDM_REGN_CODE.Text = _Convert.ToString(_UID02110AEntity.REGN_CODE);
            objREGNCDM_REGN_NAME01.Text = _Convert.ToString(_UID02110AEntity.REGN_NAME01);
            objREGNCDM_USECURITY_CODE1.Text = _UID02110AEntity.USECURITY_CODE1;
            objREGNCDM_USECURITY_CODE2.Text = _UID02110AEntity.USECURITY_CODE2;
            objREGNCDM_USECURITY_CODE3.Text = _UID02110AEntity.USECURITY_CODE3;
            objREGNCDM_USECURITY_CODE4.Text = _UID02110AEntity.USECURITY_CODE4;
            objREGNCDM_USECURITY_CODE5.Text = _UID02110AEntity.USECURITY_CODE5;
            objREGNCDM_USECURITY_CODE6.Text = _UID02110AEntity.USECURITY_CODE6;
            objREGNCDM_USECURITY_RIGHT.Text = _UID02110AEntity.USECURITY_RIGHT.ToString();
            objREGNCDM_UZADD_DATE.Text = _UID02110AEntity.UZADD_DATE;
            objREGNCDM_UZADD_USER.Text = _UID02110AEntity.UZADD_USER;
            objREGNCDM_UZCHG_DATE.Text = _UID02110AEntity.UZCHG_DATE;
            objREGNCDM_UZCHG_USER.Text = _UID02110AEntity.UZCHG_USER;
        }

        /// <summary>
        /// Steps run in dependency order. Status is read before Trans exists. Captions are loaded
        /// before any Caption call. Controls are added to oXForm before the form goes to the
        /// window. The grid's OnInit runs before it is attached. oWindow.OnInit runs last, once
        /// every part is in place.
        /// </summary>
        public void OnInit(HttpContext objHttpContext)
        {

            UID_CODE = "UID02110A";
            // Sets the DbName property, overwriting anything a caller assigned earlier.
            DbName = ZZGeneral.DbName();

            _STATUS_DATA.OnInit(objHttpContext);
            _STATUS_DATA["ZZXUID_CODE"] = UID_CODE;
            // Records the page code and grid query code in status. The grid panel below uses the
            // same QID02110A.
            _STATUS_DATA["ZZUSQL_CODE"] = "QID02110A";

            // Each status value is copied into its property so Render and the grid can use it
            // later.
            ZZEventOpts = _STATUS_DATA["ZZEventOpts"];
            ZZLiveBlock = _STATUS_DATA["ZZLiveBlock"];
            LOGON_LANG = _STATUS_DATA["LOGON_LANG"];
            ZZEventStatus = _STATUS_DATA["ZZEventStatus"];
            ZZEventStage = _STATUS_DATA["ZZEventStage"];
            ZZEventArgs = _STATUS_DATA["ZZEventArgs"];
            ZZVIEW_STATUS_CODE = _STATUS_DATA["ZZVIEW_STATUS_CODE"];
            ZZVIEW_STAGEU_CODE = _STATUS_DATA["ZZVIEW_STAGEU_CODE"];

            // Single StreamContext shared by captions, permissions, panels, lookup, options,
            // dependencies, toolbars and the window.
            Trans = new StreamContext(DbName);

            ZZTrace.Debug(ZFILE_NAME, "...123456...---" + ZZLiveBlock);
            XLiveManagement objXLive = XLiveManagement.getInstance();
            objXLive.DbName = DbName;
            // The logon id comes from the live block named by ZZLiveBlock. AccessRight uses it
            // below to gate the security captions.
            ZZLOGON_ID = objXLive[ZZLiveBlock].getValue("LOGON_ID");

            // A language in the request status wins, and the live block's LOGON_LANG is used only
            // when status has none.
            if (LOGON_LANG == "")
                LOGON_LANG = objXLive[ZZLiveBlock].getValue("LOGON_LANG");

            _Convert.ZZLiveBlock = ZZLiveBlock;
            _Convert.Trans = Trans;

            _Captions = new ZZCaptions();
            _Captions.DbName = DbName;
            _DocsPermission.Trans = Trans;

            dbTab dbTab = new dbTab();
            dbTab.UID_CODE = UID_CODE;
            dbTab.Trans = Trans;
            dbTab.Create();
            objWebPanels = dbTab.Panels;

            oWindow.AddPanels(objWebPanels);
            oWindow.Trans = Trans;
            oWindow.ZZLiveBlock = ZZLiveBlock;
            oWindow.LOGON_LANG = LOGON_LANG;

            ZZSetting objZZSetting = new ZZSetting();
            objZZSetting.Trans = Trans;

            // Must precede every _Captions.Caption call below.
            _Captions.LoadCaption();

            /// build lookup
            _WebOption.Name = "Txt_Quick_Field";
            _WebOption.STATUS_CODE = "VIEW";
            _WebOption.VIEW_STATUS_CODE = "VIEW";
            // The setting defaults to YES. When it is true, an any-column entry is added first and
            // the option control's status changes from VIEW to HIDDEN.
            bool ZZLOOKUP_ANY_COLUMN = objZZSetting.getBoolean("ZZLOOKUP_ANY_COLUMN", "YES");
            if (ZZLOOKUP_ANY_COLUMN)
            {
                _WebOption.Add("ZZLOOKUP_ANY_COLUMN", _Captions.Caption(UID_CODE, "lbl_ZZLOOKUP_ANY_COLUMN"));
                _WebOption.STATUS_CODE = "HIDDEN";
                _WebOption.VIEW_STATUS_CODE = "HIDDEN";
            }
            // Option keys are table.column strings. Render passes the selected key straight into
            // the grid's where clause.
            _WebOption.Add("REGNCDM.REGN_CODE", _Captions.Caption(UID_CODE, "lbl_REGN_CODE"));
            _WebOption.Add("REGNCDM.REGN_NAME01", _Captions.Caption(UID_CODE, "lbl_REGN_NAME01"));

            // The lookup runs query QDD02110A, separate from the grid's QID02110A.
            _WebLookup.UGET_CODE = "QDD02110A";
            _WebLookup.Trans = Trans;
            _WebLookup.DbName = DbName;
            _WebLookup.XWebOption = _WebOption;
            oWindow.AddLookUp(_WebLookup);

            XOption objXOption = new XOption();
            objXOption.UID_CODE = UID_CODE;
            objXOption.Trans = Trans;

            XDepend objXDepend = new XDepend();
            objXDepend.UID_CODE = UID_CODE;
            objXDepend.Trans = Trans;

            ZZCDF objZZCDF = new ZZCDF();
            objZZCDF.UID_CODE = UID_CODE;
            objZZCDF.Trans = Trans;

            oXForm = new XForm();
            oXForm.UID_CODE = UID_CODE;
            oXForm.DbName = DbName;

            // Code box, eight characters and required. Its STATUS_CODE names only ADDNEW, while
            // the name box also names UPDATE.
            objREGNCDM_REGN_CODE.Name = "Txt_REGNCDM_REGN_CODE";
            objREGNCDM_REGN_CODE.OnBlurEvents = "";
            objREGNCDM_REGN_CODE.Length = 8;
            objREGNCDM_REGN_CODE.Height = 0;
            objREGNCDM_REGN_CODE.Decimal_Point = 0;
            objREGNCDM_REGN_CODE.STATUS_CODE = "ADDNEW";
            objREGNCDM_REGN_CODE.Compulsory = true;
            objREGNCDM_REGN_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_REGN_CODE");
            objREGNCDM_REGN_CODE.COLSPAN = 1;
            objREGNCDM_REGN_CODE.ROWSPAN = 1;
            // Index values 102000 and 103000 order the fixed boxes. The hidden box uses 102002,
            // which falls between them.
            objREGNCDM_REGN_CODE.Index = 102000;
            objREGNCDM_REGN_CODE.NEW_LINE = true;
            objREGNCDM_REGN_CODE.NEW_CELL = true;
            objREGNCDM_REGN_CODE.LINE_REVEAL = false;
            oXForm.AddObject(objREGNCDM_REGN_CODE);

            objREGNCDM_REGN_NAME01.Name = "Txt_REGNCDM_REGN_NAME01";
            objREGNCDM_REGN_NAME01.OnBlurEvents = "";
            objREGNCDM_REGN_NAME01.Length = 40;
            objREGNCDM_REGN_NAME01.Height = 0;
            objREGNCDM_REGN_NAME01.Decimal_Point = 0;
            objREGNCDM_REGN_NAME01.STATUS_CODE = "ADDNEW,UPDATE";
            objREGNCDM_REGN_NAME01.Compulsory = true;
            objREGNCDM_REGN_NAME01.Caption = _Captions.Caption(UID_CODE, "lbl_REGN_NAME01");
            objREGNCDM_REGN_NAME01.COLSPAN = 1;
            objREGNCDM_REGN_NAME01.ROWSPAN = 1;
            objREGNCDM_REGN_NAME01.Index = 103000;
            objREGNCDM_REGN_NAME01.NEW_LINE = true;
            objREGNCDM_REGN_NAME01.NEW_CELL = true;
            objREGNCDM_REGN_NAME01.LINE_REVEAL = false;
            oXForm.AddObject(objREGNCDM_REGN_NAME01);

            // Must run before ZZCDFS is read.
            objZZCDF.Process();

            AComponent AC;
            // Maps each field row to a control by CDF_TP_CODE: D to date box, L to check box, N to
            // float box, and any other value to text box.
            foreach (VContexts dr in objZZCDF.ZZCDFS)
            {

                if (dr.getValue("CDF_TP_CODE") == "D")
                {
                    AC = new WebDateBox();
                }
                else if (dr.getValue("CDF_TP_CODE") == "L")
                {
                    AC = new WebCheckBox();
                }
                else if (dr.getValue("CDF_TP_CODE") == "N")
                {
                    AC = new WebFloatBox();
                }
                else
                {
                    AC = new WebTextBox();
                }
                // For example, CDF_CODE "X1" yields the control name "Txt_CDF_X1".
                AC.Name = "Txt_CDF_" + dr.getValue("CDF_CODE");
                AC.Length = dr.getInteger("CDF_LENGTH");
                AC.Height = 1;
                AC.Decimal_Point = dr.getInteger("DECIMAL_POINT");
                AC.STATUS_CODE = dr.getValue("STATUS_CODE");
                // Required exactly when the row's column is not nullable.
                AC.Compulsory = !dr.getBoolean("COLUMN_NULLABLE");
                // A non-empty LABEL_ID is looked up as a caption. Otherwise the row's CDF_NAME01
                // is shown as it is.
                if (dr.getValue("LABEL_ID") != "")
                {
                    AC.Caption = _Captions.Caption(UID_CODE, dr.getValue("LABEL_ID"));

                }
                else
                {
                    AC.Caption = dr.getValue("CDF_NAME01");
                }
                AC.COLSPAN = 1;
                AC.ROWSPAN = 1;
                // Taken from ORDINAL, the same property the fixed boxes set to 102000 and 103000.
                AC.Index = dr.getInteger("ORDINAL");
                AC.NEW_LINE = true;
                AC.NEW_CELL = true;
                AC.LINE_REVEAL = false;
                _ZZCDFElect.Add(AC);
                oXForm.AddObject(AC);
            }

            // Security and audit captions are added through AuthObject only when the logon holds
            // SECURITY_CODE on this page. Otherwise they stay off the form.
            if (_DocsPermission.AccessRight(UID_CODE, ZZLOGON_ID, "SECURITY_CODE"))
            {

                // NEW_LINE is set on the first of each pair (1 and 2, 3 and 4, 5 and 6, add date
                // and user, change date and user) and on USECURITY_RIGHT. USTAGE_CODE sets it to
                // false.
                objREGNCDM_USECURITY_CODE1.NEW_LINE = true;
                objREGNCDM_USECURITY_CODE1.Name = "Txt_REGNCDM_USECURITY_CODE1";
                objREGNCDM_USECURITY_CODE1.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE1");
                oXForm.AuthObject(objREGNCDM_USECURITY_CODE1);

                objREGNCDM_USECURITY_CODE2.Name = "Txt_REGNCDM_USECURITY_CODE2";
                objREGNCDM_USECURITY_CODE2.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE2");
                oXForm.AuthObject(objREGNCDM_USECURITY_CODE2);

                objREGNCDM_USECURITY_CODE3.NEW_LINE = true;
                objREGNCDM_USECURITY_CODE3.Name = "Txt_REGNCDM_USECURITY_CODE3";
                objREGNCDM_USECURITY_CODE3.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE3");
                oXForm.AuthObject(objREGNCDM_USECURITY_CODE3);

                objREGNCDM_USECURITY_CODE4.Name = "Txt_REGNCDM_USECURITY_CODE4";
                objREGNCDM_USECURITY_CODE4.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE4");
                oXForm.AuthObject(objREGNCDM_USECURITY_CODE4);

                objREGNCDM_USECURITY_CODE5.NEW_LINE = true;
                objREGNCDM_USECURITY_CODE5.Name = "Txt_REGNCDM_USECURITY_CODE5";
                objREGNCDM_USECURITY_CODE5.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE5");
                oXForm.AuthObject(objREGNCDM_USECURITY_CODE5);

                objREGNCDM_USECURITY_CODE6.Name = "Txt_REGNCDM_USECURITY_CODE6";
                objREGNCDM_USECURITY_CODE6.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE6");
                oXForm.AuthObject(objREGNCDM_USECURITY_CODE6);

                objREGNCDM_USECURITY_RIGHT.NEW_LINE = true;
                objREGNCDM_USECURITY_RIGHT.Name = "Txt_REGNCDM_USECURITY_RIGHT";
                objREGNCDM_USECURITY_RIGHT.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_RIGHT");
                oXForm.AuthObject(objREGNCDM_USECURITY_RIGHT);

                objREGNCDM_USTAGE_CODE.NEW_LINE = false;
                objREGNCDM_USTAGE_CODE.Name = "Txt_REGNCDM_USTAGE_CODE";
                objREGNCDM_USTAGE_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_USTAGE_CODE");
                oXForm.AuthObject(objREGNCDM_USTAGE_CODE);

                objREGNCDM_UZADD_DATE.NEW_LINE = true;
                objREGNCDM_UZADD_DATE.Name = "Txt_REGNCDM_UZADD_DATE";
                objREGNCDM_UZADD_DATE.Caption = _Captions.Caption(UID_CODE, "lbl_UZADD_DATE");
                oXForm.AuthObject(objREGNCDM_UZADD_DATE);

                objREGNCDM_UZADD_USER.Name = "Txt_REGNCDM_UZADD_USER";
                objREGNCDM_UZADD_USER.Caption = _Captions.Caption(UID_CODE, "lbl_UZADD_USER");
                oXForm.AuthObject(objREGNCDM_UZADD_USER);

                objREGNCDM_UZCHG_DATE.NEW_LINE = true;
                objREGNCDM_UZCHG_DATE.Name = "Txt_REGNCDM_UZCHG_DATE";
                objREGNCDM_UZCHG_DATE.Caption = _Captions.Caption(UID_CODE, "lbl_UZCHG_DATE");
                oXForm.AuthObject(objREGNCDM_UZCHG_DATE);

                objREGNCDM_UZCHG_USER.Name = "Txt_REGNCDM_UZCHG_USER";
                objREGNCDM_UZCHG_USER.Caption = _Captions.Caption(UID_CODE, "lbl_UZCHG_USER");
                oXForm.AuthObject(objREGNCDM_UZCHG_USER);
            }

            // Hidden box added whatever the permission, indexed to sit between the code and name
            // boxes.
            objDATA_VFS_UXDIR_CODE.Name = "Txt_DATA_VFS_UXDIR_CODE";
            objDATA_VFS_UXDIR_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_UXDIR_CODE");
            objDATA_VFS_UXDIR_CODE.NEW_CELL = true;
            objDATA_VFS_UXDIR_CODE.NEW_LINE = true;
            objDATA_VFS_UXDIR_CODE.Index = 102002;
            objDATA_VFS_UXDIR_CODE.STATUS_CODE = "HIDDEN";
            oXForm.AddObject(objDATA_VFS_UXDIR_CODE);

            // Shows the page code and is added outside the permission check.
            objREGNCDM_XUID_CODE.NEW_LINE = true;
            objREGNCDM_XUID_CODE.Name = "Txt_REGNCDM_XUID_CODE";
            objREGNCDM_XUID_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_XUID_CODE");
            objREGNCDM_XUID_CODE.Text = "UID02110A";
            oXForm.AuthObject(objREGNCDM_XUID_CODE);
            // Dependencies are processed and attached only after every control, including the
            // data-defined ones, is on the form.
            objXDepend.Process();
            oXForm.AddXDepend(objXDepend.Depends);


            oWindow.AddWebForm(oXForm);

            // Grid panel that browses query QID02110A, fifteen rows per page, in VIEW status.
            _WebCellsPanel.ZZMUKI_EDITION = IXLELIN_EDITION;
            _WebCellsPanel.Name = "Wxf";
            _WebCellsPanel.UID_CODE = UID_CODE;
            _WebCellsPanel.USQL_CODE = "QID02110A";
            _WebCellsPanel.STATUS_CODE = "VIEW";
            _WebCellsPanel.IsRender = true;
            _WebCellsPanel.DbName = DbName;
            _WebCellsPanel.PageSize = 15;
            // The panel is initialised before WxfLook_Up is switched on.
            _WebCellsPanel.OnInit(objHttpContext);
            _WebCellsPanel.WxfLook_Up = true;

            // The grid is attached only when it has a query code.
            if (_WebCellsPanel.USQL_CODE != "")
            {
                oWindow.AddWxfPanel(_WebCellsPanel);
            }

            oWindow.DbName = DbName;
            // Initialised last so the window sees its panels, lookup, form and grid.
            oWindow.OnInit(objHttpContext);

        }

        /// <summary>
        /// Relies on state from OnInit (Trans, oWindow, the grid and the status store). Toolbars
        /// and buttons follow the entity's DATA_STATUS_CODE. The grid gets the entity's key and any
        /// lookup filter before it is processed, and the window is rendered last.
        /// </summary>
        public void Render(System.Web.UI.HtmlTextWriter objTextWriter)
        {

            // Publishes the grid's view status and the current stage to the page panel.
            objWebPanels.setValue("UID02110A", "view_status", _WebCellsPanel.VIEW_STATUS);
            objWebPanels["UID02110A", "stage"] = ZZVIEW_STAGEU_CODE;

            dbToolbar dbToolbar = new dbToolbar();
            // Toolbar buttons from the BASIC set for this page and data status. These are what the
            // window receives.
            dbToolbar.BTNS_CODE = "BASIC;";
            dbToolbar.UID_CODE = UID_CODE;
            dbToolbar.Trans = Trans;
            dbToolbar.DATA_STATUS_CODE = _UID02110AEntity.DATA_STATUS_CODE;
            dbToolbar.Process();
            objWebBTNS = dbToolbar.XWebBTNS;

            // Function buttons from UID02110A_FUNS and Basic_VFS in class FUNS.
            ZZBTNS objZZBTNS = new ZZBTNS();
            objZZBTNS.BTNS_CODE = "UID02110A_FUNS;Basic_VFS";
            objZZBTNS.UID_CODE = UID_CODE;
            objZZBTNS.BTN_CLASS_CODE = "FUNS";
            objZZBTNS.Trans = Trans;
            objZZBTNS.DATA_STATUS_CODE = _UID02110AEntity.DATA_STATUS_CODE;
            objZZBTNS.Process();
            if (objZZBTNS.BTNS != null)
            {
            }

            // Print-class buttons from ADVANCE and UID02110A, which also depend on the view stage.
            ZZBTNS objZZBTNS2 = new ZZBTNS();
            objZZBTNS2.BTNS_CODE = "ADVANCE;UID02110A";
            objZZBTNS2.UID_CODE = UID_CODE;
            objZZBTNS2.BTN_CLASS_CODE = "PRINT";
            objZZBTNS2.VIEW_STAGEU_CODE = ZZVIEW_STAGEU_CODE;
            objZZBTNS2.Trans = Trans;
            objZZBTNS2.DATA_STATUS_CODE = _UID02110AEntity.DATA_STATUS_CODE;
            objZZBTNS2.Process();
            if (objZZBTNS2.BTNS != null)
            {
            }

            oWindow.AddToolBar(objWebBTNS);

            // Stage caption mirrors the current view stage.
            objREGNCDM_USTAGE_CODE.Text = ZZVIEW_STAGEU_CODE;

            // Writing the view codes back lets them reach the window through WindowsStatus below.
            _STATUS_DATA["ZZVIEW_STATUS_CODE"] = ZZVIEW_STATUS_CODE;
            _STATUS_DATA["ZZVIEW_STAGEU_CODE"] = ZZVIEW_STAGEU_CODE;

            oWindow.VIEW_STATUS_CODE = ZZVIEW_STATUS_CODE;
            oWindow.VIEW_STAGEU_CODE = ZZVIEW_STAGEU_CODE;

            _WebCellsPanel.Trans = Trans;
            _WebCellsPanel.VIEW_STATUS_CODE = ZZVIEW_STATUS_CODE;
            _WebCellsPanel.VIEW_STAGEU_CODE = ZZVIEW_STAGEU_CODE;
            _WebCellsPanel.ZZEventArgs = ZZEventArgs;
            // Points the grid at the entity's key data.
            _WebCellsPanel.Pointer_Value = _UID02110AEntity.PK_DATA;

            if (_WebCellsPanel.USQL_CODE != "")
            {
                // A filter is added only when both an option key and lookup text are present, and
                // the option text chooses one of three forms.
                if (_WebOption.Text != "" && _WebLookup.Text != "")
                {
                    // Holds every searchable column, each with a leading semicolon, giving
                    // ";REGNCDM.REGN_CODE;REGNCDM.REGN_NAME01".
                    string ByKeyAllColumn = "";
                    ByKeyAllColumn += ";REGNCDM.REGN_CODE";
                    ByKeyAllColumn += ";REGNCDM.REGN_NAME01";

                    ZZTrace.Error(ZFILE_NAME, "lookup_xxxxxx" + _WebOption.Text);

                    // Option text that already holds a semicolon is sent as a column list under
                    // the any-column tag.
                    if (_WebOption.Text.IndexOf(";") >= 0)
                    {
                        _WebCellsPanel.AddXWhereClause("ZZLOOKUP_ANY_COLUMN", _WebOption.Text, _WebLookup.Text);
                    }
                    else if (_WebOption.Text == "ZZLOOKUP_ANY_COLUMN")
                    {
                        _WebCellsPanel.AddXWhereClause("ZZLOOKUP_ANY_COLUMN", ByKeyAllColumn, _WebLookup.Text);
                    }
                    else
                    {
                        // A single column key goes with an empty tag. For example, option
                        // "REGNCDM.REGN_NAME01" with lookup "North" filters that column alone.
                        _WebCellsPanel.AddXWhereClause("", _WebOption.Text, _WebLookup.Text);
                    }
                }
            }
            // Runs after the pointer and any filter are set so both apply.
            _WebCellsPanel.Process();

            // Status, page code, empty template, Trans and exceptions are set right before
            // drawing.
            oWindow.WindowsStatus = _STATUS_DATA;
            oWindow.UID_CODE = "UID02110A";
            oWindow.Template = "";
            oWindow.Trans = Trans;
            oWindow.Exceptions = this.Exceptions;

            oWindow.Render(objTextWriter);

        }

        /// <summary>
        /// Replacing the entity changes what getValue, setValue and Render read next.
        /// </summary>
        public UID02110AE Entity
        {
            get { return _UID02110AEntity; }
            set { _UID02110AEntity = value; }
        }

        /// <summary>
        /// Lookup text that Render turns into a grid filter.
        /// </summary>
        public String ZZLookup
        {
            get { return _WebLookup.Text; }
            set { _WebLookup.Text = value; }
        }

        /// <summary>
        /// Selected option key that picks the filter column or column list in Render.
        /// </summary>
        public String ZZWebOption
        {
            get { return _WebOption.Text; }
            set { _WebOption.Text = value; }
        }

        /// <summary>
        /// OnInit overwrites this with the panels created by dbTab.
        /// </summary>
        public WebPanels ZZPanels
        {
            get { return objWebPanels; }
            set { objWebPanels = value; }
        }

        /// <summary>
        /// OnInit overwrites this with ZZGeneral.DbName().
        /// </summary>
        public string DbName
        {
            get { return _DbName; }
            set { _DbName = value; }
        }

        /// <summary>
        /// Name of the live block that OnInit reads from status and uses to fetch the logon id and
        /// language.
        /// </summary>
        public string ZZLiveBlock
        {
            get { return _ZZLiveBlock; }
            set { _ZZLiveBlock = value; }
        }

        /// <summary>
        /// Filled by OnInit from the live block and checked by AccessRight.
        /// </summary>
        public string ZZLOGON_ID
        {
            get { return _ZZLOGON_ID; }
            set { _ZZLOGON_ID = value; }
        }

        public string ZZEventOpts
        {
            get { return _ZZEventOpts; }
            set { _ZZEventOpts = value; }
        }

        public string ZZVIEW_STATUS_CODE
        {
            get { return _ZZVIEW_STATUS_CODE; }
            set { _ZZVIEW_STATUS_CODE = value; }
        }

        /// <summary>
        /// Read from status in OnInit and written back in Render. It also sets the stage caption,
        /// the buttons and the grid.
        /// </summary>
        public string ZZVIEW_STAGEU_CODE
        {
            get { return _ZZVIEW_STAGEU_CODE; }
            set { _ZZVIEW_STAGEU_CODE = value; }
        }

        public string ZZEventStatus
        {
            get { return _ZZEventStatus; }
            set { _ZZEventStatus = value; }
        }

        public string ZZEventStage
        {
            get { return _ZZEventStage; }
            set { _ZZEventStage = value; }
        }

        /// <summary>
        /// Read from status in OnInit and passed to the grid in Render.
        /// </summary>
        public string ZZEventArgs
        {
            get { return _ZZEventArgs; }
            set { _ZZEventArgs = value; }
        }

        /// <summary>
        /// Status value, or the live block's language when status has none.
        /// </summary>
        public string LOGON_LANG
        {
            get { return _LOGON_LANG; }
            set { _LOGON_LANG = value; }
        }

        public string ATVT_CODE
        {
            get { return _ATVT_CODE; }
            set { _ATVT_CODE = value; }
        }

        public string DATA_STATUS_CODE
        {
            get { return _DATA_STATUS_CODE; }
            set { _DATA_STATUS_CODE = value; }
        }

    }
}
