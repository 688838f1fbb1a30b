using System;
using System.Collections.Generic;

using Dot.StreamObject;

using Ixlelin.Entity;
using Ixlelin.Framework;
using Ixlelin.Framework.Business;
using Ixlelin.Framework.Util;

namespace Ixlelin.UserPanel
{
    /// <summary>
    /// Business logic for REGNCDM region records: permission-checked search, record navigation,
    /// insert, update and delete, with every outcome reported on the returned UID02110AE entity
    /// rather than thrown.
    /// </summary>
    public class UID02110AM : BLogic
    {
        /// <summary>
        /// Used as the tag on every ZZTrace.Debug call in Retrieves.
        /// </summary>
        private const string ZFILE_NAME = "UID02110AM";
        private const string IXLELIN_EDITION = "MIN";

        /// <summary>
        /// Recreated at the start of Retrieves, Update and Delete before use, so no criteria carry
        /// over from one call to the next.
        /// </summary>
        private CriteriaRetrieve                    objRetrieveEntity;
        private Condition objCondition;

        /// <summary>
        /// Receives UID_CODE in the constructor and its transaction and logon fields in Initialize;
        /// Default reads field defaults from it.
        /// </summary>
        private ZZDefault objDefault = new ZZDefault();
        /// <summary>
        /// Computes data access for REGNCDM; its filters narrow the retrieval in Retrieves, Update
        /// and Delete, and AddNew copies its ACCESS_AUTH values into new rows.
        /// </summary>
        private ZZDataPermission _DataPermission = new ZZDataPermission();
        /// <summary>
        /// Answers the screen-level right checks (ACCESS, ADDNEW, UPDATE, DELETE) made at the top
        /// of each operation.
        /// </summary>
        private ZZDocsPermission _DocsPermission = new ZZDocsPermission();
        private ZZSetting _Setting = new ZZSetting();
        private XConvert _Convert = new XConvert();

        /// <summary>
        /// UID_CODE is set here, before Initialize runs, so objDefault has it from the start.
        /// </summary>
        public UID02110AM()
        {
            objDefault.UID_CODE = "UID02110A";
        }

        #region Initialize
        /// <summary>
        /// Must run before any other method: it hands the base class's ZZLiveBlock, Trans and
        /// ZZLOGON_ID to each helper, and the helpers read them on every later call.
        /// </summary>
        public void Initialize()
        {
            objDefault.ZZLiveBlock = this.ZZLiveBlock;
            objDefault.Trans = this.Trans;
            objDefault.ZZLOGON_ID = this.ZZLOGON_ID;

            _Convert.ZZLiveBlock = this.ZZLiveBlock;
            _Convert.Trans = this.Trans;

            _DataPermission.ZZLiveBlock = this.ZZLiveBlock;
            _DataPermission.Trans = this.Trans;
            // TABLE_NAME has to be set before DataAccessRight, which evaluates the rights for that
            // table.
            _DataPermission.TABLE_NAME = "REGNCDM";
            _DataPermission.ZZLOGON_ID = this.ZZLOGON_ID;
            // Computing the rights once here means Retrieves can apply AccessCondition without
            // calling DataAccessRight again.
            _DataPermission.DataAccessRight();

            _DocsPermission.ZZLiveBlock = this.ZZLiveBlock;
            _DocsPermission.Trans = this.Trans;

            _Setting.ZZLOGON_ID = this.ZZLOGON_ID;
            _Setting.Trans = this.Trans;
         }
        #endregion

        #region Entity Verify
        /*============================*/
        /* Data Verify                */
        /*============================*/
        public UID02110AE Verify(UID02110AE _Entity)
        {
            // Trimming comes first, so a code of only spaces, e.g. "  ", becomes "" and fails the
            // check below. The trimmed value is also the one later saved or searched by AddNew and
            // Update.
            _Entity.REGN_CODE = _Entity.REGN_CODE.Trim();

            // Problems are collected in Exceptions instead of stopping at the first one, so both
            // missing fields can be reported together.
            if (Util.IsNullOrEmpty(_Entity.REGN_CODE))
            {
                _Entity.Exceptions.Add(new LogisticException("REGN_CODE", "DataMiss", ""));
            }
            if (Util.IsNullOrEmpty(_Entity.REGN_NAME01))
            {
                _Entity.Exceptions.Add(new LogisticException("REGN_NAME01", "DataMiss", ""));
            }
            return _Entity;
        }

