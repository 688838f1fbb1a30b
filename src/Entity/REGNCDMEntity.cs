/*
 * Maps one row of the REGNCDM table onto properties, each bound to its column by AttributeMapping.
 * Until a row is loaded, the strings hold empty strings, the dates DateTime.MinValue and the right
 * zero. The ZSECURITY columns are the ones that ZZDataPermission filters on.
 */
using System;
using Dot.StreamObject;

namespace Ixlelin.Entity
{
    /// <summary>
    /// A row of REGNCDM, the region code master: the code, its name, and the add, change and
    /// security stamps that every row carries.
    /// </summary>
    public class REGNCDMEntity : EntityObject
    {
        #region Public Property
        [AttributeMapping(TableName = "REGNCDM", ColumnName = "REGN_CODE")]
        public String REGN_CODE { get; set; } = "";

        [AttributeMapping(TableName = "REGNCDM", ColumnName = "REGN_NAME01")]
        public String REGN_NAME01 { get; set; } = "";

        /// <summary>
        /// Left unset, this stays DateTime.MinValue, which XConvert.ToDateTimeString writes as an
        /// empty string.
        /// </summary>
        [AttributeMapping(TableName = "REGNCDM", ColumnName = "ZADD_DATE")]
        public DateTime ZADD_DATE { get; set; }

        [AttributeMapping(TableName = "REGNCDM", ColumnName = "ZADD_USER")]
        public String ZADD_USER { get; set; } = "";

        [AttributeMapping(TableName = "REGNCDM", ColumnName = "ZCHG_DATE")]
        public DateTime ZCHG_DATE { get; set; }

        [AttributeMapping(TableName = "REGNCDM", ColumnName = "ZCHG_USER")]
        public String ZCHG_USER { get; set; } = "";

        /// <summary>
        /// AccessCondition requires this to equal the user's SECURITY_CODE1 whenever that code is
        /// non-empty, and codes 2 to 6 follow the same rule.
        /// </summary>
        [AttributeMapping(TableName = "REGNCDM", ColumnName = "ZSECURITY_CODE1")]
        public String ZSECURITY_CODE1 { get; set; } = "";

        [AttributeMapping(TableName = "REGNCDM", ColumnName = "ZSECURITY_CODE2")]
        public String ZSECURITY_CODE2 { get; set; } = "";

        [AttributeMapping(TableName = "REGNCDM", ColumnName = "ZSECURITY_CODE3")]
        public String ZSECURITY_CODE3 { get; set; } = "";

        [AttributeMapping(TableName = "REGNCDM", ColumnName = "ZSECURITY_CODE4")]
        public String ZSECURITY_CODE4 { get; set; } = "";

        [AttributeMapping(TableName = "REGNCDM", ColumnName = "ZSECURITY_CODE5")]
        public String ZSECURITY_CODE5 { get; set; } = "";

        [AttributeMapping(TableName = "REGNCDM", ColumnName = "ZSECURITY_CODE6")]
        public String ZSECURITY_CODE6 { get; set; } = "";

        /// <summary>
        /// UpdateCondition keeps a row only when this is below the user's SECURITY_RIGHT plus one,
        /// so a row with right 3 is open to users with right 3 or more.
        /// </summary>
        [AttributeMapping(TableName = "REGNCDM", ColumnName = "ZSECURITY_RIGHT")]
        public Int32 ZSECURITY_RIGHT { get; set; }
        #endregion
    }
}
