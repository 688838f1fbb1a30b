/*
 * Runs one request for a page that edits records keyed by REGN_CODE. OnInit copies the database
 * name, event arguments, view status and logon id from the view object into this action and the
 * model, and Process depends on that because it opens its StreamContext with DbName. Process opens
 * a writable transaction, gives it to the model, initializes the model and runs base.Process. Each
 * On handler sends the view's entity to the matching model call, copies the result back on success
 * and always hands the exceptions to the view. Render then writes the view out.
 */
using System;
using System.Web;
using System.Web.UI;
using Dot.StreamObject;
using Ixlelin.Framework;
using Ixlelin.Framework.UI;
using Ixlelin.Framework.Business;
using Ixlelin.Framework.Util;

namespace Ixlelin.UserPanel
{
	public class UID02110AUI : BaseAction
	{
		#region Private Constant
		/// <summary>
		/// Trace category for every ZZTrace call in this class.
		/// </summary>
		private const string ZFILE_NAME = "UID02110AC";
		private const string IXLELIN_EDITION = "MIN";
		#endregion
	
		#region Private Field
		/// <summary>
		/// One instance is shared by OnRetrieve and OnUserDef, so UDEF_CODE and Data entries set by
		/// one call stay on it for later calls on the same object.
		/// </summary>
		private XEventArgs _XEventArgs = new XEventArgs();
		/// <summary>
		/// Receives the transaction and ZZLiveBlock in Process and ZZLOGON_ID in OnInit before any
		/// handler uses it.
		/// </summary>
		private UID02110AM _UID02110AM = new UID02110AM();		
        private WebLookup objWebLookup = new WebLookup();
        private WebOption objWebOption = new WebOption();
        /// <summary>
        /// Only touched by ACTIVETAB, which copies the saved view status into it.
        /// </summary>
        private WebCellsPanel oWebWxfPanel = new WebCellsPanel();
		private ZZCaptions _Captions = new ZZCaptions();
        private UID02110AV _UID02110AV = new UID02110AV();
        #endregion
	
        public UID02110AUI()
        {
        }