        /// <summary>
        /// Returns a new list holding the same entity objects in input order, each changed in place
        /// by the single-entity Verify; an empty input gives an empty list.
        /// </summary>
        public List<UID02110AE> Verify(List<UID02110AE> _Entitys)
        {
            List<UID02110AE> _ReturnValue   = new List<UID02110AE>();

            foreach (UID02110AE _Entity in _Entitys)
            {
                _ReturnValue.Add(Verify(_Entity));
            }
            return _ReturnValue;
        }
        #endregion

        #region Entity Default
        /// <summary>
        /// Each field's current value is passed to objDefault.getDefault along with its field name,
        /// and the returned value replaces it.
        /// </summary>
        public UID02110AE Default(UID02110AE _Entity)
        {
            _Entity.REGN_CODE = objDefault.getDefault("REGN_CODE", _Entity.REGN_CODE);
            _Entity.REGN_NAME01 = objDefault.getDefault("REGN_NAME01", _Entity.REGN_NAME01);

            return _Entity;
        }

        /// <summary>
        /// Same pattern as the list Verify: a new list of the same objects, in input order.
        /// </summary>
        public List<UID02110AE> Default(List<UID02110AE> _Entitys)
        {
            List<UID02110AE> _ReturnValue   = new List<UID02110AE>();
            foreach (UID02110AE _Entity in _Entitys)
            {
                _ReturnValue.Add(Default(_Entity));
            }
            return _ReturnValue;
        }
        #endregion
        #region Method Search
        /*============================*/
        /* Retrieve(Search button)    */
        /*============================*/
        public UID02110AE Search(XEventArgs objEventArgs, UID02110AE _Entity)
        {
            // Without the ACCESS right the entity comes back with NotAccessRight, and no query is
            // built.
            if (!_DocsPermission.AccessRight("UID02110A", ZZLOGON_ID, "ACCESS"))
            {
                _Entity.Exceptions.Add(new LogisticException("UID02110A", "NotAccessRight", ""));
                return _Entity;
            }

            // Process loads the statement for query id QID02110A and exposes its builder as
            // oZZQLite.
            ZZSQLStatement objZZSQLStatement    = new ZZSQLStatement();
            objZZSQLStatement.Trans             = this.Trans;
            objZZSQLStatement.UID_CODE          = "UID02110A";
            objZZSQLStatement.ZZLiveBlock       = this.ZZLiveBlock;
            // Restrict and the reader's Top below both use Top + 1, so a request for Top 50 can
            // return up to 51 rows.
            objZZSQLStatement.Restrict          = objEventArgs.Top + 1;
            objZZSQLStatement.Process("QID02110A");

            ZZQLite                     objZZQLite  = objZZSQLStatement.oZZQLite;

            // Each T/V pair from the event data becomes one filter clause; the trailing comments
            // give the column each pair belongs to.
            objZZQLite.AddXWhereClause("", objEventArgs.Data["T1"], objEventArgs.Data["V1"]);   /* REGN_CODE */
            objZZQLite.AddXWhereClause("", objEventArgs.Data["T2"], objEventArgs.Data["V2"]);   /* REGN_NAME01 */
            objZZQLite.AddXWhereClause("", objEventArgs.Data["T3"], objEventArgs.Data["V3"]);   /* REMARK */

            // Make builds SQLStatement from the clauses added above; the reader below uses that
            // text.
            objZZQLite.Make();

            QueryRows                       objQueryRows = new QueryRows(Trans);

            objQueryRows.CommandText     = objZZQLite.SQLStatement;
            // The reader keeps to the same Top + 1 rows as the statement.
            objQueryRows.Top             = objEventArgs.Top + 1;
            objQueryRows.Open();

            Wxf                             _Wxf        = new Wxf();

            // Result columns are declared in the order of AttributeMappings, and every row is
            // later filled in that same order.
            _Wxf.XDeclareStart();
            foreach (AttributeMapping _mapping in objZZQLite.AttributeMappings)
            {
                _Wxf.XDeclare(_mapping);
            }
            _Wxf.XDeclareFinal();

            // One metadata object serves every column of every row; getDefault reloads it for each
            // mapping before PK_COLUMN_BIT is read.
            ZZCOLUMN            objZZCOLUMN             = new ZZCOLUMN();
            objZZCOLUMN.Trans                           = this.Trans;

            // Each pass adds one row to _Wxf, sets its values and key string, commits it with
            // Update, then moves the reader on.
            while (!objQueryRows.EOF)
            {
                // Reset for each row so key parts from one row never reach the next.
                string      pkData                      = "";
                _Wxf.AddNew();

                int         columnIndex = 0;

                foreach (AttributeMapping _mapping in objZZQLite.AttributeMappings)
                {
                    // Values are read by position, so this only holds if the statement's column
                    // order matches AttributeMappings.
                    object                          value   = objQueryRows[columnIndex];
                    _Wxf[_mapping.Name]                     = value;

                    objZZCOLUMN.getDefault(_mapping.TableName, _mapping.ColumnName);
                    // Only primary-key columns go into the row key. With REGN_CODE as the only key
                    // and value R01, pkData is Base64Encoder("REGN_CODE=R01"); with two key
                    // columns the two encoded parts are joined by "|".
                    if (objZZCOLUMN.PK_COLUMN_BIT)
                    {
                        if (pkData != "")
                            pkData += "|";

                        pkData += ZZGeneral.Base64Encoder(_mapping.ColumnName + "=" + value);
                    }
                    columnIndex++;
                }

                // PK_DATA is set before Update commits the row.
                _Wxf.PK_DATA       = pkData;

                _Wxf.Update();
                // Without MoveNext the EOF check never becomes true and the loop does not end.
                objQueryRows.MoveNext();
            }

            objQueryRows.Close();

            // The filled result set travels back on the entity; no other field of the entity is
            // changed by Search.
            _Entity.Wxf     = _Wxf;

            return _Entity;
        }
        #endregion

