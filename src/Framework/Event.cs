using System;
using System.Linq;
using System.Web;
using Dot.StreamObject;
using Ixlelin.Framework.Util;

namespace Ixlelin.Framework.Event
{
    /// <summary>
    /// The page's request state. The lasting keys travel in the page as hidden inputs; the event
    /// keys come with each button's own query.
    /// </summary>
    public class XStatus : VContexts
    {
        public static readonly string[] LASTING = { "ZZLiveBlock", "LOGON_LANG", "ZZVIEW_STATUS_CODE",
            "ZZVIEW_STAGEU_CODE", "ZZXUID_CODE", "ZZUSQL_CODE", "IsPostBack" };
        public static readonly string[] EVENTS = { "ZZEventArgs", "ZZEventStatus", "ZZEventStage", "ZZEventOpts" };

        public void OnInit(HttpContext objHttpContext)
        {
            foreach (string key in LASTING.Concat(EVENTS))
                this[key] = objHttpContext.Request[key];
        }
    }

    /// <summary>The live blocks of signed-in users (table ZZLIVEBLOCK): LOGON_ID and LOGON_LANG.</summary>
    public class XLiveManagement
    {
        private static XLiveManagement _Instance = new XLiveManagement();

        public static XLiveManagement getInstance()
        {
            return _Instance;
        }

        public string DbName { get; set; } = "";

        /// <summary>The live block's row, empty when it is unknown.</summary>
        public VContexts this[string liveBlock]
        {
            get
            {
                var rows = VContexts.Load(new StreamContext(DbName),
                    "SELECT LOGON_ID, LOGON_LANG FROM ZZLIVEBLOCK WHERE LIVE_BLOCK = @v0", liveBlock);
                return rows.Count > 0 ? rows[0] : new VContexts();
            }
        }
    }
}
