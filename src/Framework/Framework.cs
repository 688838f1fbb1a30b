using System;
using System.Web;
using System.Web.UI;
using Dot.StreamObject;
using Ixlelin.Framework.Util;

namespace Ixlelin.Framework
{
    /// <summary>
    /// The base of business objects and helpers: the transaction they work in, the live block
    /// and the signed-in user.
    /// </summary>
    public class BLogic
    {
        public StreamContext Trans { get; set; }
        public string ZZLiveBlock { get; set; } = "";
        public string ZZLOGON_ID { get; set; } = "";
    }

    /// <summary>What an event hands to a business call: its codes, its data and a row limit.</summary>
    public class XEventArgs
    {
        public int Top { get; set; }
        public VContexts Data { get; set; } = new VContexts();
        public string UDEF_CODE { get; set; } = "";
        public string Events { get; set; } = "";
        public string STATUS_CODE { get; set; } = "";
        public string Sender { get; set; } = "";
    }

    /// <summary>
    /// A page: OnInit reads the request, Process runs the event that ZZEventArgs ("EVENT;CODE")
    /// names, Render writes the page.
    /// </summary>
    public abstract class BaseAction : IHttpHandler
    {
        public StreamContext Trans { get; set; }
        public string DbName { get; set; } = "";
        public string ZZEventArgs { get; set; } = "";
        public string ZZVIEW_STATUS_CODE { get; set; } = "";

        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            OnInit(context);
            Process();
            Render(new HtmlTextWriter(context.Response.Output));
        }

        public abstract void OnInit(HttpContext objHttpContext);
        public abstract void Render(HtmlTextWriter objTextWriter);
        public abstract void OnRetrieve(string cDefined_Code);
        public abstract void OnDefault();
        public abstract void OnAddNew();
        public abstract void OnUpdate();
        public abstract void OnDelete();
        public abstract void OnUserDef(string cAction_Code, string cDefined_Code);

        public virtual void Process()
        {
            string[] args = (ZZEventArgs ?? "").Split(new[] { ';' }, 2);
            string code = args.Length > 1 ? args[1] : "";
            switch (args[0])
            {
                case "":
                case "RETRIEVE":
                    OnRetrieve(code);
                    break;
                case "DEFAULT":
                    OnDefault();
                    break;
                case "SAVE":
                    if (ZZVIEW_STATUS_CODE == "ADDNEW")
                        OnAddNew();
                    else if (ZZVIEW_STATUS_CODE == "UPDATE")
                        OnUpdate();
                    break;
                case "DELETE":
                    OnDelete();
                    break;
                default:
                    OnUserDef(args[0], code);
                    break;
            }
        }
    }
}
