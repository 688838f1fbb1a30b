using System;
using System.Collections.Generic;
using Ixlelin.Framework.UI;
using Ixlelin.Framework.Util;

namespace Ixlelin.Framework.Data
{
    /// <summary>The page's panels, read back from the hidden field that the window writes them to.</summary>
    public class dbTab : BLogic
    {
        public string UID_CODE { get; set; } = "";
        public WebPanels Panels { get; private set; }

        public void Create()
        {
            Panels = new WebPanels(ZZGeneral.XRequest(WebPanels.FIELD));
        }
    }

    /// <summary>
    /// The stored buttons (table ZZBTNS) of each code in BTNS_CODE (a ';' list), of BTN_CLASS_CODE
    /// when it is set; a button with a DATA_STATUS_CODE only when the entity's equals it.
    /// </summary>
    public class ZZBTNS : BLogic
    {
        public string UID_CODE { get; set; } = "";
        public string BTNS_CODE { get; set; } = "";
        public string BTN_CLASS_CODE { get; set; } = "";
        public string DATA_STATUS_CODE { get; set; } = "";
        public string VIEW_STAGEU_CODE { get; set; } = "";

        /// <summary>The buttons, or null when there are none.</summary>
        public WebBTNS BTNS { get; private set; }

        public void Process()
        {
            WebBTNS buttons = new WebBTNS();
            foreach (string code in BTNS_CODE.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                buttons.AddRange(VContexts.Load(Trans, "SELECT * FROM ZZBTNS WHERE BTNS_CODE = @v0 AND @v1 IN ('', BTN_CLASS_CODE)"
                    + " AND DATA_STATUS_CODE IN ('', @v2) ORDER BY ORDINAL", code, BTN_CLASS_CODE, DATA_STATUS_CODE));
            }
            BTNS = buttons.Count > 0 ? buttons : null;
        }
    }

    /// <summary>The toolbar: the buttons of ZZBTNS, an empty bar when there are none.</summary>
    public class dbToolbar : ZZBTNS
    {
        public WebBTNS XWebBTNS { get { return BTNS ?? new WebBTNS(); } }
    }

    /// <summary>A screen's user-defined fields (table ZZCDF), in ORDINAL order.</summary>
    public class ZZCDF : BLogic
    {
        public string UID_CODE { get; set; } = "";
        public List<VContexts> ZZCDFS { get; private set; } = new List<VContexts>();

        public void Process()
        {
            ZZCDFS = VContexts.Load(Trans, "SELECT * FROM ZZCDF WHERE UID_CODE = @v0 ORDER BY ORDINAL", UID_CODE);
        }
    }

    /// <summary>A screen's field dependencies (table ZZDEPEND): field NAME needs field DEPEND_NAME.</summary>
    public class XDepend : BLogic
    {
        public string UID_CODE { get; set; } = "";
        public List<VContexts> Depends { get; private set; } = new List<VContexts>();

        public void Process()
        {
            Depends = VContexts.Load(Trans, "SELECT NAME, DEPEND_NAME FROM ZZDEPEND WHERE UID_CODE = @v0", UID_CODE);
        }
    }

    public class XOption : BLogic
    {
        public string UID_CODE { get; set; } = "";
    }
}
