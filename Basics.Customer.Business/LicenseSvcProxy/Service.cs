namespace Basics.Customer.Business.LicenseSvcProxy {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenseDataContract", Namespace="http://schemas.datacontract.org/2004/07/Basics.WcfServices.DataContracts")]
    [System.SerializableAttribute()]
    public class LicenseDataContract : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CipherLicenseInfosField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LicenseFileNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid LicenseIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReceivingEmailField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ResponseCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ResponseDetailField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SenderDisplayNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SenderEmailField;
        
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
        public string CipherLicenseInfos {
            get {
                return this.CipherLicenseInfosField;
            }
            set {
                if ((object.ReferenceEquals(this.CipherLicenseInfosField, value) != true)) {
                    this.CipherLicenseInfosField = value;
                    this.RaisePropertyChanged("CipherLicenseInfos");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LicenseFileName {
            get {
                return this.LicenseFileNameField;
            }
            set {
                if ((object.ReferenceEquals(this.LicenseFileNameField, value) != true)) {
                    this.LicenseFileNameField = value;
                    this.RaisePropertyChanged("LicenseFileName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid LicenseId {
            get {
                return this.LicenseIdField;
            }
            set {
                if ((this.LicenseIdField.Equals(value) != true)) {
                    this.LicenseIdField = value;
                    this.RaisePropertyChanged("LicenseId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ReceivingEmail {
            get {
                return this.ReceivingEmailField;
            }
            set {
                if ((object.ReferenceEquals(this.ReceivingEmailField, value) != true)) {
                    this.ReceivingEmailField = value;
                    this.RaisePropertyChanged("ReceivingEmail");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ResponseCode {
            get {
                return this.ResponseCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.ResponseCodeField, value) != true)) {
                    this.ResponseCodeField = value;
                    this.RaisePropertyChanged("ResponseCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ResponseDetail {
            get {
                return this.ResponseDetailField;
            }
            set {
                if ((object.ReferenceEquals(this.ResponseDetailField, value) != true)) {
                    this.ResponseDetailField = value;
                    this.RaisePropertyChanged("ResponseDetail");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SenderDisplayName {
            get {
                return this.SenderDisplayNameField;
            }
            set {
                if ((object.ReferenceEquals(this.SenderDisplayNameField, value) != true)) {
                    this.SenderDisplayNameField = value;
                    this.RaisePropertyChanged("SenderDisplayName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SenderEmail {
            get {
                return this.SenderEmailField;
            }
            set {
                if ((object.ReferenceEquals(this.SenderEmailField, value) != true)) {
                    this.SenderEmailField = value;
                    this.RaisePropertyChanged("SenderEmail");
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class LicenseServicesClient : System.ServiceModel.ClientBase<ILicenseServices>, ILicenseServices {
        
        public LicenseServicesClient() {
        }
        
        public LicenseServicesClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public LicenseServicesClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LicenseServicesClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LicenseServicesClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public LicenseDataContract RequestLicense(LicenseDataContract request) {
            return base.Channel.RequestLicense(request);
        }
        
        public LicenseDataContract CheckLicense(System.Guid licenseId, Basics.Entities.RequestSource requestSource) {
            return base.Channel.CheckLicense(licenseId, requestSource);
        }
        
        public LicenseDataContract RepresentativesContacts(string brandReference, int userId) {
            return base.Channel.RepresentativesContacts(brandReference, userId);
        }

        public bool SendLicenseFile(System.Guid licenseId) {
            return base.Channel.SendLicenseFile(licenseId);
        }
    }
}
