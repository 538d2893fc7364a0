// Stand-in for the SMEV file service, which can't be had here: a WCF basicHttpBinding service on
// this machine with only the operations SMEVFileTransferHelper calls. It keeps the files it is sent
// in a folder and gives them back by the path it answered, and reports the version, certificate
// date and workstation session it was started with.
using System;
using System.IO;
using System.ServiceModel;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common.SMEVServiceReference;

namespace IS.DaldeNia.Stubs
{
    [ServiceContract(Name = "ISMEVService", Namespace = "http://tempuri.org/")]
    public interface ISMEVFileService
    {
        [OperationContract(Action = "http://tempuri.org/ISMEVService/SendFile", ReplyAction = "http://tempuri.org/ISMEVService/SendFileResponse")]
        string SendFile(byte[] byteArray, string operationType, string extention, EnumFileModelType enumFileModelType);

        [OperationContract(Action = "http://tempuri.org/ISMEVService/SendFileWithDocumentType", ReplyAction = "http://tempuri.org/ISMEVService/SendFileWithDocumentTypeResponse")]
        string SendFileWithDocumentType(byte[] byteArray, string objectType, string extention, EnumFileModelType fileType, string pguId);

        [OperationContract(Action = "http://tempuri.org/ISMEVService/GetFile", ReplyAction = "http://tempuri.org/ISMEVService/GetFileResponse")]
        Stream GetFile(string path, EnumFileModelType enumFileModelType);

        [OperationContract(Action = "http://tempuri.org/ISMEVService/GetDocument", ReplyAction = "http://tempuri.org/ISMEVService/GetDocumentResponse")]
        byte[] GetDocument(out string documentTitle, string path, EnumFileModelType enumFileModelType);

        [OperationContract(Action = "http://tempuri.org/ISMEVService/GetGisGmpInfoWithSession", ReplyAction = "http://tempuri.org/ISMEVService/GetGisGmpInfoWithSessionResponse")]
        SMEVServiceGISGMPInfo GetGisGmpInfoWithSession(long? netMachineId);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class SMEVFileServiceStub : ISMEVFileService
    {
        private readonly string _folder;
        private readonly string _version;
        private readonly string _certDate;
        private readonly Guid? _sessionId;

        public SMEVFileServiceStub(string folder, string version, string certDate, Guid? sessionId)
        {
            _folder = folder;
            _version = version;
            _certDate = certDate;
            _sessionId = sessionId;
            Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// Hosts the service at the address (http://127.0.0.1:port/...). Close the host to stop it.
        /// </summary>
        public static ServiceHost Start(string address, string folder, string version, string certDate, Guid? sessionId)
        {
            var host = new ServiceHost(new SMEVFileServiceStub(folder, version, certDate, sessionId));
            host.AddServiceEndpoint(typeof(ISMEVFileService), new BasicHttpBinding(), address);
            host.Open();
            return host;
        }

        public string SendFile(byte[] byteArray, string operationType, string extention, EnumFileModelType enumFileModelType)
        {
            return Save(byteArray, operationType, extention);
        }

        public string SendFileWithDocumentType(byte[] byteArray, string objectType, string extention, EnumFileModelType fileType, string pguId)
        {
            return Save(byteArray, Path.Combine(pguId ?? "", objectType ?? ""), extention);
        }

        public Stream GetFile(string path, EnumFileModelType enumFileModelType)
        {
            return new MemoryStream(File.ReadAllBytes(FullPath(path)));
        }

        public byte[] GetDocument(out string documentTitle, string path, EnumFileModelType enumFileModelType)
        {
            documentTitle = Path.GetFileName(path);
            return File.ReadAllBytes(FullPath(path));
        }

        public SMEVServiceGISGMPInfo GetGisGmpInfoWithSession(long? netMachineId)
        {
            return new SMEVServiceGISGMPInfo { ServiceVersion = _version, CertDate = _certDate, NetMachineSessionId = _sessionId };
        }

        /// <summary>
        /// Keeps the file under the folder of its kind of object and answers its path there.
        /// </summary>
        private string Save(byte[] bytes, string objectType, string extention)
        {
            var path = Path.Combine(objectType ?? "", Guid.NewGuid().ToString("N") + "." + (extention ?? "").TrimStart('.'));
            Directory.CreateDirectory(Path.GetDirectoryName(FullPath(path)));
            File.WriteAllBytes(FullPath(path), bytes);
            return path;
        }

        private string FullPath(string path)
        {
            return Path.Combine(_folder, path);
        }
    }
}