		#region Public Method
        /// <summary>
        /// Prepares the entity or lookup data for the given code, asks the model to retrieve, and
        /// accepts the result only when its status is "Verified".
        /// </summary>
        public override void OnRetrieve(string cDefined_Code)
        {   
            _XEventArgs.UDEF_CODE = cDefined_Code;
            UID02110AE _Entity = _UID02110AV.Entity;
            if (cDefined_Code == "LOOKUP")
            {
                // There are three lookup cases. An empty option searches REGN_CODE.
                // ZZLOOKUP_ANY_COLUMN searches a built column list. Any other option text is used
                // as the column name. Every case saves the lookup text and column under
                // "UID02110A" so that ACTIVETAB can restore them.
                if (_UID02110AV.ZZWebOption != "")
                {
                    if (_UID02110AV.ZZWebOption != "ZZLOOKUP_ANY_COLUMN")
                    {
                        _XEventArgs.Data["LOOKUP_DATA"] = _UID02110AV.ZZLookup;
                        _XEventArgs.Data["LOOKUP_COLUMN_NAME"] = _UID02110AV.ZZWebOption;
                        _UID02110AV.ZZPanels["UID02110A", "lookup"] = _UID02110AV.ZZLookup;
                        _UID02110AV.ZZPanels["UID02110A", "column"] = _UID02110AV.ZZWebOption;
                    }
                    else// ANY_COLUMN: ใช้ PKEY และ COLUMN1 COLUMN2
                    {
                        String xsColumnName = "";
                        // After the next line the list is
                        // ";REGNCDM.REGN_CODE;REGNCDM.REGN_NAME01", with each name prefixed by a
                        // semicolon.
                        xsColumnName = xsColumnName + ";REGNCDM.REGN_CODE"; //เอา DOT ไว้กันซ้ำ
                        xsColumnName = xsColumnName + ";REGNCDM.REGN_NAME01";
                        _XEventArgs.Data["LOOKUP_DATA"] = _UID02110AV.ZZLookup;
                        _XEventArgs.Data["LOOKUP_COLUMN_NAME"] = xsColumnName;
                        _UID02110AV.ZZPanels["UID02110A", "lookup"] = _UID02110AV.ZZLookup;
                        // Saves the marker, not the built list, so a restored option comes back
                        // into this branch and the list is rebuilt.
                        _UID02110AV.ZZPanels["UID02110A", "column"] = "ZZLOOKUP_ANY_COLUMN";
                    }
                }
                else
                {
                    _XEventArgs.Data["LOOKUP_DATA"] = _UID02110AV.ZZLookup;
                    _XEventArgs.Data["LOOKUP_COLUMN_NAME"] = "REGN_CODE";
                    _UID02110AV.ZZPanels["UID02110A", "lookup"] = _UID02110AV.ZZLookup;
                    _UID02110AV.ZZPanels["UID02110A", "column"] = "REGN_CODE";
                }
            }
			else if (cDefined_Code == "PICKUP")
            {
                // Parses ZZEventOpts with '|' between entries and '=' between key and value, with
                // DecodeBase64 set. Only REGN_CODE is taken into the entity, and other keys are
                // ignored.
                Spliter objSpliter = new Spliter(_UID02110AV.ZZEventOpts);
                objSpliter.Separator = '|';
                objSpliter.Separatorb = '=';
                objSpliter.DecodeBase64 = true;
                objSpliter.Split();
                _Entity.REGN_CODE = objSpliter["REGN_CODE"];
            }
			else if (cDefined_Code == "ACTIVETAB")
            {                           // ในสถานการณ์ที่เปิด Mutiple Task จะทำให้ค่าซ้อม ถ้าไม่ ACTIVETAB
                // Restores lookup, column, stage, view status and key from the panel store saved
                // under "UID02110A", so this tab's values are used instead of those left by
                // another task.
                _UID02110AV.ZZLookup = _UID02110AV.ZZPanels["UID02110A", "lookup"];
                _UID02110AV.ZZWebOption = _UID02110AV.ZZPanels["UID02110A", "column"];
                _UID02110AV.ZZEventStage = _UID02110AV.ZZPanels["UID02110A", "stage"];
                oWebWxfPanel.VIEW_STATUS = _UID02110AV.ZZPanels.getVContexts("UID02110A", "view_status");
                _Entity.REGN_CODE = _UID02110AV.ZZPanels["UID02110A", "XREGN_CODE"];
            }
			
			UID02110AE _Retrieved;
			
            ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE1 ");
            // The model gets the shared event args, which carry UDEF_CODE and any lookup data set
            // above, along with the entity, which may have a new REGN_CODE.
            _Retrieved = _UID02110AM.Retrieves(_XEventArgs, _Entity);
            ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE2 " + _Retrieved.DATA_STATUS_CODE);
            foreach (LogisticException ex in _Retrieved.Exceptions)
            {
                ZZTrace.Debug(ZFILE_NAME, "...123456...Exceptions " + ex.Name + " - " + ex.Logistic + " - " + ex.Refx);
            }
            ZZTrace.Debug(ZFILE_NAME, "...123456...Count " + _Retrieved.Exceptions.Count);
            ZZTrace.Debug(ZFILE_NAME, _Retrieved.REGN_CODE);
            // Both branches apply the same rule: a result that is not "Verified" leaves the view's
            // previous entity and status in place.
            if (cDefined_Code == "LOOKUP")
            {
                if (_Retrieved.DATA_STATUS_CODE == "Verified")
                {
                    _UID02110AV.Entity = _Retrieved;
                    _UID02110AV.ZZVIEW_STATUS_CODE = _UID02110AV.ZZEventStatus;
                    _UID02110AV.ZZVIEW_STAGEU_CODE = _UID02110AV.ZZEventStage;
                }
            }
            else 
            {
                if (_Retrieved.DATA_STATUS_CODE == "Verified")
                {
                    _UID02110AV.Entity = _Retrieved;
                    _UID02110AV.ZZVIEW_STATUS_CODE = _UID02110AV.ZZEventStatus;
                    _UID02110AV.ZZVIEW_STAGEU_CODE = _UID02110AV.ZZEventStage;
                }
            }
            // Exceptions reach the view whether or not the entity was replaced.
            _UID02110AV.Exceptions = _Retrieved.Exceptions;
		}
		
        public override void OnDefault()
		{
			// Commits and updates the view only when the model returned no exceptions.
			UID02110AE _Retrieved = _UID02110AM.Default(_UID02110AV.Entity);
			if (_Retrieved.Exceptions.Count == 0)
			{
				this.Trans.Commit();
				_UID02110AV.Entity = _Retrieved;
				_UID02110AV.ZZVIEW_STATUS_CODE = _UID02110AV.ZZEventStatus;
				_UID02110AV.ZZVIEW_STAGEU_CODE = _UID02110AV.ZZEventStage ;
			}				
			_UID02110AV.Exceptions =  _Retrieved.Exceptions;
		}

        public override void OnUpdate()
        {
            // Same commit rule as OnDefault, with the status and each exception traced first.
            UID02110AE _Retrieved = _UID02110AM.Update(_UID02110AV.Entity);
            ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE2 " + _Retrieved.DATA_STATUS_CODE);
            foreach (LogisticException ex in _Retrieved.Exceptions)
            {
                ZZTrace.Debug(ZFILE_NAME, "...123456...Exceptions " + ex.Name + " - " + ex.Logistic + " - " + ex.Refx);
            }
            ZZTrace.Debug(ZFILE_NAME, "...123456...Count " + _Retrieved.Exceptions.Count);
			if (_Retrieved.Exceptions.Count == 0)
			{
				this.Trans.Commit();
				_UID02110AV.Entity = _Retrieved;
				_UID02110AV.ZZVIEW_STATUS_CODE = _UID02110AV.ZZEventStatus;
				_UID02110AV.ZZVIEW_STAGEU_CODE = _UID02110AV.ZZEventStage ;
			}	
			
			_UID02110AV.Exceptions =  _Retrieved.Exceptions;
		}