        #region Method Retrieve
        /*============================*/
        /* Retrieve(FIRST,PREV,NEXT)  */
        /*============================*/
        public UID02110AE Retrieves(XEventArgs objEventArgs, UID02110AE _Entity)
        {
            // UDEF_CODE picks the navigation mode; every mode returns at most the first row of an
            // ordered, permission-filtered retrieval.
            if (!_DocsPermission.AccessRight("UID02110A", ZZLOGON_ID, "ACCESS"))
            {
                _Entity.Exceptions.Add(new LogisticException("UID02110A", "NotAccessRight", ""));
                return _Entity;
            }

            objRetrieveEntity                       = new CriteriaRetrieve(typeof(REGNCDMEntity));
            // Top comes straight from the event here, unlike Search, which asks for one extra row.
            objRetrieveEntity.Top                   = objEventArgs.Top;
            objCondition                            = objRetrieveEntity.NewCondition();

            // When ZZOrderByAsc is true, FIRST sorts REGN_CODE ascending and LAST descending; when
            // it is false, both directions swap.
            bool ZZOrderByAsc = _Setting.getBoolean("ZZOrderByAsc", "YES");

            switch (objEventArgs.UDEF_CODE)
            {
                case "FIRST":
                    objRetrieveEntity.OrderBy("REGN_CODE", ZZOrderByAsc);
                    break;
                case "LAST":
                    objRetrieveEntity.OrderBy("REGN_CODE", !ZZOrderByAsc);
                    break;
                case "NEXT":
                    // If P_DATA is empty, the search starts from the current REGN_CODE; otherwise
                    // P_DATA is the starting point. In ascending order with code R05 the condition
                    // is REGN_CODE > R05, and the ascending sort makes the first row the nearest
                    // next code.
                    if (_Entity.P_DATA == "")
                    {
                        if (ZZOrderByAsc)
                            objCondition.GreaterThan("REGN_CODE", _Entity.REGN_CODE);
                        else
                            objCondition.LessThan("REGN_CODE", _Entity.REGN_CODE);
                    }
                    else
                    {
                        if (ZZOrderByAsc)
                            objCondition.GreaterThan("REGN_CODE", _Entity.P_DATA);
                        else
                            objCondition.LessThan("REGN_CODE", _Entity.P_DATA);
                    }
                    objRetrieveEntity.OrderBy("REGN_CODE", ZZOrderByAsc);
                    break;
                // Mirror of NEXT: in ascending mode REGN_CODE < R05 is sorted descending, so the
                // first row is the nearest code before R05. PREV does not look at P_DATA.
                case "PREV":
                    if (ZZOrderByAsc)
                        objCondition.LessThan("REGN_CODE", _Entity.REGN_CODE);
                    else
                        objCondition.GreaterThan("REGN_CODE", _Entity.REGN_CODE);
                    objRetrieveEntity.OrderBy("REGN_CODE", !ZZOrderByAsc);
                    break;
                case "CANCEL":
                    objRetrieveEntity.OrderBy("REGN_CODE", ZZOrderByAsc);
                    break;
                case "LOOKUP":
                    ZZTrace.Debug(ZFILE_NAME, "...LOOKUP_COLUMN_NAME...["+objEventArgs.Data["LOOKUP_COLUMN_NAME"]);
                    ZZTrace.Debug(ZFILE_NAME, "...LOOKUP_DATA...["+objEventArgs.Data["LOOKUP_DATA"]);

                    string      columnNames = objEventArgs.Data["LOOKUP_COLUMN_NAME"];
                    string      lookupData  = objEventArgs.Data["LOOKUP_DATA"];

                    // The split below yields one piece per name in LOOKUP_COLUMN_NAME, and each
                    // piece gets an Expression against the same LOOKUP_DATA.
                    columnNames             = columnNames + ";";

                    String[]    columns     = columnNames.Split(';');

                    for (int i = 0; i < columns.Length; i++)
                    {
                        string                  column  = columns[i];
                        // When the event data holds more than one entry, each column's expression
                        // goes into its own sub-condition from objCondition.NewCondition;
                        // otherwise it is added to objCondition directly.
                        if (objEventArgs.Data.Count > 1)
                        {
                            Condition           xobjCondition     = objCondition.NewCondition();
                            xobjCondition.Expression(column,lookupData);
                        }
                        else
                        {
                            objCondition.Expression(column, lookupData);
                        }
                    }
                    objRetrieveEntity.OrderBy("REGN_CODE", ZZOrderByAsc);
                    break;
                // ACTIVETAB and the default case share logic: an exact match on REGN_CODE when one
                // is given, else no filter, so the first row in sort order comes back.
                case "ACTIVETAB":
                    if (_Entity.REGN_CODE != "")
                    {
                        objCondition.Equals("REGN_CODE", _Entity.REGN_CODE);
                    }
                    objRetrieveEntity.OrderBy("REGN_CODE", ZZOrderByAsc);
                    break;
                default:
                    if (_Entity.REGN_CODE != "")
                    {
                        objCondition.Equals("REGN_CODE", _Entity.REGN_CODE);
                    }
                    objRetrieveEntity.OrderBy("REGN_CODE", ZZOrderByAsc);
                    break;
            }

            // The data-permission filter is added last, on top of whichever navigation condition
            // was built.
            _DataPermission.AccessCondition(objCondition);

            List<REGNCDMEntity>  entitys    = Trans.RetrieveEntitys<REGNCDMEntity>(objRetrieveEntity);
            ZZTrace.Debug(ZFILE_NAME, "...123456...["+entitys.Count);

            // When no row comes back, the result depends on the mode: NEXT gives DataEOF and PREV
            // gives DataBOF, FIRST and LAST give DataBlank, LOOKUP and ACTIVETAB return the entity
            // unchanged, and CANCEL only marks it Verified.
            if (entitys.Count == 0 && objEventArgs.UDEF_CODE == "NEXT")
            {
                _Entity.Exceptions.Add(new LogisticException("REGN_CODE", "DataEOF", "DataEOF"));
                return _Entity;
            }
            else if (entitys.Count == 0 && objEventArgs.UDEF_CODE == "PREV")
            {
                _Entity.Exceptions.Add(new LogisticException("REGN_CODE", "DataBOF", "DataBOF"));
                return _Entity;
            }
            else if (entitys.Count == 0 && (objEventArgs.UDEF_CODE == "FIRST" || objEventArgs.UDEF_CODE == "LAST"))
            {
                _Entity.Exceptions.Add(new LogisticException("REGN_CODE", "DataBlank", "DataBlank"));
                return _Entity;
            }
            else if (entitys.Count == 0 && objEventArgs.UDEF_CODE == "LOOKUP")
            {
                ;
            }
            else if (entitys.Count == 0 && objEventArgs.UDEF_CODE == "ACTIVETAB")
            {
                ;
            }
            else if (entitys.Count == 0)
            {
                if (objEventArgs.UDEF_CODE == "CANCEL")
                    _Entity.DATA_STATUS_CODE = "Verified";
            }
			else {
				// Only the first row is used; the sort order set above decides which row that is.
				REGNCDMEntity entity = entitys[0];
                ZZTrace.IXLELIN_DEBUG_LOG       = true;

                _Entity.REGN_CODE = entity.REGN_CODE;
                _Entity.REGN_NAME01 = entity.REGN_NAME01;

                // Audit dates become display strings through _Convert; users and security codes
                // are copied as they are.
                _Entity.UZADD_DATE = _Convert.ToDateTimeString(entity.ZADD_DATE);
                _Entity.UZADD_USER = entity.ZADD_USER;
                _Entity.UZCHG_DATE = _Convert.ToDateTimeString(entity.ZCHG_DATE);
                _Entity.UZCHG_USER = entity.ZCHG_USER;
                _Entity.USECURITY_CODE1 = entity.ZSECURITY_CODE1;
                _Entity.USECURITY_CODE2 = entity.ZSECURITY_CODE2;
                _Entity.USECURITY_CODE3 = entity.ZSECURITY_CODE3;
                _Entity.USECURITY_CODE4 = entity.ZSECURITY_CODE4;
                _Entity.USECURITY_CODE5 = entity.ZSECURITY_CODE5;
                _Entity.USECURITY_CODE6 = entity.ZSECURITY_CODE6;
                _Entity.DATA_STATUS_CODE = "Verified";
            }

            return _Entity;
        }
        #endregion

