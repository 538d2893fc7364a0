using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Stubs;
using Xunit;

namespace IS.DaldeNia.Platform.DAL.Common.Tests
{
    /// <summary>
    /// The SMEV file service jobs through SMEVFileTransferHelper and PhotocopyDAO, against the
    /// stand-in of stubs/SMEVServiceStub started on a free port of this machine.
    /// </summary>
    [Collection("Current")]
    public class SMEVFileTransferTests
    {
        /// <summary>
        /// The stand-in on a free port of 127.0.0.1 with a folder of its own, with
        /// Current.AddressSmevService pointing at it; Dispose stops it and resets what was set.
        /// </summary>
        sealed class StandIn : IDisposable
        {
            readonly ServiceHost _host;
            public readonly string Folder = Path.Combine(Path.GetTempPath(), "smev-" + Guid.NewGuid().ToString("N"));

            public StandIn(string version = "17.01", string certDate = "2030-01-31")
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                var address = "http://127.0.0.1:" + port + "/SMEVService.svc";
                // A calling program has its server settings; the helper's units of work need them.
                NoServer.Set();
                // Under Mono, WCF used in a process before EF's first context leaves the client
                // endpoint configuration empty afterwards (mono/mono#11882); the helper opens its
                // unit of work first, so only the stand-in hosted here could come first.
                new UnitOfWorkPlatform().Dispose();
                _host = SMEVFileServiceStub.Start(address, Folder, version, certDate, null);
                Current.AddressSmevService = address;
            }

            public void Dispose()
            {
                Current.AddressSmevService = null;
                Current.VersionSMEVService = null;
                Current.CertDate = null;
                _host.Close();
                Directory.Delete(Folder, true);
            }
        }

        static readonly byte[] Scan = { 0x25, 0x50, 0x44, 0x46, 0x00, 0xFF, 0x10, 0x20 };

        [Fact]
        public void SendFile_WithUnitOfWork_IsReadBackThroughGetFile()
        {
            using (new StandIn())
            using (var unitOfWork = new UnitOfWorkPlatform())
            {
                var helper = new SMEVFileTransferHelper();
                string error;
                var path = helper.SendFile(Scan, "Person", "jpg", unitOfWork, EnumFileModelType.DirectoryStorege, out error);
                Assert.Equal("", error);
                Assert.False(string.IsNullOrWhiteSpace(path));

                using (var stream = helper.GetFile(path, EnumFileModelType.DirectoryStorege, out error))
                using (var memory = new MemoryStream())
                {
                    Assert.Equal("", error);
                    stream.CopyTo(memory);
                    Assert.Equal(Scan, memory.ToArray());
                }
            }
        }

        [Fact]
        public void SendFile_WithoutUnitOfWork_IsReadBackThroughGetDocumentWithItsExtension()
        {
            using (new StandIn())
            {
                var helper = new SMEVFileTransferHelper();
                string error, extension;
                var path = helper.SendFile(Scan, "Operation", "pdf", null, EnumFileModelType.DirectoryStorege, out error);
                Assert.Equal("", error);

                var document = helper.GetDocument(path, EnumFileModelType.DirectoryStorege, out extension, out error);
                Assert.Equal("", error);
                Assert.Equal(Scan, document);
                Assert.Equal("pdf", extension);
            }
        }

        [Fact]
        public void MissingFile_GivesNullAndTheServiceError()
        {
            using (new StandIn())
            {
                var helper = new SMEVFileTransferHelper();
                string error, extension;
                Assert.Null(helper.GetFile("Person/none.jpg", EnumFileModelType.DirectoryStorege, out error));
                Assert.Contains("none.jpg", error);

                Assert.Null(helper.GetDocument("Person/none.jpg", EnumFileModelType.DirectoryStorege, out extension, out error));
                Assert.Contains("none.jpg", error);
                Assert.Null(extension);
            }
        }

        [Fact]
        public void SendFile_NoServiceListening_GivesEmptyPathAndTheError()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Current.AddressSmevService = "http://127.0.0.1:" + port + "/SMEVService.svc";
            NoServer.Set();
            try
            {
                string error;
                var path = new SMEVFileTransferHelper().SendFile(Scan, "Person", "jpg", null, EnumFileModelType.DirectoryStorege, out error);
                Assert.Equal("", path);
                Assert.StartsWith("На сервере произошла ошибка (unitOfWork==null):" + Environment.NewLine, error);
                Assert.Contains("Connection refused", error);
            }
            finally
            {
                Current.AddressSmevService = null;
            }
        }

        [Fact]
        public void IsServiceConfigurated_WithNoDatabase_StopsAtTheSessionLookup()
        {
            // The workstation's session id is read from the database before the service is asked,
            // so with no server the check is false and the service's version is never read.
            var inspector = Current.Inspector;
            using (new StandIn(version: "17.01"))
            {
                try
                {
                    Current.Inspector = null;
                    Assert.False(new SMEVFileTransferHelper().IsServiceConfigurated());
                    Assert.Null(Current.VersionSMEVService);
                    Assert.Null(Current.CertDate);
                }
                finally
                {
                    Current.Inspector = inspector;
                }
            }
        }

        [Fact]
        public void IsServiceConfigurated_WithStoredValues_DoesNotAskAgain()
        {
            try
            {
                // A stored version whose integer part is ValidVersionSMEVService's (17) passes at once.
                Current.VersionSMEVService = 17.5M;
                Assert.True(new SMEVFileTransferHelper().IsServiceConfigurated());

                // Both stored and another major version: false, with no address and no database.
                Current.VersionSMEVService = 18.0M;
                Current.CertDate = new DateTime(2030, 1, 31);
                Assert.False(new SMEVFileTransferHelper().IsServiceConfigurated());
            }
            finally
            {
                Current.VersionSMEVService = null;
                Current.CertDate = null;
            }
        }

        [Fact]
        public void Photocopies_OfAnObject_AreReadFromTheServer()
        {
            NoServer.AssertFailsAtConnection(() =>
            {
                using (var unitOfWork = new UnitOfWorkPlatform())
                    new PhotocopyDAO(unitOfWork).GetByObjectTypeAndId("Person", 1L);
            });
        }

        [Fact]
        public void TryToSendImage_FromTheService_StoresThePathFromTheStandIn()
        {
            using (var standIn = new StandIn())
            {
                var photocopy = new Photocopy { ObjectType = "Person", Object_Id = 1, Type = "jpg", Image = Scan, Number = 1 };
                string error;
                Assert.True(PhotocopyDAO.TryToSendImage(photocopy, out error, true));
                Assert.Equal("", error);
                Assert.Equal(Scan, File.ReadAllBytes(Path.Combine(standIn.Folder, photocopy.Path)));
            }
        }
    }
}
