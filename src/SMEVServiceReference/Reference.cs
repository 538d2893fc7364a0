#pragma warning disable 1591

namespace IS.DaldeNia.Platform.DAL.Common.SMEVServiceReference {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Runtime.Serialization;
    using System.ComponentModel;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SMEVService.GISGMPInfo", Namespace="http://schemas.datacontract.org/2004/07/SMEVService")]
    [System.SerializableAttribute()]
    public partial class SMEVServiceGISGMPInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AccreditationMnemonicsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AccreditationRecipientCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AccreditationRecipientNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AccreditationServiceUriField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AccreditationSmev3ThumbprintField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FSSPServiceVersionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AccreditationSmevVersionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AccreditationThumbprintField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BashFinOrgIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CertDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ClientThumbprintField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DatabaseNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DbAdminLoginField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DbAdminPasswordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EducationalSupervisionMnemonicsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EducationalSupervisionServiceUriField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EducationalSupervisionSmev3ThumbprintField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EducationalSupervisionSmevVersionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EducationalSupervisionThumbprintField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FNSMnemonicsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FNSSmev3ThumbprintField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FNSSmevVersionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FNSThumbprintField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FnsRecipientCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FnsRecipientNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FnsServiceUriField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string GISGMPSmev3ThumbprintField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Gisgmp115ServiceUriField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Gisgmp116ServiceUriField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string GisgmpBashFinServiceUriField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string IsSaveLogField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LogPathField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MVDMnemonicsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MVDSmev3ThumbprintField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MVDSmevVersionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MVDThumbprintField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MvdRecipientCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MvdRecipientNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MvdServiceUriField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PhotocopyFolderPathField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string QuantityPagingGISGMPSmev3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RosObrRecipientCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RosObrRecipientNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RosregisterServiceUriField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SenderIdentifireField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SenderMnemonicsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SenderNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ServerNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ServiceUriField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ServiceVersionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SmevLogPathField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TSPServerUriField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string smev3ServiceUriField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.Guid> NetMachineSessionIdField;
        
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
        public string AccreditationMnemonics {
            get {
                return this.AccreditationMnemonicsField;
            }
            set {
                if ((object.ReferenceEquals(this.AccreditationMnemonicsField, value) != true)) {
                    this.AccreditationMnemonicsField = value;
                    this.RaisePropertyChanged("AccreditationMnemonics");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccreditationRecipientCode {
            get {
                return this.AccreditationRecipientCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.AccreditationRecipientCodeField, value) != true)) {
                    this.AccreditationRecipientCodeField = value;
                    this.RaisePropertyChanged("AccreditationRecipientCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccreditationRecipientName {
            get {
                return this.AccreditationRecipientNameField;
            }
            set {
                if ((object.ReferenceEquals(this.AccreditationRecipientNameField, value) != true)) {
                    this.AccreditationRecipientNameField = value;
                    this.RaisePropertyChanged("AccreditationRecipientName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccreditationServiceUri {
            get {
                return this.AccreditationServiceUriField;
            }
            set {
                if ((object.ReferenceEquals(this.AccreditationServiceUriField, value) != true)) {
                    this.AccreditationServiceUriField = value;
                    this.RaisePropertyChanged("AccreditationServiceUri");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccreditationSmev3Thumbprint {
            get {
                return this.AccreditationSmev3ThumbprintField;
            }
            set {
                if ((object.ReferenceEquals(this.AccreditationSmev3ThumbprintField, value) != true)) {
                    this.AccreditationSmev3ThumbprintField = value;
                    this.RaisePropertyChanged("AccreditationSmev3Thumbprint");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccreditationSmevVersion {
            get {
                return this.AccreditationSmevVersionField;
            }
            set {
                if ((object.ReferenceEquals(this.AccreditationSmevVersionField, value) != true)) {
                    this.AccreditationSmevVersionField = value;
                    this.RaisePropertyChanged("AccreditationSmevVersion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccreditationThumbprint {
            get {
                return this.AccreditationThumbprintField;
            }
            set {
                if ((object.ReferenceEquals(this.AccreditationThumbprintField, value) != true)) {
                    this.AccreditationThumbprintField = value;
                    this.RaisePropertyChanged("AccreditationThumbprint");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BashFinOrgId {
            get {
                return this.BashFinOrgIdField;
            }
            set {
                if ((object.ReferenceEquals(this.BashFinOrgIdField, value) != true)) {
                    this.BashFinOrgIdField = value;
                    this.RaisePropertyChanged("BashFinOrgId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CertDate {
            get {
                return this.CertDateField;
            }
            set {
                if ((object.ReferenceEquals(this.CertDateField, value) != true)) {
                    this.CertDateField = value;
                    this.RaisePropertyChanged("CertDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ClientThumbprint {
            get {
                return this.ClientThumbprintField;
            }
            set {
                if ((object.ReferenceEquals(this.ClientThumbprintField, value) != true)) {
                    this.ClientThumbprintField = value;
                    this.RaisePropertyChanged("ClientThumbprint");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DatabaseName {
            get {
                return this.DatabaseNameField;
            }
            set {
                if ((object.ReferenceEquals(this.DatabaseNameField, value) != true)) {
                    this.DatabaseNameField = value;
                    this.RaisePropertyChanged("DatabaseName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DbAdminLogin {
            get {
                return this.DbAdminLoginField;
            }
            set {
                if ((object.ReferenceEquals(this.DbAdminLoginField, value) != true)) {
                    this.DbAdminLoginField = value;
                    this.RaisePropertyChanged("DbAdminLogin");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DbAdminPassword {
            get {
                return this.DbAdminPasswordField;
            }
            set {
                if ((object.ReferenceEquals(this.DbAdminPasswordField, value) != true)) {
                    this.DbAdminPasswordField = value;
                    this.RaisePropertyChanged("DbAdminPassword");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EducationalSupervisionMnemonics {
            get {
                return this.EducationalSupervisionMnemonicsField;
            }
            set {
                if ((object.ReferenceEquals(this.EducationalSupervisionMnemonicsField, value) != true)) {
                    this.EducationalSupervisionMnemonicsField = value;
                    this.RaisePropertyChanged("EducationalSupervisionMnemonics");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EducationalSupervisionServiceUri {
            get {
                return this.EducationalSupervisionServiceUriField;
            }
            set {
                if ((object.ReferenceEquals(this.EducationalSupervisionServiceUriField, value) != true)) {
                    this.EducationalSupervisionServiceUriField = value;
                    this.RaisePropertyChanged("EducationalSupervisionServiceUri");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FSSPServiceVersion {
            get {
                return this.FSSPServiceVersionField;
            }
            set {
                if ((object.ReferenceEquals(this.FSSPServiceVersionField, value) != true))
                {
                    this.FSSPServiceVersionField = value;
                    this.RaisePropertyChanged("FSSPServiceVersion");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.Guid> NetMachineSessionId {
            get {
                return this.NetMachineSessionIdField;
            }
            set {
                if ((this.NetMachineSessionIdField.Equals(value) != true)) {
                    this.NetMachineSessionIdField = value;
                    this.RaisePropertyChanged("NetMachineSessionId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EducationalSupervisionSmev3Thumbprint {
            get {
                return this.EducationalSupervisionSmev3ThumbprintField;
            }
            set {
                if ((object.ReferenceEquals(this.EducationalSupervisionSmev3ThumbprintField, value) != true)) {
                    this.EducationalSupervisionSmev3ThumbprintField = value;
                    this.RaisePropertyChanged("EducationalSupervisionSmev3Thumbprint");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EducationalSupervisionSmevVersion {
            get {
                return this.EducationalSupervisionSmevVersionField;
            }
            set {
                if ((object.ReferenceEquals(this.EducationalSupervisionSmevVersionField, value) != true)) {
                    this.EducationalSupervisionSmevVersionField = value;
                    this.RaisePropertyChanged("EducationalSupervisionSmevVersion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EducationalSupervisionThumbprint {
            get {
                return this.EducationalSupervisionThumbprintField;
            }
            set {
                if ((object.ReferenceEquals(this.EducationalSupervisionThumbprintField, value) != true)) {
                    this.EducationalSupervisionThumbprintField = value;
                    this.RaisePropertyChanged("EducationalSupervisionThumbprint");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FNSMnemonics {
            get {
                return this.FNSMnemonicsField;
            }
            set {
                if ((object.ReferenceEquals(this.FNSMnemonicsField, value) != true)) {
                    this.FNSMnemonicsField = value;
                    this.RaisePropertyChanged("FNSMnemonics");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FNSSmev3Thumbprint {
            get {
                return this.FNSSmev3ThumbprintField;
            }
            set {
                if ((object.ReferenceEquals(this.FNSSmev3ThumbprintField, value) != true)) {
                    this.FNSSmev3ThumbprintField = value;
                    this.RaisePropertyChanged("FNSSmev3Thumbprint");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FNSSmevVersion {
            get {
                return this.FNSSmevVersionField;
            }
            set {
                if ((object.ReferenceEquals(this.FNSSmevVersionField, value) != true)) {
                    this.FNSSmevVersionField = value;
                    this.RaisePropertyChanged("FNSSmevVersion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FNSThumbprint {
            get {
                return this.FNSThumbprintField;
            }
            set {
                if ((object.ReferenceEquals(this.FNSThumbprintField, value) != true)) {
                    this.FNSThumbprintField = value;
                    this.RaisePropertyChanged("FNSThumbprint");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FnsRecipientCode {
            get {
                return this.FnsRecipientCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.FnsRecipientCodeField, value) != true)) {
                    this.FnsRecipientCodeField = value;
                    this.RaisePropertyChanged("FnsRecipientCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FnsRecipientName {
            get {
                return this.FnsRecipientNameField;
            }
            set {
                if ((object.ReferenceEquals(this.FnsRecipientNameField, value) != true)) {
                    this.FnsRecipientNameField = value;
                    this.RaisePropertyChanged("FnsRecipientName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FnsServiceUri {
            get {
                return this.FnsServiceUriField;
            }
            set {
                if ((object.ReferenceEquals(this.FnsServiceUriField, value) != true)) {
                    this.FnsServiceUriField = value;
                    this.RaisePropertyChanged("FnsServiceUri");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GISGMPSmev3Thumbprint {
            get {
                return this.GISGMPSmev3ThumbprintField;
            }
            set {
                if ((object.ReferenceEquals(this.GISGMPSmev3ThumbprintField, value) != true)) {
                    this.GISGMPSmev3ThumbprintField = value;
                    this.RaisePropertyChanged("GISGMPSmev3Thumbprint");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Gisgmp115ServiceUri {
            get {
                return this.Gisgmp115ServiceUriField;
            }
            set {
                if ((object.ReferenceEquals(this.Gisgmp115ServiceUriField, value) != true)) {
                    this.Gisgmp115ServiceUriField = value;
                    this.RaisePropertyChanged("Gisgmp115ServiceUri");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Gisgmp116ServiceUri {
            get {
                return this.Gisgmp116ServiceUriField;
            }
            set {
                if ((object.ReferenceEquals(this.Gisgmp116ServiceUriField, value) != true)) {
                    this.Gisgmp116ServiceUriField = value;
                    this.RaisePropertyChanged("Gisgmp116ServiceUri");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GisgmpBashFinServiceUri {
            get {
                return this.GisgmpBashFinServiceUriField;
            }
            set {
                if ((object.ReferenceEquals(this.GisgmpBashFinServiceUriField, value) != true)) {
                    this.GisgmpBashFinServiceUriField = value;
                    this.RaisePropertyChanged("GisgmpBashFinServiceUri");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IsSaveLog {
            get {
                return this.IsSaveLogField;
            }
            set {
                if ((object.ReferenceEquals(this.IsSaveLogField, value) != true)) {
                    this.IsSaveLogField = value;
                    this.RaisePropertyChanged("IsSaveLog");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LogPath {
            get {
                return this.LogPathField;
            }
            set {
                if ((object.ReferenceEquals(this.LogPathField, value) != true)) {
                    this.LogPathField = value;
                    this.RaisePropertyChanged("LogPath");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MVDMnemonics {
            get {
                return this.MVDMnemonicsField;
            }
            set {
                if ((object.ReferenceEquals(this.MVDMnemonicsField, value) != true)) {
                    this.MVDMnemonicsField = value;
                    this.RaisePropertyChanged("MVDMnemonics");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MVDSmev3Thumbprint {
            get {
                return this.MVDSmev3ThumbprintField;
            }
            set {
                if ((object.ReferenceEquals(this.MVDSmev3ThumbprintField, value) != true)) {
                    this.MVDSmev3ThumbprintField = value;
                    this.RaisePropertyChanged("MVDSmev3Thumbprint");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MVDSmevVersion {
            get {
                return this.MVDSmevVersionField;
            }
            set {
                if ((object.ReferenceEquals(this.MVDSmevVersionField, value) != true)) {
                    this.MVDSmevVersionField = value;
                    this.RaisePropertyChanged("MVDSmevVersion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MVDThumbprint {
            get {
                return this.MVDThumbprintField;
            }
            set {
                if ((object.ReferenceEquals(this.MVDThumbprintField, value) != true)) {
                    this.MVDThumbprintField = value;
                    this.RaisePropertyChanged("MVDThumbprint");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MvdRecipientCode {
            get {
                return this.MvdRecipientCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.MvdRecipientCodeField, value) != true)) {
                    this.MvdRecipientCodeField = value;
                    this.RaisePropertyChanged("MvdRecipientCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MvdRecipientName {
            get {
                return this.MvdRecipientNameField;
            }
            set {
                if ((object.ReferenceEquals(this.MvdRecipientNameField, value) != true)) {
                    this.MvdRecipientNameField = value;
                    this.RaisePropertyChanged("MvdRecipientName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MvdServiceUri {
            get {
                return this.MvdServiceUriField;
            }
            set {
                if ((object.ReferenceEquals(this.MvdServiceUriField, value) != true)) {
                    this.MvdServiceUriField = value;
                    this.RaisePropertyChanged("MvdServiceUri");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PhotocopyFolderPath {
            get {
                return this.PhotocopyFolderPathField;
            }
            set {
                if ((object.ReferenceEquals(this.PhotocopyFolderPathField, value) != true)) {
                    this.PhotocopyFolderPathField = value;
                    this.RaisePropertyChanged("PhotocopyFolderPath");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string QuantityPagingGISGMPSmev3 {
            get {
                return this.QuantityPagingGISGMPSmev3Field;
            }
            set {
                if ((object.ReferenceEquals(this.QuantityPagingGISGMPSmev3Field, value) != true)) {
                    this.QuantityPagingGISGMPSmev3Field = value;
                    this.RaisePropertyChanged("QuantityPagingGISGMPSmev3");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RosObrRecipientCode {
            get {
                return this.RosObrRecipientCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.RosObrRecipientCodeField, value) != true)) {
                    this.RosObrRecipientCodeField = value;
                    this.RaisePropertyChanged("RosObrRecipientCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RosObrRecipientName {
            get {
                return this.RosObrRecipientNameField;
            }
            set {
                if ((object.ReferenceEquals(this.RosObrRecipientNameField, value) != true)) {
                    this.RosObrRecipientNameField = value;
                    this.RaisePropertyChanged("RosObrRecipientName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RosregisterServiceUri {
            get {
                return this.RosregisterServiceUriField;
            }
            set {
                if ((object.ReferenceEquals(this.RosregisterServiceUriField, value) != true)) {
                    this.RosregisterServiceUriField = value;
                    this.RaisePropertyChanged("RosregisterServiceUri");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SenderIdentifire {
            get {
                return this.SenderIdentifireField;
            }
            set {
                if ((object.ReferenceEquals(this.SenderIdentifireField, value) != true)) {
                    this.SenderIdentifireField = value;
                    this.RaisePropertyChanged("SenderIdentifire");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SenderMnemonics {
            get {
                return this.SenderMnemonicsField;
            }
            set {
                if ((object.ReferenceEquals(this.SenderMnemonicsField, value) != true)) {
                    this.SenderMnemonicsField = value;
                    this.RaisePropertyChanged("SenderMnemonics");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SenderName {
            get {
                return this.SenderNameField;
            }
            set {
                if ((object.ReferenceEquals(this.SenderNameField, value) != true)) {
                    this.SenderNameField = value;
                    this.RaisePropertyChanged("SenderName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServerName {
            get {
                return this.ServerNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ServerNameField, value) != true)) {
                    this.ServerNameField = value;
                    this.RaisePropertyChanged("ServerName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServiceUri {
            get {
                return this.ServiceUriField;
            }
            set {
                if ((object.ReferenceEquals(this.ServiceUriField, value) != true)) {
                    this.ServiceUriField = value;
                    this.RaisePropertyChanged("ServiceUri");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServiceVersion {
            get {
                return this.ServiceVersionField;
            }
            set {
                if ((object.ReferenceEquals(this.ServiceVersionField, value) != true)) {
                    this.ServiceVersionField = value;
                    this.RaisePropertyChanged("ServiceVersion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SmevLogPath {
            get {
                return this.SmevLogPathField;
            }
            set {
                if ((object.ReferenceEquals(this.SmevLogPathField, value) != true)) {
                    this.SmevLogPathField = value;
                    this.RaisePropertyChanged("SmevLogPath");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TSPServerUri {
            get {
                return this.TSPServerUriField;
            }
            set {
                if ((object.ReferenceEquals(this.TSPServerUriField, value) != true)) {
                    this.TSPServerUriField = value;
                    this.RaisePropertyChanged("TSPServerUri");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string smev3ServiceUri {
            get {
                return this.smev3ServiceUriField;
            }
            set {
                if ((object.ReferenceEquals(this.smev3ServiceUriField, value) != true)) {
                    this.smev3ServiceUriField = value;
                    this.RaisePropertyChanged("smev3ServiceUri");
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
    [System.Runtime.Serialization.DataContractAttribute(Name="AnswerForSharePoint", Namespace="http://schemas.datacontract.org/2004/07/SMEVService")]
    [System.SerializableAttribute()]
    public partial class AnswerForSharePoint : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte[] DocumentField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ErrorField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SuccessField;
        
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
        public byte[] Document {
            get {
                return this.DocumentField;
            }
            set {
                if ((object.ReferenceEquals(this.DocumentField, value) != true)) {
                    this.DocumentField = value;
                    this.RaisePropertyChanged("Document");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Error {
            get {
                return this.ErrorField;
            }
            set {
                if ((object.ReferenceEquals(this.ErrorField, value) != true)) {
                    this.ErrorField = value;
                    this.RaisePropertyChanged("Error");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Success {
            get {
                return this.SuccessField;
            }
            set {
                if ((this.SuccessField.Equals(value) != true)) {
                    this.SuccessField = value;
                    this.RaisePropertyChanged("Success");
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
    [System.Runtime.Serialization.DataContractAttribute(Name="SMEVService.ParsedService", Namespace="http://schemas.datacontract.org/2004/07/SMEVService")]
    [System.SerializableAttribute()]
    public partial class SMEVServiceParsedService : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CostField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string KBKField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;
        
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
        public string Cost {
            get {
                return this.CostField;
            }
            set {
                if ((object.ReferenceEquals(this.CostField, value) != true)) {
                    this.CostField = value;
                    this.RaisePropertyChanged("Cost");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string KBK {
            get {
                return this.KBKField;
            }
            set {
                if ((object.ReferenceEquals(this.KBKField, value) != true)) {
                    this.KBKField = value;
                    this.RaisePropertyChanged("KBK");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                if ((object.ReferenceEquals(this.NameField, value) != true)) {
                    this.NameField = value;
                    this.RaisePropertyChanged("Name");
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

#pragma warning restore 1591