        #region Method AddNew
        /*============================*/
        /* AddNew(InsertData)         */
        /*============================*/
        public UID02110AE AddNew(UID02110AE _Entity)
        {
            // Insert flow: right check, Verify, duplicate check by key, then audit and security
            // fields are stamped and the row is saved.
            if (!_DocsPermission.AccessRight("UID02110A", ZZLOGON_ID, "ADDNEW"))
            {
                _Entity.Exceptions.Add(new LogisticException("UID02110A", "NotAddnewRight", ""));
                return _Entity;
            }

            // ATVT_CODE is set before Verify runs and stays on the entity even when verification
            // fails.
            _Entity.ATVT_CODE = "ADDNEW";
            _Entity = Verify(_Entity);
            if (_Entity.Exceptions.Count > 0)
                return _Entity;


            REGNCDMEntity entity            = new REGNCDMEntity();
            ZZHDKeyLib      KeyLib          = new ZZHDKeyLib();
            KeyLib.Trans                    = Trans;

            // RetrieveEntity loads by the key set here. A Verified result means a row with this
            // code already exists, and DataExist is reported with the code as its detail.
            entity.REGN_CODE = _Entity.REGN_CODE;
            Trans.RetrieveEntity(entity);

            if (entity.Verified)
            {
                _Entity.Exceptions.Add(new LogisticException("REGN_CODE", "DataExist", _Entity.REGN_CODE));
                return _Entity;
            }

            /* 추가 */
            entity.ZADD_DATE = System.DateTime.Now;
            // Together with ZADD_DATE this stamps the add audit; the change audit is left
            // untouched on a new row.
            entity.ZADD_USER = ZZLOGON_ID;

            _DataPermission.TABLE_NAME      = "REGNCDM";
            // Recomputed here so the security codes below come from rights for REGNCDM.
            _DataPermission.DataAccessRight();

            entity.ZSECURITY_CODE1 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE1");
            entity.ZSECURITY_CODE2 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE2");
            entity.ZSECURITY_CODE3 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE3");
            entity.ZSECURITY_CODE4 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE4");
            entity.ZSECURITY_CODE5 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE5");
            entity.ZSECURITY_CODE6 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE6");
            // SECURITY_RIGHT is read as an integer, while the six codes are read as values.
            entity.ZSECURITY_RIGHT = _DataPermission.ACCESS_AUTH.getInteger("SECURITY_RIGHT");

            // The audit and security fields go back to the caller's entity before the save, using
            // the values just set on the new row.
            _Entity.UZADD_DATE = _Convert.ToDateTimeString(entity.ZADD_DATE);
            _Entity.UZADD_USER = entity.ZADD_USER;
            _Entity.UZCHG_DATE = _Convert.ToDateTimeString(entity.ZCHG_DATE);
            _Entity.UZCHG_USER = entity.ZCHG_USER;
            _Entity.USECURITY_CODE1 = entity.ZSECURITY_CODE1;
            _Entity.USECURITY_CODE2 = entity.ZSECURITY_CODE2;
            _Entity.USECURITY_CODE3 = entity.ZSECURITY_CODE3;
            _Entity.USECURITY_CODE4 = entity.ZSECURITY_CODE4;
            _Entity.USECURITY_CODE5 = entity.ZSECURITY_CODE5;
            _Entity.USECURITY_CODE6 = entity.ZSECURITY_CODE6;

            entity.REGN_CODE = _Entity.REGN_CODE;
            entity.REGN_NAME01 = _Entity.REGN_NAME01;

            // DATA_STATUS_CODE is set to Verified after SaveChanges returns.
            Trans.SaveChanges(entity);

            _Entity.DATA_STATUS_CODE = "Verified";

            return _Entity;
        }
        #endregion

