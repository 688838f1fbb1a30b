using System;
using System.Collections.Generic;
using Dot.StreamObject;
using Ixlelin.Framework.Util;

namespace Ixlelin.UserPanel
{
	public class UID02110AE : EntityObject
	{
		#region Private Field

		[AttributeMapping(TableName="REGNCDM", ColumnName="REGN_CODE")] 
		public String REGN_CODE
		{
			get {return _REGN_CODE;}
			set {_REGN_CODE = value;}
		}
        private String _REGN_CODE = "";

        [AttributeMapping(TableName = "REGNCDM", ColumnName = "REGN_NAME01")]
        public String REGN_NAME01
		{
			get {return _REGN_NAME01;}
			set {_REGN_NAME01 = value;}
		}
        private String _REGN_NAME01 = "";
		public List<LogisticException> Exceptions = new List<LogisticException>();

		public String DATA_STATUS_CODE
		{
			get {return _DATA_STATUS_CODE;}
			set {_DATA_STATUS_CODE = value;}
		}
		private String _DATA_STATUS_CODE = "Unproven";

		public String DATA_ATVT_CODE
		{
			get {return _DATA_ATVT_CODE;}
			set {_DATA_ATVT_CODE = value;}
		}
		private String _DATA_ATVT_CODE = "";

		public String ATVT_CODE
		{
			get {return _ATVT_CODE;}
			set {_ATVT_CODE = value;}
		}
		private String _ATVT_CODE = "";			

		public String P_DATA
		{
			get {return _P_DATA;}
			set {_P_DATA = value;}
		}
		private String _P_DATA = "";

		public Wxf Wxf
		{
			get {return _Wxf;}
			set {_Wxf = value;}
		}
		private Wxf _Wxf = new Wxf();

		public String PK_DATA
		{
			get {return ZZGeneral.Base64Encoder("REGN_CODE=" + REGN_CODE);}
		}

		public String USECURITY_CODE1
		{
			get {return _USECURITY_CODE1;}
			set {_USECURITY_CODE1 = value;}
		}
		private String _USECURITY_CODE1 = "";

		public String USECURITY_CODE2
		{
			get {return _USECURITY_CODE2;}
			set {_USECURITY_CODE2 = value;}
		}
		private String _USECURITY_CODE2 = "";
			
		public String USECURITY_CODE3
		{
			get {return _USECURITY_CODE3;}
			set {_USECURITY_CODE3 = value;}
		}
		private String _USECURITY_CODE3 = "";

		public String USECURITY_CODE4
		{
			get {return _USECURITY_CODE4;}
			set {_USECURITY_CODE4 = value;}
		}
		private String _USECURITY_CODE4 = "";

		public String USECURITY_CODE5
		{
			get {return _USECURITY_CODE5;}
			set {_USECURITY_CODE5 = value;}
		}
		private String _USECURITY_CODE5 = "";

		public String USECURITY_CODE6
		{
			get {return _USECURITY_CODE6;}
			set {_USECURITY_CODE6 = value;}
		}
		private String _USECURITY_CODE6 = "";

		public Int32 USECURITY_RIGHT
		{
			get {return _USECURITY_RIGHT;}
			set {_USECURITY_RIGHT = value;}
		}
		private Int32 _USECURITY_RIGHT = 50;

		public String UZADD_DATE
		{
			get {return _UZADD_DATE;}
			set {_UZADD_DATE = value;}
		}
		private String _UZADD_DATE = "";

		public String UZADD_USER
		{
			get {return _UZADD_USER;}
			set {_UZADD_USER = value;}
		}
		private String _UZADD_USER = "";

		public String UZCHG_DATE
		{
			get {return _UZCHG_DATE;}
			set {_UZCHG_DATE = value;}
		}
		private String _UZCHG_DATE = "";

		public String UZCHG_USER
		{
			get {return _UZCHG_USER;}
			set {_UZCHG_USER = value;}
		}
		private String _UZCHG_USER = "";

		#endregion

		#region Public Method
	
		/// <summary>
		/// コンストラクタ
		/// </summary>
        public UID02110AE()
        {
		}

		#endregion
	}
}
