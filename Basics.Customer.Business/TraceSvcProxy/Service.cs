namespace Basics.Customer.Business.TraceSvcProxy {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="TraceDataContract", Namespace="http://schemas.datacontract.org/2004/07/Basics.WcfServices.DataContracts")]
    [System.SerializableAttribute()]
    public class TraceDataContract : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BrandReferenceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DomainNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PCNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TraceDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TraceDataTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TraceTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int UserIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UserNameField;
        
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
        public string BrandReference {
            get {
                return this.BrandReferenceField;
            }
            set {
                if ((object.ReferenceEquals(this.BrandReferenceField, value) != true)) {
                    this.BrandReferenceField = value;
                    this.RaisePropertyChanged("BrandReference");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DomainName {
            get {
                return this.DomainNameField;
            }
            set {
                if ((object.ReferenceEquals(this.DomainNameField, value) != true)) {
                    this.DomainNameField = value;
                    this.RaisePropertyChanged("DomainName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PCName {
            get {
                return this.PCNameField;
            }
            set {
                if ((object.ReferenceEquals(this.PCNameField, value) != true)) {
                    this.PCNameField = value;
                    this.RaisePropertyChanged("PCName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TraceData {
            get {
                return this.TraceDataField;
            }
            set {
                if ((object.ReferenceEquals(this.TraceDataField, value) != true)) {
                    this.TraceDataField = value;
                    this.RaisePropertyChanged("TraceData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TraceDataType {
            get {
                return this.TraceDataTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.TraceDataTypeField, value) != true)) {
                    this.TraceDataTypeField = value;
                    this.RaisePropertyChanged("TraceDataType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TraceType {
            get {
                return this.TraceTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.TraceTypeField, value) != true)) {
                    this.TraceTypeField = value;
                    this.RaisePropertyChanged("TraceType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int UserId {
            get {
                return this.UserIdField;
            }
            set {
                if ((this.UserIdField.Equals(value) != true)) {
                    this.UserIdField = value;
                    this.RaisePropertyChanged("UserId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UserName {
            get {
                return this.UserNameField;
            }
            set {
                if ((object.ReferenceEquals(this.UserNameField, value) != true)) {
                    this.UserNameField = value;
                    this.RaisePropertyChanged("UserName");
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
    public class TraceServicesClient : System.ServiceModel.ClientBase<ITraceServices>, ITraceServices {
        
        public TraceServicesClient() {
        }
        
        public TraceServicesClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public TraceServicesClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TraceServicesClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TraceServicesClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public TraceDataContract TraceData(Basics.Entities.StandAloneTrace[] lstTraces) {
            return base.Channel.TraceData(lstTraces);
        }
    }
}