        #region Method Update
        /*============================*/
        /* Update(UpdateData)         */
        /*============================*/
        public UID02110AE Update(UID02110AE _Entity)
        {
            // Update flow: right check, key and field checks, a permission-limited lookup, then
            // only the name and change audit are written.
            if (!_DocsPermission.AccessRight("UID02110A", ZZLOGON_ID, "UPDATE"))
            {
                _Entity.Exceptions.Add(new LogisticException("UID02110A", "NotUpdateRight", ""));
                return _Entity;
            }

            _Entity.ATVT_CODE = "UPDATE";

            // An empty code adds DataMiss here; Verify then adds its own errors, and any exception
            // stops the update.
            if (_Entity.REGN_CODE == "")
            {
                _Entity.Exceptions.Add(new LogisticException("REGN_CODE", "DataMiss", ""));
            }

            _Entity = Verify(_Entity);
            if (_Entity.Exceptions.Count > 0)
                return _Entity;


            objRetrieveEntity = new CriteriaRetrieve(typeof(REGNCDMEntity));

            objCondition = objRetrieveEntity.NewCondition();
            objCondition.Equals("REGN_CODE", _Entity.REGN_CODE);

            // UpdateCondition limits the lookup to rows this user may change, so a row outside
            // those rights comes back as DataNotFd, just like a missing row.
            _DataPermission.UpdateCondition(objCondition);

            EntityObject entity      = Trans.RetrieveEntity(objRetrieveEntity);
            if (entity               != null)
            {
                REGNCDMEntity      _entity     = (REGNCDMEntity)entity;
                if (_entity.Verified)
                {
                    // Only the change audit is stamped; ZADD fields and security codes keep their
                    // stored values and are copied back after the save.
                    _entity.ZCHG_DATE = System.DateTime.Now;
                    _entity.ZCHG_USER = ZZLOGON_ID;

                    _entity.REGN_CODE = _Entity.REGN_CODE;
                    _entity.REGN_NAME01 = _Entity.REGN_NAME01;

                    Trans.SaveChanges(_entity);

                    _Entity.UZADD_DATE = _Convert.ToDateTimeString(_entity.ZADD_DATE);
                    _Entity.UZADD_USER = _entity.ZADD_USER;
                    _Entity.UZCHG_DATE = _Convert.ToDateTimeString(_entity.ZCHG_DATE);
                    _Entity.UZCHG_USER = _entity.ZCHG_USER;
                    _Entity.USECURITY_CODE1 = _entity.ZSECURITY_CODE1;
                    _Entity.USECURITY_CODE2 = _entity.ZSECURITY_CODE2;
                    _Entity.USECURITY_CODE3 = _entity.ZSECURITY_CODE3;
                    _Entity.USECURITY_CODE4 = _entity.ZSECURITY_CODE4;
                    _Entity.USECURITY_CODE5 = _entity.ZSECURITY_CODE5;
                    _Entity.USECURITY_CODE6 = _entity.ZSECURITY_CODE6;
                    _Entity.DATA_STATUS_CODE = "Verified";
                }
                else
                {
                    _Entity.Exceptions.Add(new LogisticException("REGN_CODE", "DataNotFd", ""));
                }
            }
            else
            {
                _Entity.Exceptions.Add(new LogisticException("REGN_CODE", "DataNotFd", ""));
            }
            return _Entity;
        }
        #endregion

