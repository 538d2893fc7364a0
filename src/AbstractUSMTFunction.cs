/*
 * Sends messages to an external message database and reads results back from it, over SQL Server
 * connections built from four public fields. SendMessage looks up the event type string through
 * the platform unit of work and calls dbo.Zsp_SendMessage. It then passes the returned message id
 * to ReadQueryMessage, which copies that message's channel row into a local USMTInformationMessage
 * record. ReadMessageConfirm calls dbo.Zsp_ReadMessageConfirm for each id in a list. All four
 * fields must be set before any call, since GetUsmtConnectionString builds every connection from
 * them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public abstract class AbstractUSMTFunction
    {
        /// <summary>
        /// Server, database, login and password of the message database; GetUsmtConnectionString
        /// reads all four, and usmtDatabaseName is also pasted into each USE statement.
        /// </summary>
        public string usmtServerName;
        public string usmtDatabaseName;
        public string usmtDbAdminLogin;
        public string usmtDbAdminPassword;
        public void SendMessage(long eventTypeId, string message, long id)
        {
            string eventTypeStringValue = string.Empty;
            // The lookup uses its own unit of work, which is disposed before the external
            // connection is opened.
            using (UnitOfWorkPlatform _context = new UnitOfWorkPlatform())
            {
                EventTypeMessageDAO _daoEventTypeMessage = new EventTypeMessageDAO(_context);
                //Find the type value in the message type dictionary.
                eventTypeStringValue = _daoEventTypeMessage.GetById(eventTypeId).Type;
            }

            // Assigned only inside the try; because the catch always throws, it is definitely set
            // once ReadQueryMessage is reached.
            Guid messageId;

            try
            {
                using (var sqlConnection = new SqlConnection(GetUsmtConnectionString()))
                {
                    sqlConnection.Open();
                    // Switches to usmtDatabaseName although the connection string already names it
                    // as initial catalog; a CommandTimeout of 0 means no time limit.
                    var useDbCommand = new SqlCommand("USE " + usmtDatabaseName, sqlConnection)
                    {
                        CommandTimeout = 0
                    };
                    useDbCommand.ExecuteScalar();

                    var createCommand = new SqlCommand("dbo.Zsp_SendMessage", sqlConnection)
                    {
                        CommandType = CommandType.StoredProcedure
                    };

                    var eventTypeParam = new SqlParameter();
                    eventTypeParam.ParameterName = "@EventType";
                    eventTypeParam.SqlDbType = SqlDbType.VarChar;
                    eventTypeParam.Value = eventTypeStringValue;
                    createCommand.Parameters.Add(eventTypeParam);

                    var messageParam = new SqlParameter();
                    messageParam.ParameterName = "@Message";
                    messageParam.SqlDbType = SqlDbType.Xml;
                    messageParam.Value = message;
                    createCommand.Parameters.Add(messageParam);

                    // Output parameter that the procedure fills with the id of the created
                    // message; it is read back after execution.
                    var messageIdParam = new SqlParameter();
                    messageIdParam.ParameterName = "@MessageId";
                    messageIdParam.SqlDbType = SqlDbType.UniqueIdentifier;
                    messageIdParam.Direction = ParameterDirection.Output;
                    createCommand.Parameters.Add(messageIdParam);

                    createCommand.ExecuteNonQuery();

                    // Unboxing throws if the procedure leaves the output as DBNull, and that
                    // exception is wrapped by the catch below.
                    messageId = (Guid)createCommand.Parameters["@MessageId"].Value;

                    sqlConnection.Close();
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Возникла ошибка при отправке сообщения в МСХ." + ExceptionHelper.GetFullMessage(ex), ex);
            }
            // Runs after this connection is disposed; ReadQueryMessage opens its own connection
            // and unit of work.
            ReadQueryMessage(messageId, id);
        }

        /// <summary>
        /// Loads the local record by id, sets ParentId, then copies sender, receiver, message type,
        /// status and processed time from the t_XmlChannel row whose Id equals parentId, and saves.
        /// If no row matches, only ParentId changes and is saved. Any failure is rethrown as
        /// ApplicationException.
        /// </summary>
        public void ReadQueryMessage(Guid parentId, long id)
        {
            try
            {
                using (UnitOfWorkPlatform _context = new UnitOfWorkPlatform())
                {

                    PlatformUSMTInformationMessageDAO _dao = new PlatformUSMTInformationMessageDAO(_context);
                    USMTInformationMessage entity = _dao.GetById(id);
                    entity.ParentId = parentId;
                    using (SqlConnection sqlConnection = new SqlConnection(GetUsmtConnectionString()))
                    {

                        sqlConnection.Open();
                        SqlCommand useDbCommand = new SqlCommand("USE " + usmtDatabaseName, sqlConnection);
                        useDbCommand.CommandTimeout = 0;
                        useDbCommand.ExecuteScalar();

                        // SELECT * combined with reads by index means columns 4, 5, 6, 7 and 9 are
                        // taken by position, so the code depends on the table's column order.
                        string queryString = "SELECT * FROM [dbo].[t_XmlChannel] where Id = @Id";
                        SqlCommand commandgetProcessId = new SqlCommand(queryString, sqlConnection);
                        commandgetProcessId.Parameters.Add("@Id", SqlDbType.UniqueIdentifier).Value = parentId;
                        SqlDataReader reader = commandgetProcessId.ExecuteReader();
                        // Each row read overwrites the fields, so if several rows matched, the
                        // last one would win.
                        while (reader.Read())
                        {
                            entity.Sender = reader.GetValue(4).ToString();
                            entity.Receiver = reader.GetValue(5).ToString();
                            // These unboxing casts need columns 6 and 7 to hold int values; DBNull
                            // or any other type throws.
                            entity.MessageType = (int?)reader.GetValue(6);
                            entity.Status = (int?)reader.GetValue(7);
                            // The as cast gives null for DBNull, so ProcessedOn is set only when
                            // column 9 holds a date and otherwise keeps its stored value.
                            if ((reader.GetValue(9) as DateTime?).HasValue)
                            {
                                entity.ProcessedOn = (DateTime?)reader.GetValue(9);
                            }
                        }
                        _context.SaveChanges();
                        reader.Close();
                        sqlConnection.Close();
                    }

                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Возникла ошибка при создании сообщения МСХ в эксперте." + ExceptionHelper.GetFullMessage(ex), ex);
            }
        }

        /// <summary>
        /// All calls share one connection. An empty list opens and closes it without calling the
        /// procedure. A null list throws inside the try. An error on one id stops the loop; ids
        /// already processed have had their procedure call executed, and the error is rethrown as
        /// ApplicationException.
        /// </summary>
        public void ReadMessageConfirm(List<Guid> messageId)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(GetUsmtConnectionString()))
                {
                    sqlConnection.Open();

                    var useDbCommand = new SqlCommand("USE " + usmtDatabaseName, sqlConnection)
                    {
                        CommandTimeout = 0
                    };
                    useDbCommand.ExecuteScalar();

                    foreach (Guid item in messageId)
                    {
                        // A new command per id, so parameters do not pile up across iterations.
                        var createCommand = new SqlCommand("dbo.Zsp_ReadMessageConfirm", sqlConnection)
                        {
                            CommandType = CommandType.StoredProcedure
                        };
                        var messageParam = new SqlParameter();
                        messageParam.ParameterName = "@MessageId";
                        messageParam.SqlDbType = SqlDbType.UniqueIdentifier;
                        messageParam.Value = item;
                        createCommand.Parameters.Add(messageParam);
                        createCommand.ExecuteNonQuery();
                    }

                    sqlConnection.Close();

                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Возникла ошибка при подтверждение прочтения входящего сообщения МСХ." + ExceptionHelper.GetFullMessage(ex), ex);
            }
        }

        /// <summary>
        /// Uses SQL Server login rather than Windows authentication, with a 60-second connect
        /// timeout. Enlist false keeps these connections out of any ambient System.Transactions
        /// transaction.
        /// </summary>
        protected string GetUsmtConnectionString()
        {

            var connectionStringBuilder =
                new SqlConnectionStringBuilder
                    {
                        DataSource = usmtServerName,
                        InitialCatalog = usmtDatabaseName,
                        IntegratedSecurity = false,
                        UserID = usmtDbAdminLogin,
                        Password = usmtDbAdminPassword,
                        ConnectTimeout = 60,
                        Enlist = false
                    };

            return connectionStringBuilder.ToString();
        }


        /// <summary>
        /// Returns true only for exactly R01 to R06 (two digits), R7 to R9 (one digit), R10, R12
        /// and R13. Every other string, including null, "R07" or "R11", gives false.
        /// </summary>
        public bool AppertainResultEventTypeStringValue(string oldEventType)
        {
            switch (oldEventType)
            {
                case "R01":
                case "R02":
                case "R03":
                case "R04":
                case "R05":
                case "R06":
                case "R7":
                case "R8":
                case "R9":
                case "R10":
                case "R12":
                case "R13":
                    return true;
            }
            return false;
        }



    }
}