        public override void OnAddNew()
        {
            // Same flow as OnUpdate, using the model's AddNew.
            UID02110AE _Retrieved = _UID02110AM.AddNew(_UID02110AV.Entity);
            ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE2 " + _Retrieved.DATA_STATUS_CODE);
            foreach (LogisticException ex in _Retrieved.Exceptions)
            {
                ZZTrace.Debug(ZFILE_NAME, "...123456...Exceptions " + ex.Name + " - " + ex.Logistic + " - " + ex.Refx);
            }
            ZZTrace.Debug(ZFILE_NAME, "...123456...Count " + _Retrieved.Exceptions.Count);
			if (_Retrieved.Exceptions.Count == 0)
			{
				this.Trans.Commit();
				_UID02110AV.Entity = _Retrieved;
				_UID02110AV.ZZVIEW_STATUS_CODE = _UID02110AV.ZZEventStatus;
				_UID02110AV.ZZVIEW_STAGEU_CODE = _UID02110AV.ZZEventStage ;
			}					
			_UID02110AV.Exceptions =  _Retrieved.Exceptions;
		}

        public override void OnDelete()
        {
			// After a successful delete and commit, OnRetrieve("NEXT") matches none of its special
			// codes, so it retrieves with the current entity. Its exceptions are then replaced by
			// the delete's exceptions below.
			UID02110AE _Retrieved = _UID02110AM.Delete(_UID02110AV.Entity);
			if (_Retrieved.Exceptions.Count == 0)
			{
				this.Trans.Commit();
				this.OnRetrieve("NEXT");
				_UID02110AV.ZZVIEW_STATUS_CODE = _UID02110AV.ZZEventStatus;
				_UID02110AV.ZZVIEW_STAGEU_CODE = _UID02110AV.ZZEventStage ;
			}				
			_UID02110AV.Exceptions =  _Retrieved.Exceptions;
		}
		
		/// <summary>
		/// Fills the shared event args with the action, code, current view status and sender before
		/// calling the model. Unlike the other handlers, this one does not commit.
		/// </summary>
		public override void OnUserDef(string cAction_Code, string cDefined_Code)
		{
			_XEventArgs.UDEF_CODE  = cDefined_Code;
			_XEventArgs.Events = cAction_Code;
			_XEventArgs.STATUS_CODE = _UID02110AV.ZZVIEW_STATUS_CODE;
			_XEventArgs.Sender = "UID02110A";
			UID02110AE _Retrieved = _UID02110AM.UserDefine(_XEventArgs, _UID02110AV.Entity);
			if (_Retrieved.Exceptions.Count == 0)
			{
				_UID02110AV.Entity = _Retrieved;
				_UID02110AV.ZZVIEW_STATUS_CODE = _UID02110AV.ZZEventStatus;
				_UID02110AV.ZZVIEW_STAGEU_CODE = _UID02110AV.ZZEventStage ;
				ZZTrace.Debug(ZFILE_NAME, cAction_Code + "," + cDefined_Code);
			}						
			_UID02110AV.Exceptions = _Retrieved.Exceptions;
		}

        public override void Process()
        {
            try
            {
                // The transaction must exist and be given to the model before Initialize and
                // base.Process run.
                this.Trans = new StreamContext(DbName);
                this.Trans.Writeable = true;
                _UID02110AM.Trans = this.Trans;
                _UID02110AM.ZZLiveBlock = _UID02110AV.ZZLiveBlock;
                _UID02110AM.Initialize();
                base.Process();
                ZZTrace.Debug(ZFILE_NAME, "Process");
            }
            catch (LogisticException ex)
            {
                // Only LogisticException is added to the view's exceptions. Other exceptions are
                // only logged, and both kinds roll back.
                _UID02110AV.Exceptions.Add(ex);
                ZZTrace.Error(ZFILE_NAME, ex);
                try
                {
                    this.Trans.RollBack();
                }
                catch (Exception ef)
                {
                    ZZTrace.Error(ZFILE_NAME, ef);
                }
            }
            catch (Exception ex)
            {
                ZZTrace.Error(ZFILE_NAME, ex);
                try
                {
                    this.Trans.RollBack();
                }
                catch
                {
                }
            }
            finally
            {
                // Runs after success or failure, so the transaction is closed on every path.
                this.Trans.Close();
                ZZTrace.Debug(ZFILE_NAME, "Finally");
            }
        }

        public override void OnInit(System.Web.HttpContext objHttpContext)
        {
            // The view is initialized from the HTTP context first, because the values copied next
            // are read from it.
            _UID02110AV.OnInit(objHttpContext);
            this.DbName = _UID02110AV.DbName;
            this.ZZEventArgs = _UID02110AV.ZZEventArgs;
            this.ZZVIEW_STATUS_CODE = _UID02110AV.ZZVIEW_STATUS_CODE;
			_UID02110AM.ZZLOGON_ID = _UID02110AV.ZZLOGON_ID;
			_UID02110AV.setValue();  
        }

        public override void Render(System.Web.UI.HtmlTextWriter objTextWriter)
        {
            // Calls getValue before Render, pairing with the setValue done in OnInit.
            _UID02110AV.getValue();
            _UID02110AV.Render(objTextWriter);
        }
		#endregion

	}

}
