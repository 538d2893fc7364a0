/*
 * Wraps a remote file-transfer service, reached through the generated SMEVServiceClient, to
 * download files and documents, upload files and check that the service is set up for this
 * database. Each method finds the service address the same way: Current.AddressSmevService if it
 * is not blank, otherwise a platform region option read through a unit of work. Exceptions raised
 * by the service calls come back as an out error text with a null or empty result, or as false
 * from IsServiceConfigurated. The configuration check stores the service version and certificate
 * date in Current, so later calls can skip the remote round trip.
 */
using System;
using System.Data.Entity;
using System.IO;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common.SMEVServiceReference;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Вспомогательный класс работы с сервисом передачи файлов
    /// </summary>
    public class SMEVFileTransferHelper
    {

        /// <summary>
        /// Endpoint configuration name given to every client; the binding comes from the
        /// configuration entry with this name, and the address passed with it replaces the
        /// configured one.
        /// </summary>
        private string _nameEndPoint = "BasicHttpBinding_ISMEVService";

        /// <summary>
        /// Вспомогательный класс работы с сервисом передачи файлов
        /// </summary>
        public SMEVFileTransferHelper()
        {
   
        }

        /// <summary>
        /// Получить поток данных файла
        /// </summary>
        /// <param name="path">Путь файла на сервере</param>
        /// <param name="enumFileModelType">Тип модели</param>
        /// <param name="error">Сообщение об ошибке при получении файла</param>
        /// <returns>Поток данных файла или null</returns>
        public Stream GetFile(string path, EnumFileModelType enumFileModelType, out string error)
        {
            // The out parameter is set on every path; an empty string means the call succeeded.
            error = "";
            using (var context = new UnitOfWorkPlatform())
            {

                string AddressSmevService = string.Empty;
                // A whitespace-only setting counts as unset and falls back to the stored option,
                // so a blank session value never reaches the client.
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                {
                    AddressSmevService = (new PlatformRegionOptionDAO(context)).Get(68L).ValueData;//Параметр “Адрес сервиса”
                }
                else
                {
                    AddressSmevService = Current.AddressSmevService;
                }
                // The address lookup and client creation are outside the try, so a failure there
                // reaches the caller as an exception rather than as an error text.
                SMEVServiceClient sc = new SMEVServiceClient(_nameEndPoint, AddressSmevService);
                try
                {
                    // The caller receives the open stream and is responsible for disposing it.
                    Stream fileStream = sc.GetFile(path, enumFileModelType);
                    sc.Close();
                    return fileStream;
                }
                catch (IOException)
                {
                    // Abort, not Close, is used after a failure, because Close on a faulted
                    // channel throws again, while Abort tears it down without throwing.
                    sc.Abort();
                    // IOException is caught before the general handler and gets a message naming
                    // the path; any other exception passes its own message through unchanged.
                    error = string.Format("Возможно, файл {0} был удалён с сервера.", path);
                    return null;
                }
                catch (Exception e)
                {
                    sc.Abort();
                    error = e.Message;
                    return null;
                }
            }
        }

        /// <summary>
        /// Получить поток данных файла
        /// </summary>
        /// <param name="path">Путь файла на сервере</param>
        /// <param name="enumFileModelType">Тип модели</param>
        /// <param name="fileExtension">Расширение файла</param>
        /// <param name="error">Сообщение об ошибке при получении файла</param>
        /// <returns>Поток данных файла или null</returns>
        public byte[] GetDocument(string path, EnumFileModelType enumFileModelType, out string fileExtension, out string error)
        {
            // Both out values are set before any work, so the caller sees null and an empty error
            // even if the service returns no extension.
            fileExtension = null;
            error = "";
            using (var context = new UnitOfWorkPlatform())
            {
                string AddressSmevService = string.Empty;
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                {
                    AddressSmevService = (new PlatformRegionOptionDAO(context)).Get(68L).ValueData;//Параметр “Адрес сервиса”
                }
                else
                {
                    AddressSmevService = Current.AddressSmevService;
                }

                SMEVServiceClient sc = new SMEVServiceClient(_nameEndPoint, AddressSmevService);
                try
                {
                    string ext;
                    // The service returns the bytes and puts the original extension or file name
                    // in ext.
                    var doc = sc.GetDocument(out ext, path, enumFileModelType);
                    sc.Close();
                    if (!string.IsNullOrWhiteSpace(ext))
                    {
                        // Only the part after the last dot is kept: "report.final.pdf" splits into
                        // three parts and gives "pdf", ".pdf" gives "pdf", and "pdf" stays "pdf".
                        // Text ending in a dot, such as "pdf.", gives an empty string. A blank ext
                        // leaves fileExtension null.
                        var splited = ext.Split('.');
                        fileExtension = splited[splited.Length - 1];
                    }

                    return doc;
                }
                catch (IOException)
                {
                    sc.Abort();
                    error = string.Format("Возможно, файл {0} был удалён с сервера.", path);
                    return null;
                }
                catch (Exception e)
                {
                    sc.Abort();
                    error = e.Message;
                    return null;
                }
            }
        }

        /// <summary>
        /// Отправка файла на сервер
        /// </summary>
        /// <param name="byteArray">Поток данных</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="extention">Расширение</param>
        /// <param name="unitOfWork">Контекст подключения</param>
        /// <param name="enumFileModelType">Тип модели</param>
        /// <param name="error">Описание ошибки</param>
        /// <returns></returns>
        public string SendFile(byte[] byteArray, string objectType, string extention, UnitOfWorkBase unitOfWork, EnumFileModelType enumFileModelType, out string error)
        {
            error = "";
            // With a caller's unit of work, that context is only used to read the address option
            // and is not disposed here; without one, a private UnitOfWorkPlatform is created and
            // disposed around the call.
            if (unitOfWork != null)
            {
                // Here the address lookup is inside the try, so a missing option or a bad address
                // also ends up in the error text instead of being thrown.
                try
                {
                    string AddressSmevService = string.Empty;
                    if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    {
                        AddressSmevService = (new PlatformRegionOptionDAO(unitOfWork)).Get(68L).ValueData;//Параметр “Адрес сервиса”
                    }
                    else
                    {
                        AddressSmevService = Current.AddressSmevService;
                    }
                    SMEVServiceClient sc = new SMEVServiceClient(_nameEndPoint, AddressSmevService);
                    var result = sc.SendFile(byteArray, objectType, extention, enumFileModelType);
                    sc.Close();
                    return result;
                }
                catch (Exception e)
                {
                    // The error text names which branch failed and carries the full message chain;
                    // the result is then an empty string, not null as in the download methods.
                    error = "На сервере произошла ошибка (unitOfWork!=null):" + Environment.NewLine + ExceptionHelper.GetFullMessage(e);
                    return "";
                }
            }
            else
            {
                using (var context = new UnitOfWorkPlatform())
                {
                    try
                    {
                        string AddressSmevService = string.Empty;
                        if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                        {
                            AddressSmevService = (new PlatformRegionOptionDAO(context)).Get(68L).ValueData;//Параметр “Адрес сервиса”
                        }
                        else
                        {
                            AddressSmevService = Current.AddressSmevService;
                        }

                        var sc = new SMEVServiceClient(_nameEndPoint, AddressSmevService);
                        var result = sc.SendFile(byteArray, objectType, extention, enumFileModelType);
                        sc.Close();
                        return result;
                    }
                    catch (Exception e)
                    {
                        error = "На сервере произошла ошибка (unitOfWork==null):" + Environment.NewLine + ExceptionHelper.GetFullMessage(e);
                        return "";
                    }
                }
            }
        }

        /// <summary>
        /// Отправка файла на сервер для фед базы для отправки документа Прекращения ВИП и Снятия ареста и приостановления Розыска
        /// </summary>
        /// <param name="byteArray">Поток данных</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="extention">Расширение</param>
        /// <param name="pguId">Гуид документа передаваемого в Чед</param>
        /// <param name="enumFileModelType">Тип модели</param>
        /// <param name="error">Описание ошибки</param>
        /// <returns></returns>
        public string SendFileChed(byte[] byteArray, string objectType, string extention, string pguId, EnumFileModelType enumFileModelType, out string error)
        {
            error = "";
            using (var context = new UnitOfWorkPlatform())
            {
                try
                {
                    string AddressSmevService = string.Empty;
                    if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    {
                        AddressSmevService = (new PlatformRegionOptionDAO(context)).Get(68L).ValueData;//Параметр “Адрес сервиса”
                    }
                    else
                    {
                        AddressSmevService = Current.AddressSmevService;
                    }

                    var sc = new SMEVServiceClient(_nameEndPoint, AddressSmevService);
                    // Same flow as SendFile, but pguId is passed to the service call as its last
                    // argument.
                    var result = sc.SendFileWithDocumentType(byteArray, objectType, extention, enumFileModelType, pguId);
                    sc.Close();
                    return result;
                }
                catch (Exception e)
                {
                    // The full exception chain goes into the error and an empty string is returned
                    // as the result.
                    error = "На сервере произошла ошибка:" + Environment.NewLine + ExceptionHelper.GetFullMessage(e);
                    return "";
                }
            }
        }

        /// <summary>
        /// Функция для  проверки: Валидны ли настройки сервиса
        /// </summary>
        /// <returns>Настроен ли сервис</returns>
        public bool IsServiceConfigurated()
        {
            // Once Current reports a valid version, the check returns at once without reading the
            // database or calling the service.
            if (Current.IsValidVersionSMEVService)
            {
                return true;
            }
            try
            {
                // The service is only queried while the certificate date or the version is still
                // unknown; if both are already stored, the method goes straight to the final check
                // in Current.
                if (Current.CertDate == null || Current.VersionSMEVService == null)//Если ранее уже определили эти параметры - то их не надо по сто раз определять
                {
                    using (var context = new UnitOfWorkPlatform())
                    {
                        string AddressSmevService = string.Empty;
                        if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                        {
                            AddressSmevService = (new PlatformRegionOptionDAO(context)).Get(68L).ValueData;//Параметр “Адрес сервиса”
                        }
                        else
                        {
                            AddressSmevService = Current.AddressSmevService;
                        }

                        // With no address configured, the service is not contacted and the result
                        // depends only on what Current already holds.
                        if (AddressSmevService != null && !string.IsNullOrWhiteSpace(AddressSmevService))
                        {
                            SMEVServiceClient sc = new SMEVServiceClient(_nameEndPoint, AddressSmevService);

                            NetMachineDAO netMachineDAO = new NetMachineDAO(context);
                            long? netMachineId = null;
                            // A machine id is looked up only when an inspector is logged in;
                            // otherwise null is sent both to the session lookup and to the
                            // service.
                            if (Current.Inspector != null)
                            {
                                netMachineId = netMachineDAO.GetId(Current.MachineName, Current.NetNumber, Current.Inspector_Id);
                            }
                            Guid? netMachineSessionId = netMachineDAO.GetSessionId(netMachineId);


                            // The service returns its version, certificate date and the session id
                            // it is bound to for the given machine.
                            var serviceinfo = sc.GetGisGmpInfoWithSession(netMachineId);
                            if (serviceinfo != null)
                            {
                                if (Current.Inspector != null && !Current.IsSupport)
                                {
                                    // For a logged-in user without the support flag, the session
                                    // ids must both be present and equal; a missing id on either
                                    // side or a mismatch throws, and the catch below turns that
                                    // into false. Support users skip this comparison.
                                    if (netMachineSessionId == null || serviceinfo.NetMachineSessionId == null || !netMachineSessionId.Equals(serviceinfo.NetMachineSessionId))
                                    {
                                        throw new ApplicationException("SmevService настроен на другую базу.");
                                    }
                                }
                                decimal versionSMEVService;
                                // The dot is replaced with the current culture's decimal separator
                                // before parsing, so "1.5" becomes "1,5" under a comma culture and
                                // parses to 1.5. A blank or unparsable version leaves the stored
                                // value unchanged.
                                if (!string.IsNullOrWhiteSpace(serviceinfo.ServiceVersion) && decimal.TryParse(serviceinfo.ServiceVersion.Replace(".", System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator), out versionSMEVService))
                                {
                                    Current.VersionSMEVService = versionSMEVService;
                                }


                                DateTime certDate;
                                // The certificate date is parsed with the current culture; if
                                // parsing fails, Current.CertDate stays null and the next call
                                // will query the service again.
                                if (DateTime.TryParse(serviceinfo.CertDate, out certDate))
                                {
                                    Current.CertDate = certDate;
                                }
                            }

                            sc.Close();
                        }
                    }

                }
                // The answer always comes from Current, so a service reply only counts if it
                // produced values that Current accepts as valid.
                return Current.IsValidVersionSMEVService;
            }
            catch
            {
                // Any exception, including the session mismatch above, gives false without a
                // message.
                return false;
            }
        }
    }
}