        #region Method Delete
        /*============================*/
        /* Delete(DeleteData)         */
        /*============================*/
        public UID02110AE Delete(UID02110AE _Entity)
        {
            // Delete skips Verify and only needs a non-empty REGN_CODE; DeleteCondition limits
            // which rows can be found and removed.
            if (!_DocsPermission.AccessRight("UID02110A", ZZLOGON_ID, "DELETE"))
            {
                _Entity.Exceptions.Add(new LogisticException("UID02110A", "NotDeleteRight", ""));
                return _Entity;
            }

            _Entity.ATVT_CODE = "DELETE";

            if (_Entity.REGN_CODE == "")
            {
                _Entity.Exceptions.Add(new LogisticException("REGN_CODE", "DataMiss", ""));
                return _Entity;
            }

            objRetrieveEntity = new CriteriaRetrieve(typeof(REGNCDMEntity));

            objCondition = objRetrieveEntity.NewCondition();
            objCondition.Equals("REGN_CODE", _Entity.REGN_CODE);

            _DataPermission.DeleteCondition(objCondition);

            // Both a null result and an unverified entity give DataNotFd; on success the entity is
            // returned with no exceptions added.
            EntityObject entity      = Trans.RetrieveEntity(objRetrieveEntity);
            if (entity               != null)
            {
                if (entity.Verified)
                {
                    Trans.DeleteEntity(entity);
                }
                else
                {
                    _Entity.Exceptions.Add(new LogisticException("REGN_CODE", "DataNotFd", ""));
                    return _Entity;
                }
            }
            else
            {
                _Entity.Exceptions.Add(new LogisticException("REGN_CODE", "DataNotFd", ""));
            }
            return _Entity;
        }
        #endregion

        #region Method UserDefine
        /*===========================*/
        /* User Method Call          */
        /*===========================*/
        public UID02110AE UserDefine(XEventArgs cMethod, UID02110AE _Entity)
        {
            // Returns the entity as received, for every value of cMethod.
            return _Entity;
        }
        #endregion
    	
    }
}
