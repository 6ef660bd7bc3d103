namespace ETrzbyServer.PortalEET.SoapReference
{
	using System.Xml.Serialization;

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3")]
	[System.Xml.Serialization.XmlRootAttribute("Trzba", Namespace="http://fs.mfcr.cz/eet/schema/v3", IsNullable=false)]
	public partial class TrzbaType {
		
		private TrzbaHlavickaType hlavickaField;
		
		private TrzbaDataType dataField;

		private TrzbaKontrolniKodyType kontrolniKodyField;
		
		/// <remarks/>
		public TrzbaHlavickaType Hlavicka {
			get {
				return this.hlavickaField;
			}
			set {
				this.hlavickaField = value;
			}
		}
		
		/// <remarks/>
		public TrzbaDataType Data {
			get {
				return this.dataField;
			}
			set {
				this.dataField = value;
			}
		}
		
		/// <remarks/>
		public TrzbaKontrolniKodyType KontrolniKody {
			get {
				return this.kontrolniKodyField;
			}
			set {
				this.kontrolniKodyField = value;
			}
		}
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3")]
	public partial class TrzbaHlavickaType {
		
		private string uuid_zpravyField;
		
		private System.DateTime dat_odeslField;
		
		private bool prvni_zaslaniField;

		private bool overeniField;

		private bool overeniFieldSpecified;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string uuid_zpravy {
			get {
				return this.uuid_zpravyField;
			}
			set {
				this.uuid_zpravyField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public System.DateTime dat_odesl {
			get {
				return this.dat_odeslField;
			}
			set {
				this.dat_odeslField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool prvni_zaslani {
			get {
				return this.prvni_zaslaniField;
			}
			set {
				this.prvni_zaslaniField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool overeni {
			get {
				return this.overeniField;
			}
			set {
				this.overeniField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool overeniSpecified {
			get {
				return this.overeniFieldSpecified;
			}
			set {
				this.overeniFieldSpecified = value;
			}
		}
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3")]
	public partial class OdpovedVarovaniType {
		
		private int kod_varovField;

		private string[] textField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int kod_varov {
			get {
				return this.kod_varovField;
			}
			set {
				this.kod_varovField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlTextAttribute()]
		public string[] Text {
			get {
				return this.textField;
			}
			set {
				this.textField = value;
			}
		}
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3")]
	public partial class OdpovedChybaType {
		
		private int kodField;

		private bool testField;

		private bool testFieldSpecified;

		private string[] textField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int kod {
			get {
				return this.kodField;
			}
			set {
				this.kodField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool test {
			get {
				return this.testField;
			}
			set {
				this.testField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool testSpecified {
			get {
				return this.testFieldSpecified;
			}
			set {
				this.testFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlTextAttribute()]
		public string[] Text {
			get {
				return this.textField;
			}
			set {
				this.textField = value;
			}
		}
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fs.mfcr.cz/eet/schema/v3")]
	public partial class OdpovedPotvrzeniType {
		
		private string fikField;
		
		private bool testField;

		private bool testFieldSpecified;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string fik {
			get {
				return this.fikField;
			}
			set {
				this.fikField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool test {
			get {
				return this.testField;
			}
			set {
				this.testField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool testSpecified {
			get {
				return this.testFieldSpecified;
			}
			set {
				this.testFieldSpecified = value;
			}
		}
	}
}
