namespace ETrzby.ETrzbyServerServiceReference {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="TrzbaFilterType", Namespace="http://cz.valvivex.com/eTrzby/contract")]
    [System.SerializableAttribute()]
    public class TrzbaFilterType : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {

        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AuthUserField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> ClosedField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.Guid> GUIDField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> SuspendedField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> dat_trzby_doField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> dat_trzby_odField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string eic_poplField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> id_jednotkyField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string id_poklField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string pokField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AuthUser {
            get {
                return this.AuthUserField;
            }
            set {
                if ((object.ReferenceEquals(this.AuthUserField, value) != true)) {
                    this.AuthUserField = value;
                    this.RaisePropertyChanged("AuthUser");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> Closed {
            get {
                return this.ClosedField;
            }
            set {
                if ((this.ClosedField.Equals(value) != true)) {
                    this.ClosedField = value;
                    this.RaisePropertyChanged("Closed");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.Guid> GUID {
            get {
                return this.GUIDField;
            }
            set {
                if ((this.GUIDField.Equals(value) != true)) {
                    this.GUIDField = value;
                    this.RaisePropertyChanged("GUID");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> Suspended {
            get {
                return this.SuspendedField;
            }
            set {
                if ((this.SuspendedField.Equals(value) != true)) {
                    this.SuspendedField = value;
                    this.RaisePropertyChanged("Suspended");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> dat_trzby_do {
            get {
                return this.dat_trzby_doField;
            }
            set {
                if ((this.dat_trzby_doField.Equals(value) != true)) {
                    this.dat_trzby_doField = value;
                    this.RaisePropertyChanged("dat_trzby_do");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> dat_trzby_od {
            get {
                return this.dat_trzby_odField;
            }
            set {
                if ((this.dat_trzby_odField.Equals(value) != true)) {
                    this.dat_trzby_odField = value;
                    this.RaisePropertyChanged("dat_trzby_od");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string eic_popl {
            get {
                return this.eic_poplField;
            }
            set {
                if ((object.ReferenceEquals(this.eic_poplField, value) != true)) {
                    this.eic_poplField = value;
                    this.RaisePropertyChanged("eic_popl");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> id_jednotky {
            get {
                return this.id_jednotkyField;
            }
            set {
                if ((this.id_jednotkyField.Equals(value) != true)) {
                    this.id_jednotkyField = value;
                    this.RaisePropertyChanged("id_jednotky");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string id_pokl {
            get {
                return this.id_poklField;
            }
            set {
                if ((object.ReferenceEquals(this.id_poklField, value) != true)) {
                    this.id_poklField = value;
                    this.RaisePropertyChanged("id_pokl");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string pok {
            get {
                return this.pokField;
            }
            set {
                if ((object.ReferenceEquals(this.pokField, value) != true)) {
                    this.pokField = value;
                    this.RaisePropertyChanged("pok");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="TrzbaRecordType", Namespace="http://cz.valvivex.com/eTrzby/contract")]
    [System.SerializableAttribute()]
    public class TrzbaRecordType : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {

        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private string AuthUserField;

        private string ClientMachineNameField;

        private bool ClosedField;

        private System.DateTime CreatedField;

        private System.Guid GUIDField;

        private bool SuspendedField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TagField;

        private bool UseTestPortalField;

        private decimal celk_trzbaField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<decimal> cerp_zuctField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> dat_prijField;
        
        private System.DateTime dat_trzbyField;
        
        private string eic_poplField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string eic_poverujicihoField;

        private int id_jednotkyField;

        private string id_poklField;

        private bool overeniField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string pokField;

        private string porad_cisField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool povereni_vice_poplField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<decimal> urceno_cerp_zuctField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string AuthUser {
            get {
                return this.AuthUserField;
            }
            set {
                if ((object.ReferenceEquals(this.AuthUserField, value) != true)) {
                    this.AuthUserField = value;
                    this.RaisePropertyChanged("AuthUser");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string ClientMachineName {
            get {
                return this.ClientMachineNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ClientMachineNameField, value) != true)) {
                    this.ClientMachineNameField = value;
                    this.RaisePropertyChanged("ClientMachineName");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public bool Closed {
            get {
                return this.ClosedField;
            }
            set {
                if ((this.ClosedField.Equals(value) != true)) {
                    this.ClosedField = value;
                    this.RaisePropertyChanged("Closed");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public System.DateTime Created {
            get {
                return this.CreatedField;
            }
            set {
                if ((this.CreatedField.Equals(value) != true)) {
                    this.CreatedField = value;
                    this.RaisePropertyChanged("Created");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public System.Guid GUID {
            get {
                return this.GUIDField;
            }
            set {
                if ((this.GUIDField.Equals(value) != true)) {
                    this.GUIDField = value;
                    this.RaisePropertyChanged("GUID");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public bool Suspended {
            get {
                return this.SuspendedField;
            }
            set {
                if ((this.SuspendedField.Equals(value) != true)) {
                    this.SuspendedField = value;
                    this.RaisePropertyChanged("Suspended");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Tag {
            get {
                return this.TagField;
            }
            set {
                if ((object.ReferenceEquals(this.TagField, value) != true)) {
                    this.TagField = value;
                    this.RaisePropertyChanged("Tag");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public bool UseTestPortal {
            get {
                return this.UseTestPortalField;
            }
            set {
                if ((this.UseTestPortalField.Equals(value) != true)) {
                    this.UseTestPortalField = value;
                    this.RaisePropertyChanged("UseTestPortal");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public decimal celk_trzba {
            get {
                return this.celk_trzbaField;
            }
            set {
                if ((this.celk_trzbaField.Equals(value) != true)) {
                    this.celk_trzbaField = value;
                    this.RaisePropertyChanged("celk_trzba");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<decimal> cerp_zuct {
            get {
                return this.cerp_zuctField;
            }
            set {
                if ((this.cerp_zuctField.Equals(value) != true)) {
                    this.cerp_zuctField = value;
                    this.RaisePropertyChanged("cerp_zuct");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> dat_prij {
            get {
                return this.dat_prijField;
            }
            set {
                if ((this.dat_prijField.Equals(value) != true)) {
                    this.dat_prijField = value;
                    this.RaisePropertyChanged("dat_prij");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public System.DateTime dat_trzby {
            get {
                return this.dat_trzbyField;
            }
            set {
                if ((this.dat_trzbyField.Equals(value) != true)) {
                    this.dat_trzbyField = value;
                    this.RaisePropertyChanged("dat_trzby");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string eic_popl {
            get {
                return this.eic_poplField;
            }
            set {
                if ((object.ReferenceEquals(this.eic_poplField, value) != true)) {
                    this.eic_poplField = value;
                    this.RaisePropertyChanged("eic_popl");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string eic_poverujiciho {
            get {
                return this.eic_poverujicihoField;
            }
            set {
                if ((object.ReferenceEquals(this.eic_poverujicihoField, value) != true)) {
                    this.eic_poverujicihoField = value;
                    this.RaisePropertyChanged("eic_poverujiciho");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int id_jednotky {
            get {
                return this.id_jednotkyField;
            }
            set {
                if ((this.id_jednotkyField.Equals(value) != true)) {
                    this.id_jednotkyField = value;
                    this.RaisePropertyChanged("id_jednotky");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string id_pokl {
            get {
                return this.id_poklField;
            }
            set {
                if ((object.ReferenceEquals(this.id_poklField, value) != true)) {
                    this.id_poklField = value;
                    this.RaisePropertyChanged("id_pokl");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public bool overeni {
            get {
                return this.overeniField;
            }
            set {
                if ((this.overeniField.Equals(value) != true)) {
                    this.overeniField = value;
                    this.RaisePropertyChanged("overeni");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string pok {
            get {
                return this.pokField;
            }
            set {
                if ((object.ReferenceEquals(this.pokField, value) != true)) {
                    this.pokField = value;
                    this.RaisePropertyChanged("pok");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string porad_cis {
            get {
                return this.porad_cisField;
            }
            set {
                if ((object.ReferenceEquals(this.porad_cisField, value) != true)) {
                    this.porad_cisField = value;
                    this.RaisePropertyChanged("porad_cis");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool povereni_vice_popl {
            get {
                return this.povereni_vice_poplField;
            }
            set {
                if ((this.povereni_vice_poplField.Equals(value) != true)) {
                    this.povereni_vice_poplField = value;
                    this.RaisePropertyChanged("povereni_vice_popl");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<decimal> urceno_cerp_zuct {
            get {
                return this.urceno_cerp_zuctField;
            }
            set {
                if ((this.urceno_cerp_zuctField.Equals(value) != true)) {
                    this.urceno_cerp_zuctField = value;
                    this.RaisePropertyChanged("urceno_cerp_zuct");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ZpravaRecordType", Namespace="http://cz.valvivex.com/eTrzby/contract")]
    [System.SerializableAttribute()]
    public class ZpravaRecordType : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {

        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private string CertThumbprintField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RESP_ChybaField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RESP_ExceptionMessageField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> RESP_kodField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RESP_pokField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> RESP_testField;

        private ProcessingResultEnumType RESP_typeField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TagField;

        private System.DateTime dat_odeslField;

        private bool prvni_zaslaniField;

        private System.Guid uuid_zpravyField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string CertThumbprint {
            get {
                return this.CertThumbprintField;
            }
            set {
                if ((object.ReferenceEquals(this.CertThumbprintField, value) != true)) {
                    this.CertThumbprintField = value;
                    this.RaisePropertyChanged("CertThumbprint");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RESP_Chyba {
            get {
                return this.RESP_ChybaField;
            }
            set {
                if ((object.ReferenceEquals(this.RESP_ChybaField, value) != true)) {
                    this.RESP_ChybaField = value;
                    this.RaisePropertyChanged("RESP_Chyba");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RESP_ExceptionMessage {
            get {
                return this.RESP_ExceptionMessageField;
            }
            set {
                if ((object.ReferenceEquals(this.RESP_ExceptionMessageField, value) != true)) {
                    this.RESP_ExceptionMessageField = value;
                    this.RaisePropertyChanged("RESP_ExceptionMessage");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> RESP_kod {
            get {
                return this.RESP_kodField;
            }
            set {
                if ((this.RESP_kodField.Equals(value) != true)) {
                    this.RESP_kodField = value;
                    this.RaisePropertyChanged("RESP_kod");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RESP_pok {
            get {
                return this.RESP_pokField;
            }
            set {
                if ((object.ReferenceEquals(this.RESP_pokField, value) != true)) {
                    this.RESP_pokField = value;
                    this.RaisePropertyChanged("RESP_pok");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> RESP_test {
            get {
                return this.RESP_testField;
            }
            set {
                if ((this.RESP_testField.Equals(value) != true)) {
                    this.RESP_testField = value;
                    this.RaisePropertyChanged("RESP_test");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public ProcessingResultEnumType RESP_type {
            get {
                return this.RESP_typeField;
            }
            set {
                if ((this.RESP_typeField.Equals(value) != true)) {
                    this.RESP_typeField = value;
                    this.RaisePropertyChanged("RESP_type");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Tag {
            get {
                return this.TagField;
            }
            set {
                if ((object.ReferenceEquals(this.TagField, value) != true)) {
                    this.TagField = value;
                    this.RaisePropertyChanged("Tag");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public System.DateTime dat_odesl {
            get {
                return this.dat_odeslField;
            }
            set {
                if ((this.dat_odeslField.Equals(value) != true)) {
                    this.dat_odeslField = value;
                    this.RaisePropertyChanged("dat_odesl");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public bool prvni_zaslani {
            get {
                return this.prvni_zaslaniField;
            }
            set {
                if ((this.prvni_zaslaniField.Equals(value) != true)) {
                    this.prvni_zaslaniField = value;
                    this.RaisePropertyChanged("prvni_zaslani");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public System.Guid uuid_zpravy {
            get {
                return this.uuid_zpravyField;
            }
            set {
                if ((this.uuid_zpravyField.Equals(value) != true)) {
                    this.uuid_zpravyField = value;
                    this.RaisePropertyChanged("uuid_zpravy");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ZpravaRecordDetailType", Namespace="http://cz.valvivex.com/eTrzby/contract")]
    [System.SerializableAttribute()]
    public class ZpravaRecordDetailType : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {

        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private string CertThumbprintField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RESP_ChybaField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RESP_ExceptionMessageField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> RESP_dat_odmitField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> RESP_dat_prijField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> RESP_kodField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RESP_pokField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> RESP_testField;

        private ProcessingResultEnumType RESP_typeField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RESP_uuid_zpravyField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RequestField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ResponseField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TagField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private VarovaniType[] VarovaniField;

        private System.DateTime dat_odeslField;

        private bool prvni_zaslaniField;

        private System.Guid uuid_zpravyField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string CertThumbprint {
            get {
                return this.CertThumbprintField;
            }
            set {
                if ((object.ReferenceEquals(this.CertThumbprintField, value) != true)) {
                    this.CertThumbprintField = value;
                    this.RaisePropertyChanged("CertThumbprint");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RESP_Chyba {
            get {
                return this.RESP_ChybaField;
            }
            set {
                if ((object.ReferenceEquals(this.RESP_ChybaField, value) != true)) {
                    this.RESP_ChybaField = value;
                    this.RaisePropertyChanged("RESP_Chyba");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RESP_ExceptionMessage {
            get {
                return this.RESP_ExceptionMessageField;
            }
            set {
                if ((object.ReferenceEquals(this.RESP_ExceptionMessageField, value) != true)) {
                    this.RESP_ExceptionMessageField = value;
                    this.RaisePropertyChanged("RESP_ExceptionMessage");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> RESP_dat_odmit {
            get {
                return this.RESP_dat_odmitField;
            }
            set {
                if ((this.RESP_dat_odmitField.Equals(value) != true)) {
                    this.RESP_dat_odmitField = value;
                    this.RaisePropertyChanged("RESP_dat_odmit");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> RESP_dat_prij {
            get {
                return this.RESP_dat_prijField;
            }
            set {
                if ((this.RESP_dat_prijField.Equals(value) != true)) {
                    this.RESP_dat_prijField = value;
                    this.RaisePropertyChanged("RESP_dat_prij");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> RESP_kod {
            get {
                return this.RESP_kodField;
            }
            set {
                if ((this.RESP_kodField.Equals(value) != true)) {
                    this.RESP_kodField = value;
                    this.RaisePropertyChanged("RESP_kod");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RESP_pok {
            get {
                return this.RESP_pokField;
            }
            set {
                if ((object.ReferenceEquals(this.RESP_pokField, value) != true)) {
                    this.RESP_pokField = value;
                    this.RaisePropertyChanged("RESP_pok");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> RESP_test {
            get {
                return this.RESP_testField;
            }
            set {
                if ((this.RESP_testField.Equals(value) != true)) {
                    this.RESP_testField = value;
                    this.RaisePropertyChanged("RESP_test");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public ProcessingResultEnumType RESP_type {
            get {
                return this.RESP_typeField;
            }
            set {
                if ((this.RESP_typeField.Equals(value) != true)) {
                    this.RESP_typeField = value;
                    this.RaisePropertyChanged("RESP_type");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RESP_uuid_zpravy {
            get {
                return this.RESP_uuid_zpravyField;
            }
            set {
                if ((object.ReferenceEquals(this.RESP_uuid_zpravyField, value) != true)) {
                    this.RESP_uuid_zpravyField = value;
                    this.RaisePropertyChanged("RESP_uuid_zpravy");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Request {
            get {
                return this.RequestField;
            }
            set {
                if ((object.ReferenceEquals(this.RequestField, value) != true)) {
                    this.RequestField = value;
                    this.RaisePropertyChanged("Request");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Response {
            get {
                return this.ResponseField;
            }
            set {
                if ((object.ReferenceEquals(this.ResponseField, value) != true)) {
                    this.ResponseField = value;
                    this.RaisePropertyChanged("Response");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Tag {
            get {
                return this.TagField;
            }
            set {
                if ((object.ReferenceEquals(this.TagField, value) != true)) {
                    this.TagField = value;
                    this.RaisePropertyChanged("Tag");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public VarovaniType[] Varovani {
            get {
                return this.VarovaniField;
            }
            set {
                if ((object.ReferenceEquals(this.VarovaniField, value) != true)) {
                    this.VarovaniField = value;
                    this.RaisePropertyChanged("Varovani");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public System.DateTime dat_odesl {
            get {
                return this.dat_odeslField;
            }
            set {
                if ((this.dat_odeslField.Equals(value) != true)) {
                    this.dat_odeslField = value;
                    this.RaisePropertyChanged("dat_odesl");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public bool prvni_zaslani {
            get {
                return this.prvni_zaslaniField;
            }
            set {
                if ((this.prvni_zaslaniField.Equals(value) != true)) {
                    this.prvni_zaslaniField = value;
                    this.RaisePropertyChanged("prvni_zaslani");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public System.Guid uuid_zpravy {
            get {
                return this.uuid_zpravyField;
            }
            set {
                if ((this.uuid_zpravyField.Equals(value) != true)) {
                    this.uuid_zpravyField = value;
                    this.RaisePropertyChanged("uuid_zpravy");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
