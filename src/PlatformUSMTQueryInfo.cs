/*
 * Builds outgoing XML query and claim messages for an external registry exchange and turns its XML
 * replies into readable Russian text, with a few database helpers for the records those replies
 * feed. Each query or claim builder checks string lengths through ValidStringField, fills one
 * generated message type inside a T_Message, serializes it with XmlSerializer and returns the text
 * from "<Message" onward. ResponseText deserializes a reply, picks a ResultTextRxx formatter by
 * the runtime type of its item, and joins that formatter's long and short text with
 * GetResultByNumberAck and ResultTextError. The class has no fields, so its methods share no state
 * between calls. GetUser, CheckAndCreateRole and ResultTextI03 open their own UnitOfWorkPlatform,
 * while FindUSMTCheckupOperationCar works inside a unit of work the caller passes in and leaves
 * saving to that caller.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;

using IS.DaldeNia.Platform.Core.Common;
using IS.DaldeNia.Platform.Core.Data;
using Ack = IS.DaldeNia.Platform.Core.Common.Ack;
using T_Body_R01 = IS.DaldeNia.Platform.Core.Common.T_Body_R01;
using T_Body_R02 = IS.DaldeNia.Platform.Core.Common.T_Body_R02;
using T_Body_R04 = IS.DaldeNia.Platform.Core.Common.T_Body_R04;
using T_Body_R06 = IS.DaldeNia.Platform.Core.Common.T_Body_R06;
using T_Error = IS.DaldeNia.Platform.Core.Common.T_Error;
using T_I03Body = IS.DaldeNia.Platform.Core.Common.T_I03Body;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Holds no instance state: every method works only on its arguments and on units of work it
    /// opens or receives, so results depend on inputs and stored data, never on earlier calls to
    /// the same instance.
    /// </summary>
    public class PlatformUSMTQueryInfo
    {
        #region методы отправки сообщений

        /// <summary>
        /// Builds a T_Q01 query from list[0] as series, list[1] as number and list[2] as symbols,
        /// plus the date. The list must hold at least three entries, or indexing throws
        /// ArgumentOutOfRangeException before any message exists. blockName goes through
        /// CreateResponseControl with no sort field, so a null blockName leaves ResponseControl
        /// null and the query carries no control element.
        /// </summary>
        public string AddQueryPSM(List<string> list, DateTime date, string[] blockName)
        {
            // Series and number are fixed-length when present: a non-empty series must be exactly
            // 2 characters and a number exactly 6, so "AB" passes and "A" throws. Null or empty
            // values skip the check and are placed in the message as they are.
            this.ValidStringField(null, 2, true, "Серия ПСМ", list[0], false);
            this.ValidStringField(null, 6, true, "Номер ПСМ", list[1], false);
            // Symbols allow 1 to 255 characters. Because ValidStringField skips empty values, any
            // value it does check already has at least 1 character, so in practice only the 255
            // limit can reject input.
            this.ValidStringField(1, 255, false, "Символы", list[2], false);

            // The whole message is built in one object initializer, with PASSPORT_DATE assigned
            // unconditionally from the date argument.
            var message = new T_Message
            {
                Item = new T_Q01
                {
                    ResponseControl = this.CreateResponseControl(blockName, null),
                    QueryParameters = new T_Q01QueryParameters
                    {
                        PASSPORT_SERIES = list[0],
                        PASSPORT_DATE = date,
                        PASSPORT_NUMBER = list[1],
                        PASSPORT_SYMBOL = list[2]
                    }
                }
            };

            // A new XmlSerializer for T_Message is built on each call; writing into a StringWriter
            // yields the XML as a string that begins with an XML declaration, which is cut off
            // below.
            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            // Serialize writes the full document, declaration first and root element after it,
            // into the writer's buffer.
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            // IndexOf returns the first position of "<Message", so the result starts at the root
            // tag and drops everything before it. If that text were absent, IndexOf would return
            // -1 and Substring would throw ArgumentOutOfRangeException. The same
            // serialize-and-trim tail ends every builder in this class, so a change in how
            // messages are emitted has to be made in each of them.
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Builds a T_Q02 query for a state plate from list[0] as series, list[1] as number and
        /// list[2] as region code, with block names passed through CreateResponseControl.
        /// </summary>
        public string AddQueryGRZ(List<string> list, string[] blockName)
        {
            // Each plate part is fixed-length when present: series 2 characters, number 4, region
            // 2. A region of "7" throws, while "07" passes.
            this.ValidStringField(null, 2, true, "Серия ГРЗ", list[0], false);
            this.ValidStringField(null, 4, true, "Номер ГРЗ", list[1], false);
            this.ValidStringField(null, 2, true, "Код региона ГРЗ", list[2], false);

            // ItemsElementName and Items form an XmlSerializer choice pair: entry i of the enum
            // array names the element that Items[i] is written as. The two arrays must keep the
            // same length and order; here region code, number and series line up with list[2],
            // list[1] and list[0], so the list order is reversed relative to the validation order
            // on purpose of alignment with the enum array.
            var message = new T_Message
            {
                Item = new T_Q02
                {
                    ResponseControl = this.CreateResponseControl(blockName, null),
                    QueryParameters = new T_Q02QueryParameters
                    {
                        ItemsElementName = new[]
                                                   {
                                                       ItemsChoiceType1.GRZ_REGION_CODE,
                                                       ItemsChoiceType1.GRZ_NUMBER,
                                                       ItemsChoiceType1.GRZ_SERIES
                                                   },
                        Items = new object[] { list[2], list[1], list[0] }
                    }
                }
            };

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            // Returns the serialized T_Q02 starting at its root tag, trimmed the same way as the
            // other builders.
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Builds a T_Q02 query by vehicle identity: productionYear goes in as a boxed int while
        /// VIN, engine number and model come from list[0], list[1] and list[2]. The four choice
        /// names are matched position by position with Items, so adding a field means inserting
        /// into both arrays at the same index, or values would be written under the wrong element
        /// names.
        /// </summary>
        public string AddQueryNumberedAggregates(int productionYear, List<string> list, string[] blockName)
        {
            // VIN and model accept up to 255 characters and the engine number up to 40; the lower
            // bound of 1 never rejects anything because empty values are not checked.
            this.ValidStringField(1, 255, false, "VIN", list[0], false);
            this.ValidStringField(1, 40, false, "Номер двигателя", list[1], false);
            this.ValidStringField(1, 255, false, "Модель ТС", list[2], false);

            // Reuses the same T_Q02 type as the plate query; only the set of choice elements
            // differs, which is what tells the receiver how to search.
            var message = new T_Message
            {
                Item = new T_Q02
                {
                    ResponseControl = this.CreateResponseControl(blockName, null),
                    QueryParameters = new T_Q02QueryParameters
                    {
                        ItemsElementName = new[]
                                                   {
                                                       ItemsChoiceType1.VEHICLE_PRODUCTION_YEAR,
                                                       ItemsChoiceType1.FactoryNumber_VEHICLE_VIN,
                                                       ItemsChoiceType1.FactoryNumber_VEHICLE_ENGINE_NUMBER,
                                                       ItemsChoiceType1.VEHICLE_MODEL
                                                   },
                        Items = new object[] { productionYear, list[0], list[1], list[2] }
                    }
                }
            };

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Builds a T_Q03 technical inspection query from the same three plate parts as
        /// AddQueryGRZ, but as named properties rather than a choice array, and without any
        /// ResponseControl.
        /// </summary>
        public string AddQueryTechnicalInspection(List<string> list)
        {
            // Same fixed lengths as the plate query: 2-character series, 4-character number,
            // 2-character region; empty parts pass unchecked.
            this.ValidStringField(null, 2, true, "Серия ГРЗ", list[0], false);
            this.ValidStringField(null, 4, true, "Номер ГРЗ", list[1], false);
            this.ValidStringField(null, 2, true, "Код Региона ГРЗ", list[2], false);

            // The plate parts are copied in list order: list[0] series, list[1] number, list[2]
            // region code.
            var message = new T_Message
            {
                Item = new T_Q03
                {
                    QueryParameters = new T_Q03QueryParameters
                    {
                        GRZ_SERIES = list[0],
                        GRZ_NUMBER = list[1],
                        GRZ_REGION_CODE = list[2]
                    }
                }
            };

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Builds a T_Q04 person query from six list entries: last, first and middle name, INN,
        /// document series and document number, plus birthday. DOCUMENT_DATE is marked present only
        /// when dateSpecified is true and date has a value; every other combination leaves the date
        /// unset, and XmlSerializer omits an element whose Specified flag is false.
        /// </summary>
        public string AddQueryPerson(List<string> list, DateTime birthday, DateTime? date, bool dateSpecified)
        {
            // Each name part allows 1 to 255 characters; as with every minimum here, an empty name
            // is not checked and goes into the message empty.
            this.ValidStringField(1, 255, false, "Фамилия", list[0], false);
            this.ValidStringField(1, 255, false, "Имя", list[1], false);
            this.ValidStringField(1, 255, false, "Отчество", list[2], false);
            // INN is fixed at 12 characters when given: a 12-digit string passes and a 10-digit
            // one throws, unlike AddQueryJurPerson where INN is fixed at 10.
            this.ValidStringField(null, 12, true, "ИНН", list[3], false);
            // Document series allows 1 to 10 characters and document number 1 to 25.
            this.ValidStringField(1, 10, false, "Серия документа", list[4], false);
            this.ValidStringField(1, 25, false, "Номер документа", list[5], false);

            T_Message message;
            // Both branches fill the same six strings and birthday; they differ only in how the
            // optional document date is handled.
            if (dateSpecified)
            {
                message = new T_Message
                {
                    Item = new T_Q04
                    {
                        QueryParameters = new T_Q04QueryParameters
                        {
                            LAST_NAME = list[0],
                            FIRST_NAME = list[1],
                            MIDDLE_NAME = list[2],
                            BIRTHDAY = birthday,
                            INN = list[3],
                            DOCUMENT_SERIES = list[4],
                            DOCUMENT_NUMBER = list[5]
                        }
                    }
                };
                // With dateSpecified true but date null, no date is copied and the Specified flag
                // is not touched here, so the query goes out without a document date.
                if (date != null)
                {
                    (message.Item as T_Q04).QueryParameters.DOCUMENT_DATESpecified = true;
                    (message.Item as T_Q04).QueryParameters.DOCUMENT_DATE = date.Value;
                }
            }
            else
            {
                // In this branch dateSpecified is false, so assigning it sets
                // DOCUMENT_DATESpecified to false and any value in date is ignored; for example
                // date = 01.02.2020 with dateSpecified false sends no document date.
                message = new T_Message
                {
                    Item = new T_Q04
                    {
                        QueryParameters = new T_Q04QueryParameters
                        {
                            LAST_NAME = list[0],
                            FIRST_NAME = list[1],
                            MIDDLE_NAME = list[2],
                            BIRTHDAY = birthday,
                            INN = list[3],
                            DOCUMENT_SERIES = list[4],
                            DOCUMENT_NUMBER = list[5],
                            DOCUMENT_DATESpecified = dateSpecified
                        }
                    }
                };
            }

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Builds a T_Q05 query for a natural person from list[0] as name, list[1] as series and
        /// list[2] as number plus birthday. Only sortField feeds CreateResponseControl, so a null
        /// or empty sortField sends no ResponseControl.
        /// </summary>
        public string AddQueryPhyPerson(List<string> list, DateTime birthday, string sortField)
        {
            // Person name allows 1 to 255 characters; the series and number checks below are fixed
            // at 2 and 6 characters.
            this.ValidStringField(1, 255, false, "Наименование лица", list[0], false);
            this.ValidStringField(null, 2, true, "Серия УТМ", list[1], false);
            this.ValidStringField(null, 6, true, "Номер УТМ", list[2], false);

            // Items order name, birthday, list[2], list[1] mirrors PERSON_NAME, BIRTHDAY,
            // UTMPASSPORT_NUMBER, UTMPASSPORT_SERIES: number precedes series in the element list,
            // so the list indexes appear swapped relative to their validation order. Birthday is
            // boxed as a DateTime.
            var message = new T_Message
            {
                Item = new T_Q05
                {
                    ResponseControl = this.CreateResponseControl(null, sortField),
                    QueryParameters = new T_Q05QueryParameters
                    {
                        ItemsElementName = new[]
                                                   {
                                                       ItemsChoiceType.PERSON_NAME,
                                                       ItemsChoiceType.BIRTHDAY,
                                                       ItemsChoiceType.UTMPASSPORT_NUMBER,
                                                       ItemsChoiceType.UTMPASSPORT_SERIES
                                                   },
                        Items = new object[] { list[0], birthday, list[2], list[1] }
                    }
                }
            };

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Builds a T_Q05 query for a legal entity, reusing the query type of AddQueryPhyPerson
        /// with another set of choice elements: OGRN, INN, KPP and organization name from list[0]
        /// to list[3] in that order, with sortField feeding CreateResponseControl.
        /// </summary>
        public string AddQueryJurPerson(List<string> list, string sortField)
        {
            // OGRN, INN and KPP are fixed at 13, 10 and 9 characters, so "1234567890" passes as
            // INN here but would throw in AddQueryPerson, which wants 12. The organization name
            // takes 1 to 255 characters.
            this.ValidStringField(null, 13, true, "ОГРН", list[0], false);
            this.ValidStringField(null, 10, true, "ИНН", list[1], false);
            this.ValidStringField(null, 9, true, "КПП", list[2], false);
            this.ValidStringField(1, 255, false, "ОРГ", list[3], false);

            // The four enum values and the four list entries are in the same order, so each Items
            // entry is written under the element its index names.
            var message = new T_Message
            {
                Item = new T_Q05
                {
                    ResponseControl = this.CreateResponseControl(null, sortField),
                    QueryParameters = new T_Q05QueryParameters
                    {
                        ItemsElementName = new[]
                                                   {
                                                       ItemsChoiceType.OGRN,
                                                       ItemsChoiceType.INN,
                                                       ItemsChoiceType.KPP,
                                                       ItemsChoiceType.ORG_NAME
                                                   },
                        Items = new object[] { list[0], list[1], list[2], list[3] }
                    }
                }
            };

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Builds a T_Q06 special product query from list[0] series, list[1] number, list[2] type
        /// and list[3] region code, so the list must hold at least four entries. Series, number and
        /// region are length-checked; the type is copied into PRODUCT_TYPE as given.
        /// </summary>
        public string AddQuerySpecialProducts(List<string> list)
        {
            // Series is a range check of 1 to 2 characters, so both "A" and "AB" pass.
            this.ValidStringField(1, 2, false, "Серия", list[0], false);
            // Number is a range check of 4 to 6 characters: "1234" and "123456" pass, "123" and
            // "1234567" throw.
            this.ValidStringField(4, 6, false, "Номер", list[1], false);
            // Region code is fixed at 2 characters and is read from list[3], skipping the type at
            // list[2].
            this.ValidStringField(null, 2, true, "Код региона", list[3], false);

            var message = new T_Message
            {
                Item = new T_Q06
                {
                    QueryParameters = new T_Q06QueryParameters
                    {
                        PRODUCT_SERIES = list[0],
                        PRODUCT_NUMBER = list[1],
                        PRODUCT_TYPE = list[2],
                        PRODUCT_REGION_CODE = list[3]
                    }
                }
            };

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Builds a T_Q07 period query. END_DATE is always set; START_DATE is written only when
        /// startDate has a value, because START_DATESpecified tells XmlSerializer whether to emit
        /// it. The same two-branch shape repeats in AddWrittenOffSpecDoc, AddInvalidDocuments,
        /// AddIssuedPSM and AddRecyclingTax with T_Q08, T_Q09, T_Q12 and T_Q13.
        /// </summary>
        public string AddRegistrationLimit(DateTime? startDate, DateTime endDate)
        {
            T_Message message;
            if (startDate != null)
            {
                // With a start date, both dates are sent and the flag is set so the start date is
                // not dropped during serialization.
                message = new T_Message
                {
                    Item = new T_Q07
                    {
                        QueryParameters = new T_Q07QueryParameters
                        {
                            START_DATESpecified = true,
                            START_DATE = startDate.Value,
                            END_DATE = endDate
                        }
                    }
                };
            }
            else
            {
                // Without a start date, the query carries only the end date; START_DATESpecified
                // is set to false explicitly rather than left to its initial value.
                message = new T_Message
                {
                    Item = new T_Q07
                    {
                        QueryParameters = new T_Q07QueryParameters
                        {
                            START_DATESpecified = false,
                            END_DATE = endDate
                        }
                    }
                };
            }

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Builds a T_Q08 period query: a null startDate yields a message with END_DATE only,
        /// otherwise both dates are sent with START_DATESpecified set to true.
        /// </summary>
        public string AddWrittenOffSpecDoc(DateTime? startDate, DateTime endDate)
        {
            T_Message message;
            if (startDate != null)
            {
                message = new T_Message
                {
                    Item = new T_Q08
                    {
                        QueryParameters = new T_Q08QueryParameters
                        {
                            START_DATESpecified = true,
                            START_DATE = startDate.Value,
                            END_DATE = endDate
                        }
                    }
                };
            }
            else
            {
                // Open-start case: only END_DATE travels, so the period has no lower bound in the
                // query.
                message = new T_Message
                {
                    Item = new T_Q08
                    {
                        QueryParameters = new T_Q08QueryParameters
                        {
                            START_DATESpecified = false,
                            END_DATE = endDate
                        }
                    }
                };
            }

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Builds a T_Q09 period query with the same optional start and required end date as the
        /// other period queries.
        /// </summary>
        public string AddInvalidDocuments(DateTime? startDate, DateTime endDate)
        {
            T_Message message;
            if (startDate != null)
            {
                message = new T_Message
                {
                    Item = new T_Q09
                    {
                        QueryParameters = new T_Q09QueryParameters
                        {
                            START_DATESpecified = true,
                            START_DATE = startDate.Value,
                            END_DATE = endDate
                        }
                    }
                };
            }
            else
            {
                // Open-start case for T_Q09: START_DATESpecified false keeps START_DATE out of the
                // XML.
                message = new T_Message
                {
                    Item = new T_Q09
                    {
                        QueryParameters = new T_Q09QueryParameters
                        {
                            START_DATESpecified = false,
                            END_DATE = endDate
                        }
                    }
                };
            }

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Wraps a single claim number in a T_Q10 query; there is no validation because the value
        /// is an int, and 0 or negative numbers are sent as they are.
        /// </summary>
        public string AddStatusClaim(int number)
        {
            var message = new T_Message
            {
                Item = new T_Q10
                {
                    QueryParameters = new T_Q10QueryParameters { CLAIM_NUMBER = number }
                }
            };

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Wraps a dictionary name in a T_Q11 query without any length check, so the name is placed
        /// in the message exactly as passed.
        /// </summary>
        public string AddDictionary(string name)
        {
            var message = new T_Message
            {
                Item = new T_Q11
                {
                    QueryParameters = new T_Q11QueryParameters { DICTIONARY_NAME = name }
                }
            };

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Builds a T_Q12 period query; startDate null sends END_DATE only, otherwise both dates
        /// with START_DATESpecified true.
        /// </summary>
        public string AddIssuedPSM(DateTime? startDate, DateTime endDate)
        {
            T_Message message;
            if (startDate != null)
            {
                message = new T_Message
                {
                    Item = new T_Q12
                    {
                        QueryParameters = new T_Q12QueryParameters
                        {
                            START_DATESpecified = true,
                            START_DATE = startDate.Value,
                            END_DATE = endDate
                        }
                    }
                };
            }
            else
            {
                // Open-start case for T_Q12, identical in shape to the other period queries.
                message = new T_Message
                {
                    Item = new T_Q12
                    {
                        QueryParameters = new T_Q12QueryParameters
                        {
                            START_DATESpecified = false,
                            END_DATE = endDate
                        }
                    }
                };
            }

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Builds a T_Q13 period query with the same optional start date handling as the other
        /// period queries.
        /// </summary>
        public string AddRecyclingTax(DateTime? startDate, DateTime endDate)
        {
            T_Message message;
            if (startDate != null)
            {
                message = new T_Message
                {
                    Item = new T_Q13
                    {
                        QueryParameters = new T_Q13QueryParameters
                        {
                            START_DATESpecified = true,
                            START_DATE = startDate.Value,
                            END_DATE = endDate
                        }
                    }
                };
            }
            else
            {
                // Open-start case for T_Q13: only the end date is serialized.
                message = new T_Message
                {
                    Item = new T_Q13
                    {
                        QueryParameters = new T_Q13QueryParameters
                        {
                            START_DATESpecified = false,
                            END_DATE = endDate
                        }
                    }
                };
            }

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Builds a T_D01 message that reports one deleted record, identified by its regional and
        /// additional document numbers and region, with the deletion date and cause. numRegion is
        /// turned into a two-character code by left-padding with '0', and the same padded text is
        /// both validated and sent.
        /// </summary>
        public string DeletedRecords(string numDocRegional, string numDocAdditional, int numRegion, DateTime deletionDate, string deletionCause)
        {
            // Regional document number takes 1 to 20 characters and the additional number 1 to 50.
            this.ValidStringField(1, 20, false, "Региональный номер документа", numDocRegional, false);
            this.ValidStringField(1, 50, false, "Дополнительный номер документа", numDocAdditional, false);
            // Padding happens before the fixed-length check: 5 becomes "05" and passes, 77 stays
            // "77", while 123 stays "123" and throws because it is not 2 characters long.
            this.ValidStringField(null, 2, true, "Код региона", numRegion.ToString().PadLeft(2, '0'), false);
            // Deletion cause takes up to 255 characters; an empty cause passes unchecked.
            this.ValidStringField(1, 255, false, "Причина удаления", deletionCause, false);

            // NUM_REGION is padded again inside the message with the same rule, so the sent code
            // always equals the one that passed validation.
            var message = new T_Message
            {
                Item = new T_D01
                {
                    Body = new T_D01Body
                    {
                        DeletedObject = new T_D01BodyDeletedObject
                        {
                            NUM_DOC_REGIONAL = numDocRegional,
                            NUM_DOC_ADDITIONAL = numDocAdditional,
                            NUM_REGION = numRegion.ToString().PadLeft(2, '0'),
                            DELETION_DATE = deletionDate,
                            DELETION_CAUSE = deletionCause
                        }
                    }
                }
            };

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Builds a T_D03 claim that adds a vehicle to the registry of machinery with registration
        /// restrictions. It validates claim and vehicle fields, derives one factory number from
        /// WorkNumber and VehicleVin, fills the claim content, adds passport and certificate dates
        /// only when they exist, and attaches every photocopy through CreateClaimAttachment.
        /// VehicleProductionYear and ClaimLossDate are read with .Value, so either being null ends
        /// in InvalidOperationException.
        /// </summary>
        public string USMTCarRestrictionAboutRegistration(USMTCarRestrictionAboutRegistration item, List<Photocopy> list)
        {
            // Claim header checks: agency name 1 to 255 characters, operator name 1 to 50, agency
            // region fixed at 2, comment up to 255. The same four checks open every claim builder
            // that follows.
            this.ValidStringField(1, 255, false, "Наименование органа гостехнадзора внесшего заявку о включении данных в реестр", item.ClaimAgency);
            this.ValidStringField(1, 50, false, "ФИО оператора информационной системы", item.ClaimAgencyOperator);
            this.ValidStringField(null, 2, true, "Код региона органа гостехнадзора внесшего заявку о включении данных в реестр", item.ClaimAgencyRegionCode);
            this.ValidStringField(null, 255, false, "Примечание к заявке о включении данных в реестр", item.ClaimComment);
            // Vehicle type and its dictionary value take up to 255 characters each, model up to
            // 100, engine model and color up to 50.
            this.ValidStringField(1, 255, false, "Наименование машины", item.VehicleType);
            this.ValidStringField(1, 255, false, "Наименование машины. Справочное.", item.VehicleTypeDictionary);
            this.ValidStringField(1, 100, false, "Марка машины", item.VehicleModel);
            this.ValidStringField(null, 50, false, "Марка двигателя", item.VehicleEngineModel);
            // The year is checked as text: 2015 gives "2015" and passes, 999 gives "999" and
            // throws. A null year gives an empty string, which the validator skips, so the failure
            // only appears at the later .Value call.
            this.ValidStringField(null, 4, true, "Год выпуска", item.VehicleProductionYear.ToString());
            this.ValidStringField(null, 50, false, "Цвет", item.VehicleColor);
            // Factory number merge: both present gives WorkNumber + "/" + VehicleVin, so "1234"
            // and "X9ABC" become "1234/X9ABC"; only one present gives that one; neither gives
            // null. The merged value, not each part, is limited to 255 characters and sent as
            // VEHICLE_VIN.
            string fnumber = !string.IsNullOrEmpty(item.WorkNumber) && !string.IsNullOrEmpty(item.VehicleVin)
                             ? item.WorkNumber + "/" + item.VehicleVin
                             : (string.IsNullOrEmpty(item.WorkNumber) && !string.IsNullOrEmpty(item.VehicleVin)
                                    ? item.VehicleVin
                                    : (!string.IsNullOrEmpty(item.WorkNumber) && string.IsNullOrEmpty(item.VehicleVin)
                                           ? item.WorkNumber
                                           : null));
            // Validating the merged number means two parts that each fit can still fail together
            // when their combined length plus the slash exceeds 255.
            this.ValidStringField(null, 255, false, "Заводской номер машины (рамы) или VIN", fnumber);
            // Engine, gearbox, front axle and rear axle numbers are each limited to 40 characters
            // and may be empty.
            this.ValidStringField(null, 40, false, "Заводской номер двигателя", item.VehicleEngineNumber);
            this.ValidStringField(null, 40, false, "Заводской номер КПП", item.VehicleGearboxNumber);
            this.ValidStringField(null, 40, false, "Заводской номер переднего моста", item.VehicleFrontAxleNumber);
            this.ValidStringField(null, 40, false, "Заводской номер заднего моста", item.VehicleRearAxleNumber);
            // The passport state symbol passes true as the last argument; with max given, that
            // branch still requires exactly 2 characters for any non-empty value, the same as the
            // default branch.
            this.ValidStringField(null, 2, true, "Символ государственной принадлежности бланка", item.PassportStateSymbol, true);
            // Passport series may be empty or up to 20 characters; the number has a minimum of 1,
            // which like every minimum here only applies to non-empty text.
            this.ValidStringField(null, 20, false, "Серия ПСМ", item.PassportSeries);
            this.ValidStringField(1, 20, false, "Номер ПСМ", item.PassportNumber);
            this.ValidStringField(null, 255, false, "Организация выдавшая ПСМ", item.PassportAgency);
            this.ValidStringField(null, 255, false, "Особые отметки ПСМ", item.PassportNotes);
            // Certificate series and number follow the passport pattern: up to 20 characters each,
            // issuing agency up to 255.
            this.ValidStringField(null, 20, false, "Серия СОР", item.CertificateSeries);
            this.ValidStringField(1, 20, false, "Номер СОР", item.CertificateNumber);
            this.ValidStringField(null, 255, false, "Организация выдавшая СОР", item.CertificateAgency);
            // Plate series and number take up to 20 characters; the plate region below is fixed at
            // 2.
            this.ValidStringField(null, 20, false, "Серия ГРЗ", item.StatePlateSeries);
            this.ValidStringField(1, 20, false, "Номер ГРЗ", item.StatePlateNumber);
            this.ValidStringField(null, 2, true, "Код региона ГРЗ", item.StatePlateRegionCode, true);

            // Claim content is assembled first so the optional passport and certificate dates can
            // be switched on afterwards on the nested objects it creates.
            var body = new T_D03BodyClaimAddingClaimContent
            {
                VEHICLE_COLOR = item.VehicleColor,
                VEHICLE_ENGINE_MODEL = item.VehicleEngineModel,
                VEHICLE_MODEL = item.VehicleModel,
                VEHICLE_PRODUCTION_YEAR = item.VehicleProductionYear.Value,
                VEHICLE_TYPE = item.VehicleType,
                VEHICLE_TYPE_DICTIONARY = item.VehicleTypeDictionary,
                FactoryNumber = new T_FactoryNumber
                {
                    VEHICLE_ENGINE_NUMBER = item.VehicleEngineNumber,
                    VEHICLE_FRONT_AXLE_NUMBER = item.VehicleFrontAxleNumber,
                    VEHICLE_GEARBOX_NUMBER = item.VehicleGearboxNumber,
                    VEHICLE_REAR_AXLE_NUMBER = item.VehicleRearAxleNumber,
                    VEHICLE_VIN = fnumber
                },
                Passport = new T_D03BodyClaimAddingClaimContentPassport
                {
                    PASSPORT_AGENCY = item.PassportAgency,
                    PASSPORT_NOTES = item.PassportNotes,
                    PASSPORT_NUMBER = item.PassportNumber,
                    PASSPORT_SERIES = item.PassportSeries,
                    PASSPORT_STATE_SYMBOL = item.PassportStateSymbol
                },
                Certificate = new T_D03BodyClaimAddingClaimContentCertificate
                {
                    CERTIFICATE_AGENCY = item.CertificateAgency,
                    CERTIFICATE_NUMBER = item.CertificateNumber,
                    CERTIFICATE_SERIES = item.CertificateSeries
                },
                StatePlate = new T_D03BodyClaimAddingClaimContentStatePlate
                {
                    STATE_PLATE_NUMBER = item.StatePlateNumber,
                    STATE_PLATE_REGION_CODE = item.StatePlateRegionCode,
                    STATE_PLATE_SERIES = item.StatePlateSeries
                }
            };
            // PASSPORT_DATESpecified is set together with the date; leaving it false would make
            // XmlSerializer drop PASSPORT_DATE even with a value assigned.
            if (item.PassportDate != null)
            {
                body.Passport.PASSPORT_DATESpecified = true;
                body.Passport.PASSPORT_DATE = item.PassportDate.Value;
            }
            // Same pattern for the certificate issue date: the flag and the value are set only
            // when CertificateDate has a value.
            if (item.CertificateDate != null)
            {
                body.Certificate.CERTIFICATE_DATESpecified = true;
                body.Certificate.CERTIFICATE_DATE = item.CertificateDate.Value;
            }

            // Attachments are built in list order and passed on as an array, so an empty list
            // yields an empty array, while a null list makes the foreach throw
            // NullReferenceException.
            var attach = new List<T_ClaimAttachment>();
            foreach (var p in list)
            {
                // The marker "USMTCarRestrictionAboutRegistration" tells CreateClaimAttachment
                // which part of the stored path to keep as the attachment name, or becomes the
                // name itself when the path lacks it.
                attach.Add(CreateClaimAttachment(p, "USMTCarRestrictionAboutRegistration"));
            }

            // CLAIM_LOSS_DATE comes from ClaimLossDate.Value, so a claim without a loss date
            // cannot be built and throws InvalidOperationException at this point.
            var message = new T_Message
            {
                Item = new T_D03
                {
                    Body = new T_D03Body
                    {
                        ClaimAdding = new T_D03BodyClaimAdding
                        {
                            CLAIM_AGENCY = item.ClaimAgency,
                            CLAIM_AGENCY_OPERATOR = item.ClaimAgencyOperator,
                            CLAIM_AGENCY_REGION_CODE = item.ClaimAgencyRegionCode,
                            CLAIM_COMMENT = item.ClaimComment,
                            CLAIM_LOSS_DATE = item.ClaimLossDate.Value,
                            ClaimContent = body,
                            ClaimAttachment = attach.ToArray()
                        }
                    }
                }
            };

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Builds one attachment from a photocopy. The file name is the tail of p.Path starting at
        /// the first occurrence of the marker usmt; with no path or no marker in it, the name is
        /// the marker plus the lower-cased type as an extension, or the bare marker when Type is
        /// null. The image bytes are attached as they are.
        /// </summary>
        private static T_ClaimAttachment CreateClaimAttachment(Photocopy p, string usmt)
        {
            var claimAttachment = new T_ClaimAttachment();
            // Example: with usmt "USMTUnavailableDocument", the path
            // "scans/USMTUnavailableDocument/17.jpg" yields "USMTUnavailableDocument/17.jpg",
            // while a null path with Type "JPG" yields "USMTUnavailableDocument.jpg".
            if (p.Path == null || p.Path.IndexOf(usmt) < 0)
            {
                claimAttachment.CLAIM_ATTACHMENT_FILENAME = usmt + (p.Type == null ? string.Empty : "." + p.Type.ToLower());
            }
            else
            {
                // The index is searched again rather than reused from the condition; Substring
                // from i with length Length - i keeps everything from the marker to the end of the
                // path.
                int i = p.Path.IndexOf(usmt);
                claimAttachment.CLAIM_ATTACHMENT_FILENAME = p.Path.Substring(i, p.Path.Length - i);
            }

            // The image bytes are referenced, not checked, so a null Image gives an attachment
            // without content.
            claimAttachment.CLAIM_ATTACHMENT_CONTENT = p.Image;
            return claimAttachment;
        }

        /// <summary>
        /// Builds a T_D04 claim for written-off or stolen blank special products, described by
        /// product type, state symbol, series, region code and a start and end blank number.
        /// </summary>
        public string USMTWrittenOrStealingSpecialDocument(USMTWrittenOrStealingSpecialDocument item, List<Photocopy> list)
        {
            this.ValidStringField(1, 255, false, "Наименование органа гостехнадзора внесшего заявку о включении данных в реестр", item.ClaimAgency);
            this.ValidStringField(1, 50, false, "ФИО оператора информационной системы", item.ClaimAgencyOperator);
            this.ValidStringField(null, 2, true, "Код региона органа гостехнадзора внесшего заявку о включении данных в реестр", item.ClaimAgencyRegionCode);
            this.ValidStringField(null, 255, false, "Примечание к заявке о включении данных в реестр", item.ClaimComment);
            // Product type takes 1 to 150 characters; state symbol and region code are fixed at 2;
            // series up to 6; start and end numbers 1 to 20 characters each.
            this.ValidStringField(1, 150, false, "Наименование вида спецпродукции бланка", item.BlankSpecialProductType);
            this.ValidStringField(null, 2, true, "Символ государственной принадлежности документа", item.BlankStateSymbol, true);
            this.ValidStringField(null, 6, false, "Серия бланка", item.BlankSeries);
            this.ValidStringField(1, 20, false, "Начальный номер бланка", item.BlankNumberStart);
            this.ValidStringField(1, 20, false, "Конечный номер бланка", item.BlankNumberEnd);
            this.ValidStringField(null, 2, true, "Код региона бланка (ГРЗ)", item.BlankRegionCode, true);

            var attach = new List<T_ClaimAttachment>();
            foreach (var p in list)
            {
                // Unlike the other claim builders, this one refuses photocopies without a path:
                // the first such entry throws and no message is returned, even if earlier entries
                // were already converted.
                if (string.IsNullOrEmpty(p.Path))
                {
                    throw new Exception("Не заполнен путь сохранения фотокопии.");
                }
                // Since every path here is non-empty, the attachment name falls back to the marker
                // only when the path does not contain "USMTWrittenOrStealingSpecialDocument".
                attach.Add(CreateClaimAttachment(p, "USMTWrittenOrStealingSpecialDocument"));
            }

            // The claim content holds only the blank description; photocopies travel in
            // ClaimAttachment beside it.
            var message = new T_Message
            {
                Item = new T_D04
                {
                    Body = new T_D04Body
                    {
                        ClaimAdding = new T_D04BodyClaimAdding
                        {
                            CLAIM_AGENCY = item.ClaimAgency,
                            CLAIM_AGENCY_OPERATOR = item.ClaimAgencyOperator,
                            CLAIM_AGENCY_REGION_CODE = item.ClaimAgencyRegionCode,
                            CLAIM_COMMENT = item.ClaimComment,
                            CLAIM_LOSS_DATE = item.ClaimLossDate.Value,
                            ClaimContent = new T_D04BodyClaimAddingClaimContent
                            {
                                BLANK_NUMBER_END = item.BlankNumberEnd,
                                BLANK_NUMBER_START = item.BlankNumberStart,
                                BLANK_REGION_CODE = item.BlankRegionCode,
                                BLANK_SERIES = item.BlankSeries,
                                BLANK_SPECIAL_PRODUCT_TYPE = item.BlankSpecialProductType,
                                BLANK_STATE_SYMBOL = item.BlankStateSymbol
                            },
                            ClaimAttachment = attach.ToArray()
                        }
                    }
                }
            };

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Builds a T_D05 claim for an invalid document. Content is filled property by property so
        /// DOCUMENT_DATE can be switched on only when DocumentDate has a value.
        /// </summary>
        public string UnavailableDocument(USMTUnavailableDocuments item, List<Photocopy> list)
        {
            this.ValidStringField(1, 255, false, "Наименование органа гостехнадзора внесшего заявку о включении данных в реестр", item.ClaimAgency);
            this.ValidStringField(1, 50, false, "ФИО оператора информационной системы", item.ClaimAgencyOperator);
            this.ValidStringField(null, 2, true, "Код региона органа гостехнадзора внесшего заявку о включении данных в реестр", item.ClaimAgencyRegionCode);
            this.ValidStringField(null, 255, false, "Примечание к заявке о включении данных в реестр", item.ClaimComment);
            // Special product type takes 1 to 150 characters, state symbol and region are fixed at
            // 2, series up to 6, number 1 to 20, agency and notes up to 255.
            this.ValidStringField(1, 150, false, "Наименование вида спецпродукции документа", item.DocumentSpecialProductType);
            this.ValidStringField(null, 2, true, "Символ государственной принадлежности документа", item.DocumentStateSymbol, true);
            this.ValidStringField(null, 6, false, "Серия документа", item.DocumentSeries);
            this.ValidStringField(1, 20, false, "Номер документа", item.DocumentNumber);
            this.ValidStringField(null, 2, true, "Код региона документа (ГРЗ)", item.DocumentRegionCode, true);
            this.ValidStringField(null, 255, false, "Организация выдавшая документ", item.DocumentAgency);
            this.ValidStringField(null, 255, false, "Особые отметки документа", item.DocumentNotes);

            var body = new T_D05BodyClaimAddingClaimContent();
            body.DOCUMENT_AGENCY = item.DocumentAgency;
            body.DOCUMENT_NOTES = item.DocumentNotes;
            body.DOCUMENT_NUMBER = item.DocumentNumber;
            body.DOCUMENT_REGION_CODE = item.DocumentRegionCode;
            body.DOCUMENT_SERIES = item.DocumentSeries;
            body.DOCUMENT_SPECIAL_PRODUCT_TYPE = item.DocumentSpecialProductType;
            body.DOCUMENT_STATE_SYMBOL = item.DocumentStateSymbol;
            // The Specified flag and the date are set together, so a document without a date is
            // sent with no DOCUMENT_DATE element at all.
            if (item.DocumentDate != null)
            {
                body.DOCUMENT_DATESpecified = true;
                body.DOCUMENT_DATE = item.DocumentDate.Value;
            }

            var attach = new List<T_ClaimAttachment>();
            foreach (var p in list)
            {
                // Marker "USMTUnavailableDocument" selects the part of each photocopy path kept as
                // its attachment name.
                attach.Add(CreateClaimAttachment(p, "USMTUnavailableDocument"));
            }

            // ClaimLossDate is read with .Value, so a null loss date throws
            // InvalidOperationException before serialization.
            var message = new T_Message
            {
                Item = new T_D05
                {
                    Body = new T_D05Body
                    {
                        ClaimAdding = new T_D05BodyClaimAdding
                        {
                            CLAIM_AGENCY = item.ClaimAgency,
                            CLAIM_AGENCY_OPERATOR = item.ClaimAgencyOperator,
                            CLAIM_AGENCY_REGION_CODE = item.ClaimAgencyRegionCode,
                            CLAIM_COMMENT = item.ClaimComment,
                            CLAIM_LOSS_DATE = item.ClaimLossDate.Value,
                            ClaimContent = body,
                            ClaimAttachment = attach.ToArray()
                        }
                    }
                }
            };

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Builds a T_D06 change claim that takes a vehicle record out of the
        /// restricted-registration registry. It identifies the earlier claim by ClaimNumber and
        /// records who found the item and when; ClaimFoundDate and ClaimNumber are read with .Value
        /// and throw when null.
        /// </summary>
        public string ExcludeUSMTCarRestrictionAboutRegistration(USMTExcludeDateFromTheRegistry item, List<Photocopy> list)
        {
            this.ValidStringField(1, 255, false, "Наименование органа гостехнадзора внесшего заявку о включении данных в реестр", item.ClaimAgency);
            this.ValidStringField(1, 50, false, "ФИО оператора информационной системы", item.ClaimAgencyOperator);
            this.ValidStringField(null, 2, true, "Код региона органа гостехнадзора внесшего заявку о включении данных в реестр", item.ClaimAgencyRegionCode);
            this.ValidStringField(null, 255, false, "Примечание к заявке о включении данных в реестр", item.ClaimComment);
            // Finder name takes 1 to 255 characters and status 1 to 25; as elsewhere, empty values
            // pass unchecked.
            this.ValidStringField(1, 255, false, "Наименование органа, кто нашел", item.ClaimFoundWhom);
            this.ValidStringField(1, 25, false, "Статус (причина исключения данных из реестра)", item.ClaimStatus);

            var attach = new List<T_ClaimAttachment>();
            foreach (var p in list)
            {
                // Marker "USMTExcludeCarRestrictionAboutRegistration" differs from the one used
                // when the claim was added, so attachment names for the two claim kinds are
                // derived independently.
                attach.Add(CreateClaimAttachment(p, "USMTExcludeCarRestrictionAboutRegistration"));
            }

            // A change claim has no ClaimContent block here; the registry entry is identified only
            // by CLAIM_NUMBER.
            var message = new T_Message
            {
                Item = new T_D06
                {
                    Body = new T_D06Body
                    {
                        ClaimChanging = new T_D06BodyClaimChanging
                        {
                            CLAIM_AGENCY = item.ClaimAgency,
                            CLAIM_AGENCY_OPERATOR = item.ClaimAgencyOperator,
                            CLAIM_AGENCY_REGION_CODE = item.ClaimAgencyRegionCode,
                            CLAIM_COMMENT = item.ClaimComment,
                            CLAIM_FOUND_DATE = item.ClaimFoundDate.Value,
                            CLAIM_FOUND_WHOM = item.ClaimFoundWhom,
                            CLAIM_NUMBER = item.ClaimNumber.Value,
                            CLAIM_STATUS = item.ClaimStatus,
                            ClaimAttachment = attach.ToArray()
                        }
                    }
                }
            };

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Builds a T_D07 change claim for blank special products; besides the common exclusion
        /// fields it carries the start and end blank numbers in a ClaimContent block.
        /// </summary>
        public string ExcludeUSMTWrittenOrStealingSpecialDocument(USMTExcludeDateFromTheRegistry item, List<Photocopy> list)
        {
            this.ValidStringField(1, 255, false, "Наименование органа гостехнадзора внесшего заявку о включении данных в реестр", item.ClaimAgency);
            this.ValidStringField(1, 50, false, "ФИО оператора информационной системы", item.ClaimAgencyOperator);
            this.ValidStringField(null, 2, true, "Код региона органа гостехнадзора внесшего заявку о включении данных в реестр", item.ClaimAgencyRegionCode);
            this.ValidStringField(null, 255, false, "Примечание к заявке о включении данных в реестр", item.ClaimComment);
            this.ValidStringField(1, 255, false, "Наименование органа, кто нашел", item.ClaimFoundWhom);
            this.ValidStringField(1, 25, false, "Статус (причина исключения данных из реестра)", item.ClaimStatus);
            // Start and end blank numbers take 1 to 20 characters each, matching the limits used
            // when such blanks are added.
            this.ValidStringField(1, 20, false, "Начальный номер бланка", item.BlankNumberStart);
            this.ValidStringField(1, 20, false, "Конечный номер бланка", item.BlankNumberEnd);

            var attach = new List<T_ClaimAttachment>();
            foreach (var p in list)
            {
                // Marker "USMTExcludeWrittenOrStealingSpecialDocument" names attachments for this
                // claim kind; paths may be empty here, unlike when the blanks were added.
                attach.Add(CreateClaimAttachment(p, "USMTExcludeWrittenOrStealingSpecialDocument"));
            }

            var message = new T_Message
            {
                Item = new T_D07
                {
                    Body = new T_D07Body
                    {
                        ClaimChanging = new T_D07BodyClaimChanging
                        {
                            CLAIM_AGENCY = item.ClaimAgency,
                            CLAIM_AGENCY_OPERATOR = item.ClaimAgencyOperator,
                            CLAIM_AGENCY_REGION_CODE = item.ClaimAgencyRegionCode,
                            CLAIM_COMMENT = item.ClaimComment,
                            CLAIM_FOUND_DATE = item.ClaimFoundDate.Value,
                            CLAIM_FOUND_WHOM = item.ClaimFoundWhom,
                            CLAIM_NUMBER = item.ClaimNumber.Value,
                            CLAIM_STATUS = item.ClaimStatus,
                            ClaimContent = new T_D07BodyClaimChangingClaimContent
                            {
                                BLANK_NUMBER_END = item.BlankNumberEnd,
                                BLANK_NUMBER_START = item.BlankNumberStart,
                            },
                            ClaimAttachment = attach.ToArray()
                        }
                    }
                }
            };

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        /// <summary>
        /// Builds a T_D08 change claim for an invalid document, carrying only the common exclusion
        /// fields and attachments.
        /// </summary>
        public string ExcludeUSMTUnavailableDocument(USMTExcludeDateFromTheRegistry item, List<Photocopy> list)
        {
            this.ValidStringField(1, 255, false, "Наименование органа гостехнадзора внесшего заявку о включении данных в реестр", item.ClaimAgency);
            this.ValidStringField(1, 50, false, "ФИО оператора информационной системы", item.ClaimAgencyOperator);
            this.ValidStringField(null, 2, true, "Код региона органа гостехнадзора внесшего заявку о включении данных в реестр", item.ClaimAgencyRegionCode);
            this.ValidStringField(null, 255, false, "Примечание к заявке о включении данных в реестр", item.ClaimComment);
            this.ValidStringField(1, 255, false, "Наименование органа, кто нашел", item.ClaimFoundWhom);
            this.ValidStringField(1, 25, false, "Статус (причина исключения данных из реестра)", item.ClaimStatus);

            var attach = new List<T_ClaimAttachment>();
            foreach (var p in list)
            {
                // Marker "USMTExcludeUnavailableDocument" is used for attachment names of this
                // claim kind.
                attach.Add(CreateClaimAttachment(p, "USMTExcludeUnavailableDocument"));
            }

            // ClaimFoundDate and ClaimNumber are read with .Value; a null in either throws
            // InvalidOperationException before the message is built.
            var message = new T_Message
            {
                Item = new T_D08
                {
                    Body = new T_D08Body
                    {
                        ClaimChanging = new T_D08BodyClaimChanging
                        {
                            CLAIM_AGENCY = item.ClaimAgency,
                            CLAIM_AGENCY_OPERATOR = item.ClaimAgencyOperator,
                            CLAIM_AGENCY_REGION_CODE = item.ClaimAgencyRegionCode,
                            CLAIM_COMMENT = item.ClaimComment,
                            CLAIM_FOUND_DATE = item.ClaimFoundDate.Value,
                            CLAIM_FOUND_WHOM = item.ClaimFoundWhom,
                            CLAIM_NUMBER = item.ClaimNumber.Value,
                            CLAIM_STATUS = item.ClaimStatus,
                            ClaimAttachment = attach.ToArray()
                        }
                    }
                }
            };

            var serializer = new XmlSerializer(typeof(T_Message));
            var sw = new StringWriter();
            serializer.Serialize(sw, message);
            string w = sw.ToString();
            return w.Substring(w.IndexOf("<Message"));
        }

        #endregion

        #region методы для отправки

        /// <summary>
        /// Returns a ResponseControl only when there is something to put in it: block names, a sort
        /// field, or both; with neither it returns null so the query has no control element. For
        /// example (null, "") gives null, (["A"], null) gives BlockName only, and (null, "NAME")
        /// gives SortField only. An empty blockName array still counts as given because only null
        /// is tested.
        /// </summary>
        public ResponseControl CreateResponseControl(string[] blockName, string sortField)
        {
            ResponseControl responseControl = null;

            // The combined case is tested first; the later branches handle each part alone, so
            // their order decides which properties are set.
            if (blockName != null && !string.IsNullOrEmpty(sortField))
            {
                responseControl = new ResponseControl { BlockName = blockName, SortField = sortField };
            }
            else if (blockName != null)
            {
                responseControl = new ResponseControl { BlockName = blockName };
            }
            else if (!string.IsNullOrEmpty(sortField))
            {
                responseControl = new ResponseControl { SortField = sortField };
            }

            return responseControl;
        }

        #endregion

        #region методы работы с ответом

        /// <summary>
        /// Deserializes a whole reply into T_Message and returns its Item, whose runtime type tells
        /// which reply it is. Malformed or unexpected XML makes Deserialize throw
        /// InvalidOperationException, which reaches the caller unchanged.
        /// </summary>
        public object GetMessageForResultXML(string resultXml)
        {
            var xmlSerializer = new XmlSerializer(typeof(T_Message));
            var sr = new StringReader(resultXml);
            var message = (T_Message)xmlSerializer.Deserialize(sr);
            return message.Item;
        }

        /// <summary>
        /// Turns a reply into a long text, returned, and a short text in resultShortText. result3
        /// holds the acknowledgement phrase, result2 the formatted errors, result4 the long body
        /// and result1 the short body; each reply branch fills them from its Ack, Error and Body
        /// before a shared combining step.
        /// </summary>
        public string ResponseText(string resultXml, out string resultShortText)
        {
            string errorText = "Не удалось прочитать ответ на запрос или информационное сообщение из МСХ. Возможно допущены ошибки в ответе";
            resultShortText = string.Empty;
            string result1 = string.Empty;
            string result2 = string.Empty;
            string result3 = string.Empty;
            string result4 = string.Empty;
            // isAK1 marks a bare acknowledgement, which has no body, so its texts are finished
            // inside its own branch and skip the combining step below.
            bool isAK1 = false;

            object xmlObject = this.GetMessageForResultXML(resultXml);
            // Branches are tried in order by runtime type; an item of any type not listed reaches
            // the final else and throws ApplicationException with errorText.
            if (xmlObject is T_AK1)
            {
                isAK1 = true;
                T_AK1 ak1 = (T_AK1)xmlObject;
                result3 = this.GetResultByNumberAck(ak1.Ack);
                result2 = this.ResultTextError(ak1.Error);
                // For an acknowledgement both texts equal the ack phrase plus, when errors exist,
                // a new line and the error blocks; Ack.Error with one error gives "Ошибка при
                // обработке сообщения" followed by that block.
                result4 = string.Format("{0}{1}", result3, (string.IsNullOrEmpty(result2) ? string.Empty : Environment.NewLine + result2));
                resultShortText = string.Format("{0}{1}", result3, (string.IsNullOrEmpty(result2) ? string.Empty : Environment.NewLine + result2));
            }
            else if (xmlObject is T_R01)
            {
                T_R01 r = (T_R01)xmlObject;
                result3 = this.GetResultByNumberAck(r.Ack);
                result2 = this.ResultTextError(r.Error);
                // Each Rxx formatter returns the long body and fills result1 with its short form
                // through the out parameter.
                result4 = this.ResultTextR01(r.Body, out result1);
            }
            else if (xmlObject is T_R02)
            {
                T_R02 r = (T_R02)xmlObject;
                result3 = this.GetResultByNumberAck(r.Ack);
                result2 = this.ResultTextError(r.Error);
                result4 = this.ResultTextR02(r.Body, out result1);
            }
            else if (xmlObject is T_R03)
            {
                T_R03 r = (T_R03)xmlObject;
                result3 = this.GetResultByNumberAck(r.Ack);
                result2 = this.ResultTextError(r.Error);
                // R03 carries inspection data, so an empty InspectionInformation yields empty
                // texts that the combining step replaces with "Данные отсутствуют.".
                result4 = this.ResultTextR03(r.Body, out result1);
            }
            else if (xmlObject is T_R04)
            {
                T_R04 r = (T_R04)xmlObject;
                result3 = this.GetResultByNumberAck(r.Ack);
                result2 = this.ResultTextError(r.Error);
                result4 = this.ResultTextR04(r.Body, out result1);
            }
            else if (xmlObject is T_R05)
            {
                T_R05 r = (T_R05)xmlObject;
                result3 = this.GetResultByNumberAck(r.Ack);
                result2 = this.ResultTextError(r.Error);
                // R05 has an array body of violations, so its formatter loops and appends one
                // block per entry.
                result4 = this.ResultTextR05(r.Body, out result1);
            }
            else if (xmlObject is T_R06)
            {
                T_R06 r = (T_R06)xmlObject;
                result3 = this.GetResultByNumberAck(r.Ack);
                result2 = this.ResultTextError(r.Error);
                // R06 describes special products; only its ProductInformation is read by the
                // formatter.
                result4 = this.ResultTextR06(r.Body, out result1);
            }
            else if (xmlObject is T_R07)
            {
                T_R07 r = (T_R07)xmlObject;
                result3 = this.GetResultByNumberAck(r.Ack);
                result2 = this.ResultTextError(r.Error);
                // R07 to R09 bodies are claim arrays, each claim formatted as its own block.
                result4 = this.ResultTextR07(r.Body, out result1);
            }
            else if (xmlObject is T_R08)
            {
                T_R08 r = (T_R08)xmlObject;
                result3 = this.GetResultByNumberAck(r.Ack);
                result2 = this.ResultTextError(r.Error);
                result4 = this.ResultTextR08(r.Body, out result1);
            }
            else if (xmlObject is T_R09)
            {
                T_R09 r = (T_R09)xmlObject;
                result3 = this.GetResultByNumberAck(r.Ack);
                result2 = this.ResultTextError(r.Error);
                result4 = this.ResultTextR09(r.Body, out result1);
            }
            else if (xmlObject is T_R10)
            {
                T_R10 r = (T_R10)xmlObject;
                result3 = this.GetResultByNumberAck(r.Ack);
                result2 = this.ResultTextError(r.Error);
                // R10 reports the status of a single claim rather than a list.
                result4 = this.ResultTextR10(r.Body, out result1);
            }
            else if (xmlObject is T_R12)
            {
                T_R12 r = (T_R12)xmlObject;
                result3 = this.GetResultByNumberAck(r.Ack);
                result2 = this.ResultTextError(r.Error);
                result4 = this.ResultTextR12(r.Body, out result1);
            }
            else if (xmlObject is T_R13)
            {
                T_R13 r = (T_R13)xmlObject;
                result3 = this.GetResultByNumberAck(r.Ack);
                result2 = this.ResultTextError(r.Error);
                // R13 bodies list recycling deposits; that formatter's short text equals its long
                // text.
                result4 = this.ResultTextR13(r.Body, out result1);
            }
            else
            {
                // errorText describes an unreadable reply, and is used only here for item types
                // with no branch.
                throw new ApplicationException(errorText);
            }

            // Combining step for body replies: a missing short body becomes "Данные отсутствуют.",
            // the short text becomes ack, new line, errors, a space and the short body, and the
            // long text becomes errors, a space and the long body; Trim strips only the ends.
            if (!isAK1)
            {
                if (string.IsNullOrEmpty(result1))
                {
                    result1 += "Данные отсутствуют.";
                }
                // Example with Accept, no errors and an empty body: resultShortText is "Обработано
                // успешно", a new line, then " Данные отсутствуют.", the inner space surviving
                // Trim because it is not at either end.
                resultShortText = (result3 + Environment.NewLine + result2 + " " + result1).Trim();
                // The ack phrase is not part of the long text, so a reply with no errors and no
                // body trims to an empty string here.
                result4 = (result2 + " " + result4).Trim();
            }
            // That empty long text is then replaced by "Данные отсутствуют."; an acknowledgement
            // never reaches this point empty because GetResultByNumberAck always returns non-empty
            // text.
            if (string.IsNullOrEmpty(result4))
            {
                result4 += "Данные отсутствуют.";
            }
            return result4;
        }

        /// <summary>
        /// Formats the registration, restriction and owner sections of an R01 body; each section is
        /// added only when present, and a null body gives empty text. Each section builds a
        /// composite format string whose optional date placeholders are present only when the
        /// matching Specified flag is set, while all arguments are always passed; string.Format
        /// ignores arguments with no placeholder, so an unset date simply disappears.
        /// </summary>
        public string ResultTextR01(T_Body_R01 response, out string resultShort)
        {
            string text = string.Empty;
            resultShort = string.Empty;

            try
            {
                if (response != null)
                {
                    if (response.RegistrationInformation != null)
                    {
                        // Placeholder numbers must stay matched with argument positions: {9} and
                        // {12} enter the template only when the stolen-product or stolen-document
                        // dates are specified, and their arguments are formatted dd.MM.yyyy.
                        // Region code 0, null strings and DateTime.MinValue are treated as not
                        // given and produce empty text.
                        text += string.Format(
                            "Регистрационная информация:" + Environment.NewLine + Environment.NewLine + "\tСостоит на учёте: {0}{1}{2}" + Environment.NewLine + "\tДата последнего регистрационного действия: {3}{4}{5}{6}{7}{8}" + (response.RegistrationInformation.CERTIFICATE_STOLEN_SPECIAL_PRODUCTS_DATESpecified ? Environment.NewLine + "\t\tДата хищения: {9}" : "") + "{10}{11}" + (response.RegistrationInformation.CERTIFICATE_STOLEN_DOCUMENTS_DATESpecified ? Environment.NewLine + "\t\tДата хищения: {12}" : "") + "{13}" + Environment.NewLine + Environment.NewLine,
                            response.RegistrationInformation.REGISTRATION_STATUS ? "Да" : "Нет",
                            (response.RegistrationInformation.REGISTRATION_REGION_CODE != 0) ? (Environment.NewLine + "\tКод субъекта РФ, в котором было произведено последнее регистрационное действие: " + response.RegistrationInformation.REGISTRATION_REGION_CODE) : "",
                            (response.RegistrationInformation.REGISTRATION_ACTION != null) ? (Environment.NewLine + "\tПоследнее регистрационное действие: " + response.RegistrationInformation.REGISTRATION_ACTION) : "",
                            (response.RegistrationInformation.REGISTRATION_ACTION_DATE != DateTime.MinValue) ? String.Format("{0:dd.MM.yyyy}", response.RegistrationInformation.REGISTRATION_ACTION_DATE) : "",
                            (response.RegistrationInformation.CERTIFICATE_SERIES != null) ? Environment.NewLine + "\tСвидетельство о последней регистрации:" + Environment.NewLine + "\t\tСерия: " + response.RegistrationInformation.CERTIFICATE_SERIES : "",
                            (response.RegistrationInformation.CERTIFICATE_NUMBER != null) ? " " + Environment.NewLine + "\t\tНомер: " + response.RegistrationInformation.CERTIFICATE_NUMBER : "",
                            (response.RegistrationInformation.CERTIFICATE_DATE != DateTime.MinValue) ? String.Format(Environment.NewLine + "\t\tДата выдачи: {0:dd.MM.yyyy}", response.RegistrationInformation.CERTIFICATE_DATE) : "",
                            (response.RegistrationInformation.CERTIFICATE_AGENCY != null) ? (Environment.NewLine + "\t\tОрган, выдавший свидетельство: " + response.RegistrationInformation.CERTIFICATE_AGENCY) : "",
                            (response.RegistrationInformation.CERTIFICATE_STOLEN_SPECIAL_PRODUCTS_STATUS != null) ? (Environment.NewLine + "\tИнформация о СОР в едином реестре утраченной специальной продукции:" + Environment.NewLine + "\t\tТекущий статус: " + response.RegistrationInformation.CERTIFICATE_STOLEN_SPECIAL_PRODUCTS_STATUS) : "",
                            (response.RegistrationInformation.CERTIFICATE_STOLEN_SPECIAL_PRODUCTS_DATESpecified) ? String.Format("{0:dd.MM.yyyy}", response.RegistrationInformation.CERTIFICATE_STOLEN_SPECIAL_PRODUCTS_DATE) : "",
                            (response.RegistrationInformation.CERTIFICATE_STOLEN_SPECIAL_PRODUCTS_AGENCY != null) ? (Environment.NewLine + "\t\tОрганизация, которая внесла запись: " + response.RegistrationInformation.CERTIFICATE_STOLEN_SPECIAL_PRODUCTS_AGENCY + Environment.NewLine + "\t") : "",
                            (response.RegistrationInformation.CERTIFICATE_STOLEN_DOCUMENTS_STATUS != null) ? (Environment.NewLine + "\tИнформация о СОР в едином реестре похищенных документов:" + Environment.NewLine + "\t\tТекущий статус: " + response.RegistrationInformation.CERTIFICATE_STOLEN_DOCUMENTS_STATUS) : "",
                            response.RegistrationInformation.CERTIFICATE_STOLEN_DOCUMENTS_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RegistrationInformation.CERTIFICATE_STOLEN_DOCUMENTS_DATE) : "",
                            (response.RegistrationInformation.CERTIFICATE_STOLEN_DOCUMENTS_AGENCY != null) ? (Environment.NewLine + "\t\tОрганизация, которая внесла запись: " + response.RegistrationInformation.CERTIFICATE_STOLEN_DOCUMENTS_AGENCY + Environment.NewLine + "\t") : "");
                        // The short version keeps only registration status, region code, last
                        // action and its date, one per line; an absent part still leaves its own
                        // empty line.
                        resultShort = resultShort + string.Format(
                            "Регистрационная информация:" + Environment.NewLine + Environment.NewLine + "\tСостоит на учёте: {0}" + Environment.NewLine + "{1}" + Environment.NewLine + "{2}" + Environment.NewLine + "\tДата последнего регистрационного действия: {3}" + Environment.NewLine + "\t" + Environment.NewLine,
                            response.RegistrationInformation.REGISTRATION_STATUS ? "Да" : "Нет",
                            (response.RegistrationInformation.REGISTRATION_REGION_CODE != 0) ? "\tКод субъекта РФ, в котором было произведено последнее регистрационное действие: " + response.RegistrationInformation.REGISTRATION_REGION_CODE : "",
                            (response.RegistrationInformation.REGISTRATION_ACTION != null) ? "\tПоследнее регистрационное действие: " + response.RegistrationInformation.REGISTRATION_ACTION : "",
                            (response.RegistrationInformation.REGISTRATION_ACTION_DATE != DateTime.MinValue) ? String.Format("{0:dd.MM.yyyy}", response.RegistrationInformation.REGISTRATION_ACTION_DATE) : "");
                    }

                    // Restriction flags always print as Да or Нет, while each ban and lifting date
                    // prints only when specified: ALIENATION_BAN_DATESpecified true adds the line
                    // holding {3}, false leaves it out.
                    if (response.RestrictionsInformation != null)
                    {
                        // This template uses 32 arguments, {0} to {31}; inserting a field means
                        // renumbering every later placeholder and keeping the argument list in the
                        // same order, since a placeholder index beyond the arguments makes
                        // string.Format throw FormatException.
                        text += string.Format(
                            "Информация об ограничениях:" + Environment.NewLine + (response.RestrictionsInformation.EXPLOITATION_BAN_DATESpecified ? Environment.NewLine + "\tДата запрета эксплуатации: {0}" : "") + (response.RestrictionsInformation.EXPLOITATION_BAN_LIFTING_DATESpecified ? Environment.NewLine + "\tДата снятия запрета эксплуатации: {1}" : "") + Environment.NewLine + "\tЗапрет на отчуждение: {2}" + (response.RestrictionsInformation.ALIENATION_BAN_DATESpecified ? Environment.NewLine + "\tДата наложения запрета на отчуждение : {3}" : "") + (response.RestrictionsInformation.ALIENATION_BAN_LIFTING_DATESpecified ? Environment.NewLine + "\tДата снятия запрета на отчуждение: {4}" : "") + Environment.NewLine + "\tЗапрет на прохождение ТО: {5}" + (response.RestrictionsInformation.INSPECTION_BAN_DATESpecified ? Environment.NewLine + "\tДата наложения запрета на прохождение ТО : {6}" : "") + (response.RestrictionsInformation.INSPECTION_BAN_LIFTING_DATESpecified ? Environment.NewLine + "\tДата снятия запрета на прохождение ТО: {7}" : "") + Environment.NewLine + "\tЗапрет на регистрационные действия: {8}" + (response.RestrictionsInformation.REGISTRATION_ACTION_BAN_DATESpecified ? Environment.NewLine + "\tДата наложения запрета на регистрационные действия : {9}" : "") + (response.RestrictionsInformation.REGISTRATION_ACTION_BAN_LIFTING_DATESpecified ? Environment.NewLine + "\tДата снятия запрета на регистрационные действия: {10}" : "") + Environment.NewLine + "\tАрест: {11}" + (response.RestrictionsInformation.ARREST_DATESpecified ? Environment.NewLine + "\tДата наложения ареста : {12}" : "") + (response.RestrictionsInformation.ARREST_LIFTING_DATESpecified ? Environment.NewLine + "\tДата снятия ареста: {13}" : "") + "{14}{15}{16}{17}" + Environment.NewLine + "\tИнформация в едином реестре техники, имеющей ограничения по регистрации:" + Environment.NewLine + "\t\tТекущий статус: {18}" + (response.RestrictionsInformation.STOLEN_MACHINERY_DATESpecified ? Environment.NewLine + "\t\tДата хищения: {19}" : "") + "{20}" + Environment.NewLine + "\tНаличие лизинга: {21}" + (response.RestrictionsInformation.LEASING_STARTING_DATESpecified ? Environment.NewLine + "\tСрок лизинга с: {22}" : "") + (response.RestrictionsInformation.LEASING_EXPIRATION_DATESpecified ? Environment.NewLine + "\tСрок лизинга по: {23}" : "") + (response.RestrictionsInformation.LEASING_DATESpecified ? Environment.NewLine + "\tДата передачи в лизинг: {24}" : "") + "{25}{26}" + (response.RestrictionsInformation.PASSPORT_STOLEN_SPECIAL_PRODUCTS_DATESpecified ? Environment.NewLine + "\t\tДата хищения ПСМ: {27}" : "") + "{28}{29}" + (response.RestrictionsInformation.PASSPORT_STOLEN_DOCUMENTS_DATESpecified ? Environment.NewLine + "\t\tДата хищения ПСМ: {30}" : "") + "{31}" + Environment.NewLine + Environment.NewLine,
                            response.RestrictionsInformation.EXPLOITATION_BAN_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.EXPLOITATION_BAN_DATE) : "",
                            response.RestrictionsInformation.EXPLOITATION_BAN_LIFTING_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.EXPLOITATION_BAN_LIFTING_DATE) : "",
                            response.RestrictionsInformation.IS_ALIENATION_PROHIBITED ? "Да" : "Нет",
                            response.RestrictionsInformation.ALIENATION_BAN_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.ALIENATION_BAN_DATE) : "",
                            response.RestrictionsInformation.ALIENATION_BAN_LIFTING_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.ALIENATION_BAN_LIFTING_DATE) : "",
                            response.RestrictionsInformation.IS_INSPECTION_PROHIBITED ? "Да" : "Нет",
                            response.RestrictionsInformation.INSPECTION_BAN_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.INSPECTION_BAN_DATE) : "",
                            response.RestrictionsInformation.INSPECTION_BAN_LIFTING_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.INSPECTION_BAN_LIFTING_DATE) : "",
                            response.RestrictionsInformation.IS_REGISTRATION_ACTION_PROHIBITED ? "Да" : "Нет",
                            response.RestrictionsInformation.REGISTRATION_ACTION_BAN_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.REGISTRATION_ACTION_BAN_DATE) : "",
                            response.RestrictionsInformation.REGISTRATION_ACTION_BAN_LIFTING_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.REGISTRATION_ACTION_BAN_LIFTING_DATE) : "",
                            response.RestrictionsInformation.IS_ARRESTED ? "Да" : "Нет",
                            response.RestrictionsInformation.ARREST_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.ARREST_DATE) : "",
                            response.RestrictionsInformation.ARREST_LIFTING_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.ARREST_LIFTING_DATE) : "",
                            (response.RestrictionsInformation.ALIENATION_BAN_AGENCY != null) ? (Environment.NewLine + "\tОрган, наложивший запрет на отчуждение: " + response.RestrictionsInformation.ALIENATION_BAN_AGENCY) : "",
                            (response.RestrictionsInformation.INSPECTION_BAN_AGENCY != null) ? (Environment.NewLine + "\tОрган, наложивший запрет на прохождение ТО: " + response.RestrictionsInformation.INSPECTION_BAN_AGENCY) : "",
                            (response.RestrictionsInformation.REGISTRATION_ACTION_BAN_AGENCY != null) ? (Environment.NewLine + "\tОрган, наложивший запрет на регистрационные действия : " + response.RestrictionsInformation.REGISTRATION_ACTION_BAN_AGENCY) : "",
                            (response.RestrictionsInformation.ARREST_AGENCY != null) ? (Environment.NewLine + "\tОрган, наложивший арест: " + response.RestrictionsInformation.ARREST_AGENCY) : "",
                            (response.RestrictionsInformation.STOLEN_MACHINERY_STATUS != null) ? (Environment.NewLine + "\t" + response.RestrictionsInformation.STOLEN_MACHINERY_STATUS) : "",
                            (response.RestrictionsInformation.STOLEN_MACHINERY_DATESpecified) ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.STOLEN_MACHINERY_DATE) : "",
                            (response.RestrictionsInformation.STOLEN_MACHINERY_AGENCY != null) ? (Environment.NewLine + "\t\tОрганизация, которая внесла запись: " + response.RestrictionsInformation.STOLEN_MACHINERY_AGENCY) : "",
                            response.RestrictionsInformation.IS_LEASING ? "Да" : "Нет",
                            response.RestrictionsInformation.LEASING_STARTING_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.LEASING_STARTING_DATE) : "",
                            response.RestrictionsInformation.LEASING_EXPIRATION_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.LEASING_EXPIRATION_DATE) : "",
                            response.RestrictionsInformation.LEASING_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.LEASING_DATE) : "",
                            (response.RestrictionsInformation.LESSOR != null) ? (Environment.NewLine + "\tЛизингодатель: " + response.RestrictionsInformation.LESSOR) : "",
                            (response.RestrictionsInformation.PASSPORT_STOLEN_SPECIAL_PRODUCTS_STATUS != null) ? (Environment.NewLine + "\tИнформация в едином реестре утраченной специальной продукции:" + Environment.NewLine + "\t\tТекущий статус ПСМ: " + response.RestrictionsInformation.PASSPORT_STOLEN_SPECIAL_PRODUCTS_STATUS) : "",
                            (response.RestrictionsInformation.PASSPORT_STOLEN_SPECIAL_PRODUCTS_DATESpecified) ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.PASSPORT_STOLEN_SPECIAL_PRODUCTS_DATE) : "",
                            (response.RestrictionsInformation.PASSPORT_STOLEN_SPECIAL_PRODUCTS_AGENCY != null) ? (Environment.NewLine + "\t\tОрганизация, которая внесла запись о ПСМ: " + response.RestrictionsInformation.PASSPORT_STOLEN_SPECIAL_PRODUCTS_AGENCY) : "",
                            (response.RestrictionsInformation.PASSPORT_STOLEN_DOCUMENTS_STATUS != null) ? (Environment.NewLine + "\tИнформация в едином реестре похищенных документов:" + Environment.NewLine + "\t\tТекущий статус ПСМ: " + response.RestrictionsInformation.PASSPORT_STOLEN_DOCUMENTS_STATUS) : "",
                            (response.RestrictionsInformation.PASSPORT_STOLEN_DOCUMENTS_DATESpecified) ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.PASSPORT_STOLEN_DOCUMENTS_DATE) : "",
                            (response.RestrictionsInformation.PASSPORT_STOLEN_DOCUMENTS_AGENCY != null) ? (Environment.NewLine + "\t\tОрган: " + response.RestrictionsInformation.PASSPORT_STOLEN_DOCUMENTS_AGENCY) : "");
                        // The short restriction text keeps only the alienation and inspection ban
                        // flags.
                        resultShort = resultShort + string.Format(
                            "Информация об ограничениях:" + Environment.NewLine + "\tЗапрет на отчуждение:  {0}" + Environment.NewLine + "\tЗапрет на прохождение ТО: {1}" + Environment.NewLine,
                            response.RestrictionsInformation.IS_ALIENATION_PROHIBITED ? "Да" : "Нет",
                            response.RestrictionsInformation.IS_INSPECTION_PROHIBITED ? "Да" : "Нет");
                    }

                    // Owner details print one line per non-null field after OWNER_TYPE;
                    // natural-person and legal-entity fields are all tried, so whichever set the
                    // reply fills is what appears.
                    if (response.OwnerInformation != null)
                    {
                        // Each present field ends with a new line and tab, so the next field
                        // starts indented; document fields end with two tabs to nest them under
                        // the document heading.
                        text += string.Format(
                            "Информация о владельце:" + Environment.NewLine + Environment.NewLine + "\tТип владельца: {0}" + Environment.NewLine + "\t{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}{12}{13}",
                            response.OwnerInformation.OWNER_TYPE,
                            (response.OwnerInformation.PHYSICAL_PERSON_LAST_NAME != null) ? "Фамилия: " + response.OwnerInformation.PHYSICAL_PERSON_LAST_NAME + Environment.NewLine + "\t" : "",
                            (response.OwnerInformation.PHYSICAL_PERSON_FIRST_NAME != null) ? "Имя: " + response.OwnerInformation.PHYSICAL_PERSON_FIRST_NAME + Environment.NewLine + "\t" : "",
                            (response.OwnerInformation.PHYSICAL_PERSON_MIDDLE_NAME != null) ? "Отчество: " + response.OwnerInformation.PHYSICAL_PERSON_MIDDLE_NAME + Environment.NewLine + "\t" : "",
                            response.OwnerInformation.PHYSICAL_PERSON_BIRTHDAYSpecified ? "Дата рождения: " + String.Format("{0:dd.MM.yyyy}", response.OwnerInformation.PHYSICAL_PERSON_BIRTHDAY) + Environment.NewLine + "\t" : "",
                            (response.OwnerInformation.PHYSICAL_PERSON_DOCUMENT_TYPE != null) ? "Документ, удостоверяющий личность владельца физического лица: " + response.OwnerInformation.PHYSICAL_PERSON_DOCUMENT_TYPE + Environment.NewLine + "\t\t" : "",
                            (response.OwnerInformation.PHYSICAL_PERSON_DOCUMENT_SERIES != null) ? "Серия: " + response.OwnerInformation.PHYSICAL_PERSON_DOCUMENT_SERIES + Environment.NewLine + "\t\t" : "",
                            (response.OwnerInformation.PHYSICAL_PERSON_DOCUMENT_NUMBER != null) ? "Номер: " + response.OwnerInformation.PHYSICAL_PERSON_DOCUMENT_NUMBER + Environment.NewLine + "\t\t" : "",
                            response.OwnerInformation.PHYSICAL_PERSON_DOCUMENT_DATESpecified ? "Дата выдачи: " + String.Format("{0:dd.MM.yyyy}", response.OwnerInformation.PHYSICAL_PERSON_DOCUMENT_DATE) + Environment.NewLine + "\t\t" : "",
                            (response.OwnerInformation.PHYSICAL_PERSON_DOCUMENT_AGENCY != null) ? "Орган: " + response.OwnerInformation.PHYSICAL_PERSON_DOCUMENT_AGENCY + Environment.NewLine + "\t" : "",
                            (response.OwnerInformation.LEGAL_ENTITY_FULL_NAME != null) ? "Полное наименование юридического лица владельца юридического лица: " + response.OwnerInformation.LEGAL_ENTITY_FULL_NAME + Environment.NewLine + "\t" : "",
                            (response.OwnerInformation.LEGAL_ENTITY_INN != null) ? "ИНН: " + response.OwnerInformation.LEGAL_ENTITY_INN + Environment.NewLine + "\t" : "",
                            (response.OwnerInformation.LEGAL_ENTITY_OGRN != null) ? "ОГРН: " + response.OwnerInformation.LEGAL_ENTITY_OGRN + Environment.NewLine + "\t" : "",
                            (response.OwnerInformation.LEGAL_ENTITY_KPP != null) ? "КПП: " + response.OwnerInformation.LEGAL_ENTITY_KPP + Environment.NewLine + "\t" : "");
                        // The short owner text keeps the owner type, the three name parts and the
                        // legal entity name.
                        resultShort = resultShort + string.Format(
                            "Информация о владельце:" + Environment.NewLine + "\tТип владельца: {0}" + Environment.NewLine + "\t{1}{2}{3}{4}",
                            response.OwnerInformation.OWNER_TYPE,
                            (response.OwnerInformation.PHYSICAL_PERSON_LAST_NAME != null) ? "Фамилия: " + response.OwnerInformation.PHYSICAL_PERSON_LAST_NAME + Environment.NewLine + "\t" : "",
                            (response.OwnerInformation.PHYSICAL_PERSON_FIRST_NAME != null) ? "Имя: " + response.OwnerInformation.PHYSICAL_PERSON_FIRST_NAME + Environment.NewLine + "\t" : "",
                            (response.OwnerInformation.PHYSICAL_PERSON_MIDDLE_NAME != null) ? "Отчество: " + response.OwnerInformation.PHYSICAL_PERSON_MIDDLE_NAME + Environment.NewLine + "\t" : "",
                            (response.OwnerInformation.LEGAL_ENTITY_FULL_NAME != null) ? "Полное наименование юридического лица владельца юридического лица: " + response.OwnerInformation.LEGAL_ENTITY_FULL_NAME + Environment.NewLine + "\t" : "");
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure while formatting, such as a null nested object, is wrapped in
                // ApplicationException with the R01 prefix and the text from
                // ExceptionHelper.GetFullMessage, keeping the original as InnerException.
                throw new ApplicationException("Возникла ошибка при разборе сообщения USMT типа R01. " + Platform.Common.ExceptionHelper.GetFullMessage(exception), exception);
            }

            return text;
        }

        /// <summary>
        /// Same layout as R01 for registration and restrictions, without last-action, certificate,
        /// stolen-passport or owner parts; the restriction template stops at {25}, the lessor.
        /// </summary>
        public string ResultTextR02(T_Body_R02 response, out string resultShort)
        {
            string text = string.Empty;
            resultShort = string.Empty;

            try
            {
                if (response != null)
                {
                    if (response.RegistrationInformation != null)
                    {
                        // Only status and region code are read here; region code 0 is treated as
                        // absent and omits its line.
                        text += string.Format(
                            "Регистрационная информация:" + Environment.NewLine + Environment.NewLine + "\tСостоит на учёте: {0}{1}" + Environment.NewLine + Environment.NewLine,
                            response.RegistrationInformation.REGISTRATION_STATUS ? "Да" : "Нет",
                            (response.RegistrationInformation.REGISTRATION_REGION_CODE != 0) ? Environment.NewLine + "\tКод субъекта РФ, в котором было произведено последнее регистрационное действие: " + response.RegistrationInformation.REGISTRATION_REGION_CODE : "");
                        // The short registration text repeats the long one with a single trailing
                        // new line instead of two.
                        resultShort = resultShort + string.Format(
                            "Регистрационная информация:" + Environment.NewLine + Environment.NewLine + "\tСостоит на учёте: {0}{1}" + Environment.NewLine,
                            response.RegistrationInformation.REGISTRATION_STATUS ? "Да" : "Нет",
                            (response.RegistrationInformation.REGISTRATION_REGION_CODE != 0) ? (Environment.NewLine + "\tКод субъекта РФ, в котором было произведено последнее регистрационное действие: " + response.RegistrationInformation.REGISTRATION_REGION_CODE) : "");
                    }

                    if (response.RestrictionsInformation != null)
                    {
                        // Placeholder numbering matches R01 up to {25}, so the two templates line
                        // up argument by argument and can be compared or changed together.
                        text += string.Format(
                            "Информация об ограничениях:" + Environment.NewLine + (response.RestrictionsInformation.EXPLOITATION_BAN_DATESpecified ? Environment.NewLine + "\tДата запрета эксплуатации: {0}" : "") + (response.RestrictionsInformation.EXPLOITATION_BAN_LIFTING_DATESpecified ? Environment.NewLine + "\tДата снятия запрета эксплуатации: {1}" : "") + Environment.NewLine + "\tЗапрет на отчуждение: {2}" + (response.RestrictionsInformation.ALIENATION_BAN_DATESpecified ? Environment.NewLine + "\tДата наложения запрета на отчуждение: {3}" : "") + (response.RestrictionsInformation.ALIENATION_BAN_LIFTING_DATESpecified ? Environment.NewLine + "\tДата снятия запрета на отчуждение: {4}" : "") + Environment.NewLine + "\tЗапрет на прохождение ТО: {5}" + (response.RestrictionsInformation.INSPECTION_BAN_DATESpecified ? Environment.NewLine + "\tДата наложения запрета на прохождение ТО: {6}" : "") + (response.RestrictionsInformation.INSPECTION_BAN_LIFTING_DATESpecified ? Environment.NewLine + "\tДата снятия запрета на прохождение ТО: {7}" : "") + Environment.NewLine + "\tЗапрет на регистрационные действия: {8}" + (response.RestrictionsInformation.REGISTRATION_ACTION_BAN_DATESpecified ? Environment.NewLine + "\tДата наложения запрета на регистрационные действия: {9}" : "") + (response.RestrictionsInformation.REGISTRATION_ACTION_BAN_LIFTING_DATESpecified ? Environment.NewLine + "\tДата снятия запрета на регистрационные действия: {10}" : "") + Environment.NewLine + "\tАрест: {11}" + (response.RestrictionsInformation.ARREST_DATESpecified ? Environment.NewLine + "\tДата наложения ареста : {12}" : "") + (response.RestrictionsInformation.ARREST_LIFTING_DATESpecified ? Environment.NewLine + "\tДата снятия ареста: {13}" : "") + "{14}{15}{16}{17}" + Environment.NewLine + "\tИнформация в едином реестре техники, имеющей ограничения по регистрации:" + Environment.NewLine + "\t\tТекущий статус : {18}" + (response.RestrictionsInformation.STOLEN_MACHINERY_DATESpecified ? Environment.NewLine + "\t\tДата хищения: {19}" : "") + "{20}" + Environment.NewLine + "\tНаличие лизинга: {21}" + (response.RestrictionsInformation.LEASING_STARTING_DATESpecified ? Environment.NewLine + "\tСрок лизинга с: {22}" : "") + (response.RestrictionsInformation.LEASING_EXPIRATION_DATESpecified ? Environment.NewLine + "\tСрок лизинга по: {23}" : "") + (response.RestrictionsInformation.LEASING_DATESpecified ? Environment.NewLine + "\tДата передачи в лизинг: {24}" : "") + "{25}" + Environment.NewLine + Environment.NewLine,
                            response.RestrictionsInformation.EXPLOITATION_BAN_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.EXPLOITATION_BAN_DATE) : "",
                            response.RestrictionsInformation.EXPLOITATION_BAN_LIFTING_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.EXPLOITATION_BAN_LIFTING_DATE) : "",
                            response.RestrictionsInformation.IS_ALIENATION_PROHIBITED ? "Да" : "Нет",
                            response.RestrictionsInformation.ALIENATION_BAN_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.ALIENATION_BAN_DATE) : "",
                            response.RestrictionsInformation.ALIENATION_BAN_LIFTING_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.ALIENATION_BAN_LIFTING_DATE) : "",
                            response.RestrictionsInformation.IS_INSPECTION_PROHIBITED ? "Да" : "Нет",
                            response.RestrictionsInformation.INSPECTION_BAN_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.INSPECTION_BAN_DATE) : "",
                            response.RestrictionsInformation.INSPECTION_BAN_LIFTING_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.INSPECTION_BAN_LIFTING_DATE) : "",
                            response.RestrictionsInformation.IS_REGISTRATION_ACTION_PROHIBITED ? "Да" : "Нет",
                            response.RestrictionsInformation.REGISTRATION_ACTION_BAN_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.REGISTRATION_ACTION_BAN_DATE) : "",
                            response.RestrictionsInformation.REGISTRATION_ACTION_BAN_LIFTING_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.REGISTRATION_ACTION_BAN_LIFTING_DATE) : "",
                            response.RestrictionsInformation.IS_ARRESTED ? "Да" : "Нет",
                            response.RestrictionsInformation.ARREST_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.ARREST_DATE) : "",
                            response.RestrictionsInformation.ARREST_LIFTING_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.ARREST_LIFTING_DATE) : "",
                            (response.RestrictionsInformation.ALIENATION_BAN_AGENCY != null) ? (Environment.NewLine + "\tОрган, наложивший запрет на отчуждение: " + response.RestrictionsInformation.ALIENATION_BAN_AGENCY) : "",
                            (response.RestrictionsInformation.INSPECTION_BAN_AGENCY != null) ? (Environment.NewLine + "\tОрган, наложивший запрет на прохождение ТО: " + response.RestrictionsInformation.INSPECTION_BAN_AGENCY) : "",
                            (response.RestrictionsInformation.REGISTRATION_ACTION_BAN_AGENCY != null) ? (Environment.NewLine + "\tОрган, наложивший запрет на регистрационные действия : " + response.RestrictionsInformation.REGISTRATION_ACTION_BAN_AGENCY) : "",
                            (response.RestrictionsInformation.ARREST_AGENCY != null) ? (Environment.NewLine + "\tОрган, наложивший арест: " + response.RestrictionsInformation.ARREST_AGENCY) : "",
                            (response.RestrictionsInformation.STOLEN_MACHINERY_STATUS != null) ? (Environment.NewLine + "\t" + response.RestrictionsInformation.STOLEN_MACHINERY_STATUS) : "",
                            response.RestrictionsInformation.STOLEN_MACHINERY_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.STOLEN_MACHINERY_DATE) : "",
                            (response.RestrictionsInformation.STOLEN_MACHINERY_AGENCY != null) ? (Environment.NewLine + "\t\tОрганизация, которая внесла запись: " + response.RestrictionsInformation.STOLEN_MACHINERY_AGENCY) : "",
                            response.RestrictionsInformation.IS_LEASING ? "Да" : "Нет",
                            response.RestrictionsInformation.LEASING_STARTING_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.LEASING_STARTING_DATE) : "",
                            response.RestrictionsInformation.LEASING_EXPIRATION_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.LEASING_EXPIRATION_DATE) : "",
                            response.RestrictionsInformation.LEASING_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.RestrictionsInformation.LEASING_DATE) : "",
                            (response.RestrictionsInformation.LESSOR != null) ? (Environment.NewLine + "\tЛизингодатель: " + response.RestrictionsInformation.LESSOR) : "");
                        // The short restriction text again keeps only the alienation and
                        // inspection ban flags.
                        resultShort = resultShort + string.Format(
                            "Информация об ограничениях:" + Environment.NewLine + "\tЗапрет на отчуждение:  {0}" + Environment.NewLine + "\tЗапрет на прохождение ТО: {1}" + Environment.NewLine,
                            response.RestrictionsInformation.IS_ALIENATION_PROHIBITED ? "Да" : "Нет",
                            response.RestrictionsInformation.IS_INSPECTION_PROHIBITED ? "Да" : "Нет");
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures are wrapped with the R02 prefix and the original exception as
                // InnerException.
                throw new ApplicationException("Возникла ошибка при разборе сообщения USMT типа R02. " + Platform.Common.ExceptionHelper.GetFullMessage(exception), exception);
            }

            return text;
        }

        /// <summary>
        /// Formats the inspection block of an R03 body; a null body or null InspectionInformation
        /// gives empty text and empty short text.
        /// </summary>
        public string ResultTextR03(T_Body_R03 response, out string resultShort)
        {
            string text = string.Empty;
            resultShort = string.Empty;

            try
            {
                if (response != null && response.InspectionInformation != null)
                {
                    // Date placeholders {1}, {6} and {8} are in the template only when their
                    // Specified flags are set; the act date line also adds a final new line only
                    // when present.
                    text += string.Format(
                        "Информация об осмотре самоходной техники и прицепов:" + Environment.NewLine + Environment.NewLine + "\tПрошла последний технический осмотр: {0}" + (response.InspectionInformation.INSPECTION_DATESpecified ? Environment.NewLine + "\tДата последнего технического осмотра: {1}" : "") + "{2}{3}{4}{5}" + (response.InspectionInformation.INSPECTION_CERTIFICATE_VALIDITYSpecified ? Environment.NewLine + "\t\tСрок действия: {6}" : "") + "{7}" + (response.InspectionInformation.INSPECTION_ACT_DATESpecified ? Environment.NewLine + "\t\tДата акта: {8}" + Environment.NewLine : ""),
                        response.InspectionInformation.IS_PASSED_TECHNICAL_INSPECTION ? "Да" : "Нет",
                        response.InspectionInformation.INSPECTION_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.InspectionInformation.INSPECTION_DATE) : "",
                        (response.InspectionInformation.INSPECTION_AGENCY != null) ? Environment.NewLine + "\tОрган, проводивший последний технический осмотр: " + response.InspectionInformation.INSPECTION_AGENCY : "",
                        (response.InspectionInformation.INSPECTION_REGION_CODE != null) ? Environment.NewLine + "\tКод субъекта РФ, где проводился последний технический осмотр: " + response.InspectionInformation.INSPECTION_REGION_CODE : "",
                        (response.InspectionInformation.INSPECTION_CERTIFICATE_SERIES != null) ? Environment.NewLine + "\t\tСвидетельство технического осмотра:" + Environment.NewLine + "\t\tСерия: " + response.InspectionInformation.INSPECTION_CERTIFICATE_SERIES : "",
                        (response.InspectionInformation.INSPECTION_CERTIFICATE_NUMBER != null) ? Environment.NewLine + "\t\tНомер: " + response.InspectionInformation.INSPECTION_CERTIFICATE_NUMBER : "",
                        response.InspectionInformation.INSPECTION_CERTIFICATE_VALIDITYSpecified ? String.Format("{0:dd.MM.yyyy}", response.InspectionInformation.INSPECTION_CERTIFICATE_VALIDITY) : "",
                        (response.InspectionInformation.INSPECTION_ACT_NUMBER != null) ? Environment.NewLine + "\tАкт технического осмотра:" + Environment.NewLine + "\t\tНомер: " + response.InspectionInformation.INSPECTION_ACT_NUMBER : "",
                        response.InspectionInformation.INSPECTION_ACT_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.InspectionInformation.INSPECTION_ACT_DATE) : "");
                    // The short text states whether inspection was passed and, when specified, the
                    // last inspection date.
                    resultShort = resultShort + string.Format(
                        "Информация об осмотре самоходной техники и прицепов:" + Environment.NewLine + "\tПрошла последний технический осмотр: {0}{1}",
                        response.InspectionInformation.IS_PASSED_TECHNICAL_INSPECTION ? "Да" : "Нет",
                        response.InspectionInformation.INSPECTION_DATESpecified ? string.Format(Environment.NewLine + "\tДата последнего технического осмотра: {0:dd.MM.yyyy}", response.InspectionInformation.INSPECTION_DATE) : "");
                }
            }
            catch (Exception exception)
            {
                // Failures are wrapped with the R03 prefix and the original exception as
                // InnerException.
                throw new ApplicationException("Возникла ошибка при разборе сообщения USMT типа R03. " + Platform.Common.ExceptionHelper.GetFullMessage(exception), exception);
            }

            return text;
        }

        /// <summary>
        /// Formats driving permit data from an R04 body: certificate details, ten category flags,
        /// disqualification and confiscation, each line added only when its value exists.
        /// </summary>
        public string ResultTextR04(T_Body_R04 response, out string resultShort)
        {
            string text = string.Empty;
            resultShort = string.Empty;

            try
            {
                if (response != null && response.CertificateInformation != null)
                {
                    // The category heading appears only when at least one of the ten flags is
                    // true, yet all ten Да/Нет lines follow either way; with only IS_CATEGORY_B
                    // set, the heading, "B: Да" and nine "Нет" lines are printed. The validity
                    // line enters the template when CERTIFICATE_VALIDITYSpecified is set, while
                    // its value is filled when the date differs from DateTime.MinValue.
                    text += string.Format(
                        "Сведения о допуске к управлению:" + Environment.NewLine + "{0}{1}{2}" + Environment.NewLine + "\t\t" + (response.CertificateInformation.CERTIFICATE_VALIDITYSpecified ? "Удостоверение действительно до: {3}" + Environment.NewLine + "\t\t" : "") + "{4}{5}{6}" + Environment.NewLine + "\t" + (response.CertificateInformation.IS_OLD_CATEGORY_A || response.CertificateInformation.IS_CATEGORY_A1 || response.CertificateInformation.IS_CATEGORY_A2 || response.CertificateInformation.IS_CATEGORY_A3 || response.CertificateInformation.IS_CATEGORY_A4 || response.CertificateInformation.IS_CATEGORY_B || response.CertificateInformation.IS_CATEGORY_C || response.CertificateInformation.IS_CATEGORY_D || response.CertificateInformation.IS_CATEGORY_E || response.CertificateInformation.IS_CATEGORY_F ? "Категории самоходных машин, на управление которыми выдано удостоверение:" + Environment.NewLine + "\t" : "") + "{7}{8}{9}{10}{11}{12}{13}{14}{15}{16}{17}Лишен права управления: {18}" + Environment.NewLine + "\t" + (response.CertificateInformation.DISQUALIFICATION_DATESpecified ? "Дата лишения права управления: {19}" + Environment.NewLine + "\t" : "") + (response.CertificateInformation.DISQUALIFICATION_PERIODSpecified ? "Срок лишения права управления: {20}" + Environment.NewLine + "\t" : "") + "Удостоверение изъято: {21}" + Environment.NewLine + "\t" + (response.CertificateInformation.CONFISCATION_DATESpecified ? "Дата: {22}" + Environment.NewLine + "\t" : "") + "{23}",
                        (response.CertificateInformation.CERTIFICATE_SERIES != null) ? Environment.NewLine + "\tУдостоверение:" + Environment.NewLine + "\t\tСерия: " + response.CertificateInformation.CERTIFICATE_SERIES : "",
                        (response.CertificateInformation.CERTIFICATE_NUMBER != null) ? Environment.NewLine + "\t\tНомер: " + response.CertificateInformation.CERTIFICATE_NUMBER : "",
                        (response.CertificateInformation.CERTIFICATE_DATE != DateTime.MinValue) ? string.Format(Environment.NewLine + "\t\tДата выдачи: {0:dd.MM.yyyy}", response.CertificateInformation.CERTIFICATE_DATE) : "",
                        (response.CertificateInformation.CERTIFICATE_VALIDITY != DateTime.MinValue) ? String.Format("{0:dd.MM.yyyy}", response.CertificateInformation.CERTIFICATE_VALIDITY) : "",
                        (response.CertificateInformation.CERTIFICATE_AGENCY != null) ? "Наименование органа, выдавшего удостоверение: " + response.CertificateInformation.CERTIFICATE_AGENCY + Environment.NewLine + "\t" : "",
                        (response.CertificateInformation.CERTIFICATE_REGION_CODE != null) ? "Код субъекта РФ, в котором было выдано удостоверение: " + response.CertificateInformation.CERTIFICATE_REGION_CODE : "",
                        (response.CertificateInformation.CERTIFICATE_REGION_NAME != null) ? Environment.NewLine + "\tНаименование субъекта РФ, в котором было выдано удостоверение: " + response.CertificateInformation.CERTIFICATE_REGION_NAME : "",
                        string.Format("\tА: {0}" + Environment.NewLine + "\t", response.CertificateInformation.IS_OLD_CATEGORY_A ? "Да" : "Нет"),
                        string.Format("\tА I: {0}" + Environment.NewLine + "\t", response.CertificateInformation.IS_CATEGORY_A1 ? "Да" : "Нет"),
                        string.Format("\tА II: {0}" + Environment.NewLine + "\t", response.CertificateInformation.IS_CATEGORY_A2 ? "Да" : "Нет"),
                        string.Format("\tА III: {0}" + Environment.NewLine + "\t", response.CertificateInformation.IS_CATEGORY_A3 ? "Да" : "Нет"),
                        string.Format("\tА IV: {0}" + Environment.NewLine + "\t", response.CertificateInformation.IS_CATEGORY_A4 ? "Да" : "Нет"),
                        string.Format("\tB: {0}" + Environment.NewLine + "\t", response.CertificateInformation.IS_CATEGORY_B ? "Да" : "Нет"),
                        string.Format("\tС: {0}" + Environment.NewLine + "\t", response.CertificateInformation.IS_CATEGORY_C ? "Да" : "Нет"),
                        string.Format("\tD: {0}" + Environment.NewLine + "\t", response.CertificateInformation.IS_CATEGORY_D ? "Да" : "Нет"),
                        string.Format("\tЕ: {0}" + Environment.NewLine + "\t", response.CertificateInformation.IS_CATEGORY_E ? "Да" : "Нет"),
                        string.Format("\tF: {0}" + Environment.NewLine + "\t", response.CertificateInformation.IS_CATEGORY_F ? "Да" : "Нет"),
                        (response.CertificateInformation.SPECIAL_NOTES != null) ? "Особые отметки: " + response.CertificateInformation.SPECIAL_NOTES + Environment.NewLine + "\t" : "",
                        response.CertificateInformation.IS_DISQUALIFIED ? "Да" : "Нет",
                        response.CertificateInformation.DISQUALIFICATION_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.CertificateInformation.DISQUALIFICATION_DATE) : "",
                        response.CertificateInformation.DISQUALIFICATION_PERIODSpecified ? String.Format("{0:dd.MM.yyyy}", response.CertificateInformation.DISQUALIFICATION_PERIOD) : "",
                        response.CertificateInformation.IS_CERTIFICATE_CONFISCATED ? "Да" : "Нет",
                        response.CertificateInformation.CONFISCATION_DATESpecified ? String.Format("Дата: {0:dd.MM.yyyy}", response.CertificateInformation.CONFISCATION_DATE) : "",
                        (response.CertificateInformation.NOTES != null) ? "Особые отметки: " + response.CertificateInformation.NOTES : "");
                    // The short text lists the certificate series, number and issue date only.
                    resultShort = resultShort + string.Format(
                        "Сведения о допуске к управлению:{0}{1}{2}",
                        (response.CertificateInformation.CERTIFICATE_SERIES != null) ? Environment.NewLine + "\tУдостоверение:" + Environment.NewLine + "\t\tСерия: " + response.CertificateInformation.CERTIFICATE_SERIES : "",
                        (response.CertificateInformation.CERTIFICATE_NUMBER != null) ? Environment.NewLine + "\t\tНомер: " + response.CertificateInformation.CERTIFICATE_NUMBER : "",
                        (response.CertificateInformation.CERTIFICATE_DATE != DateTime.MinValue) ? string.Format(Environment.NewLine + "\t\tДата выдачи: {0:dd.MM.yyyy}", response.CertificateInformation.CERTIFICATE_DATE) : "");
                }
            }
            catch (Exception exception)
            {
                // Failures are wrapped with the R04 prefix and the original exception as
                // InnerException.
                throw new ApplicationException("Возникла ошибка при разборе сообщения USMT типа R04. " + Platform.Common.ExceptionHelper.GetFullMessage(exception), exception);
            }

            return text;
        }

        /// <summary>
        /// Appends one block per violation and skips null array entries; a null array gives empty
        /// text. The order date placeholder {5} sits near the top of the template although its
        /// argument is the sixth.
        /// </summary>
        public string ResultTextR05(T_Body_R05ViolationInformation[] body, out string resultShort)
        {
            string text = string.Empty;
            resultShort = string.Empty;

            try
            {
                if (body != null)
                {
                    foreach (T_Body_R05ViolationInformation violationInformation in body)
                    {
                        if (violationInformation != null)
                        {
                            // Fields are placed in a fixed order: order date, violator, article,
                            // judgment kind, series, number, agency, each omitted when absent.
                            text += string.Format(
                                "Сведения об административной ответственности:" + Environment.NewLine + (violationInformation.ORDER_DATESpecified ? "\tДата постановления: {5}" + Environment.NewLine + "\t" : "") + "{0}{1}" + Environment.NewLine + "\t{2}{3}{4}{6}" + Environment.NewLine + Environment.NewLine,
                                (violationInformation.VIOLATER_NAME != null) ? Environment.NewLine + "\tНаименование юридического лица/ФИО: " + violationInformation.VIOLATER_NAME : "",
                                (violationInformation.ARTICLE != null) ? Environment.NewLine + "\tСтатья: " + violationInformation.ARTICLE : "",
                                (violationInformation.ORDER_JUDGMENT_KIND != null) ? "Вид решения по постановлению: " + violationInformation.ORDER_JUDGMENT_KIND + Environment.NewLine + "\t" : "",
                                (violationInformation.ORDER_SERIES != null) ? "\tСерия постановления: " + violationInformation.ORDER_SERIES + Environment.NewLine + "\t" : "",
                                (violationInformation.ORDER_NUMBER != null) ? "\tНомер постановления: " + violationInformation.ORDER_NUMBER + Environment.NewLine + "\t" : "",
                                violationInformation.ORDER_DATESpecified ? String.Format("{0:dd.MM.yyyy}", violationInformation.ORDER_DATE) : "",
                                (violationInformation.ORDER_AGENCY != null) ? "\tОрган, выдавший постановление: " + violationInformation.ORDER_AGENCY : "");
                            // The short text keeps violator, article and judgment kind for each
                            // violation.
                            resultShort = resultShort + string.Format(
                                "Сведения об административной ответственности:{0}{1}" + Environment.NewLine + "\t{2}" + Environment.NewLine,
                                (violationInformation.VIOLATER_NAME != null) ? Environment.NewLine + "\tНаименование юридического лица/ФИО: " + violationInformation.VIOLATER_NAME : "",
                                (violationInformation.ARTICLE != null) ? Environment.NewLine + "\tСтатья: " + violationInformation.ARTICLE : "",
                                (violationInformation.ORDER_JUDGMENT_KIND != null) ? "Вид решения по постановлению: " + violationInformation.ORDER_JUDGMENT_KIND : "");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                throw new ApplicationException("Возникла ошибка при разборе сообщения USMT типа R05. " + Platform.Common.ExceptionHelper.GetFullMessage(exception), exception);
            }

            return text;
        }

        /// <summary>
        /// Formats the status of a special product from an R06 body; a null body or null
        /// ProductInformation gives empty text.
        /// </summary>
        public string ResultTextR06(T_Body_R06 response, out string resultShort)
        {
            string text = string.Empty;
            resultShort = string.Empty;

            try
            {
                if (response != null && response.ProductInformation != null)
                {
                    // Ten status flags always print as Да or Нет; manufacturer, region, stolen
                    // status, stolen date and recording organization appear only when given.
                    text += string.Format(
                        "Сведения об спецпродукции:" + Environment.NewLine + Environment.NewLine + "\t{0}Похищена :{1}" + Environment.NewLine + "\tВыдана: {2}" + Environment.NewLine + "\tУтеряна: {3}" + Environment.NewLine + "\tСписана использованная: {4}" + Environment.NewLine + "\tСписана не использованная: {5}" + Environment.NewLine + "\tСписана испорченная: {6}" + Environment.NewLine + "\tУничтожена: {7}" + Environment.NewLine + "\tОприходована: {8}" + Environment.NewLine + "\tПередана изготовителю техники/ФТС: {9}{10}{11}" + Environment.NewLine + "\t" + (response.ProductInformation.STOLEN_PRODUCTS_DATESpecified ? "Дата хищения: {12}" + Environment.NewLine + "\t" : "") + "{13}" + Environment.NewLine + Environment.NewLine,
                        (response.ProductInformation.MANUFACTURER != null) ? "Изготовитель: " + response.ProductInformation.MANUFACTURER + Environment.NewLine + "\t" : "",
                        response.ProductInformation.IS_STOLEN ? "Да" : "Нет",
                        response.ProductInformation.IS_ISSUED ? "Да" : "Нет",
                        response.ProductInformation.IS_LOST ? "Да" : "Нет",
                        response.ProductInformation.USED_IS_WRITTEN_OF ? "Да" : "Нет",
                        response.ProductInformation.UNUSED_IS_WRITTEN_OF ? "Да" : "Нет",
                        response.ProductInformation.CORRUPTED_IS_WRITTEN_OF ? "Да" : "Нет",
                        response.ProductInformation.IS_DESTROYED ? "Да" : "Нет",
                        response.ProductInformation.IS_DEBIT ? "Да" : "Нет",
                        response.ProductInformation.IS_TRANSMITTED ? "Да" : "Нет",
                        (response.ProductInformation.REGION_CODE != null) ? Environment.NewLine + "\tКод субъекта РФ, в котором числится спецпродукция: " + response.ProductInformation.REGION_CODE : "",
                        (response.ProductInformation.STOLEN_PRODUCTS_STATUS != null) ? Environment.NewLine + "\tИнформация в едином реестре утраченной специальной продукции:" + Environment.NewLine + "\t\tТекущий статус: " + response.ProductInformation.STOLEN_PRODUCTS_STATUS : "",
                        response.ProductInformation.STOLEN_PRODUCTS_DATESpecified ? String.Format("{0:dd.MM.yyyy}", response.ProductInformation.STOLEN_PRODUCTS_DATE) : "",
                        (response.ProductInformation.STOLEN_PRODUCTS_AGENCY != null) ? "Организация, которая внесла запись: " + response.ProductInformation.STOLEN_PRODUCTS_AGENCY : "");
                    // The short text always prints the manufacturer label, with an empty value
                    // when null, unlike the long text, which omits the line.
                    resultShort = resultShort + string.Format(
                        "Сведения об спецпродукции:" + Environment.NewLine + "\tИзготовитель: {0}" + Environment.NewLine + "\tПохищена:{1}" + Environment.NewLine + "\tВыдана: {2}" + Environment.NewLine + "\tУтеряна: {3}",
                        response.ProductInformation.MANUFACTURER != null ? response.ProductInformation.MANUFACTURER : "",
                        response.ProductInformation.IS_STOLEN ? "Да" : "Нет",
                        response.ProductInformation.IS_ISSUED ? "Да" : "Нет",
                        response.ProductInformation.IS_LOST ? "Да" : "Нет");
                }
            }
            catch (Exception exception)
            {
                throw new ApplicationException("Возникла ошибка при разборе сообщения USMT типа R06. " + Platform.Common.ExceptionHelper.GetFullMessage(exception), exception);
            }

            return text;
        }

        /// <summary>
        /// Appends one block per claim: header fields, then, when ClaimContent exists, vehicle,
        /// factory numbers, passport, certificate, plate and deletion details built by nested
        /// string.Format calls, each collapsing to empty text when its object is null.
        /// </summary>
        public string ResultTextR07(T_Body_R07Claim[] response, out string resultShort)
        {
            string text = string.Empty;
            resultShort = string.Empty;

            try
            {
                if (response != null)
                {
                    foreach (T_Body_R07Claim claim in response)
                    {
                        // Claim number 0 and empty strings are skipped, while CLAIM_DATE and
                        // CLAIM_LOSS_DATE are always printed as dd.MM.yyyy, so a default DateTime
                        // shows as 01.01.0001.
                        text += string.Format(
                            "Реестр техники, имеющей ограничения по регистрации:" + Environment.NewLine + Environment.NewLine + "Сведения о заявке о включении данных в реестр:" + Environment.NewLine + "\t{0}{1}{2}{3}{4}{5}{6}{7}" + Environment.NewLine + Environment.NewLine,
                            claim.CLAIM_NUMBER != 0 ? String.Format("Номер заявки о включении данных в реестр: {0}" + Environment.NewLine + "\t", claim.CLAIM_NUMBER) : "",
                            String.Format("Дата включения заявки в реестр: {0:dd.MM.yyyy}" + Environment.NewLine + "\t", claim.CLAIM_DATE),
                            !string.IsNullOrEmpty(claim.CLAIM_AGENCY) ? String.Format("Наименование органа гостехнадзора внесшего заявку о включении данных в реестр: {0}" + Environment.NewLine + "\t", claim.CLAIM_AGENCY) : "",
                            !string.IsNullOrEmpty(claim.CLAIM_AGENCY_OPERATOR) ? String.Format("ФИО оператора информационной системы: {0}" + Environment.NewLine + "\t", claim.CLAIM_AGENCY_OPERATOR) : "",
                            !string.IsNullOrEmpty(claim.CLAIM_AGENCY_REGION_CODE) ? String.Format("Код региона органа гостехнадзора внесшего заявку о включении данных в реестр. Справочное: {0}" + Environment.NewLine + "\t", claim.CLAIM_AGENCY_REGION_CODE) : "",
                            String.Format("Дата хищения (дата обращения в правоохранительные органы): {0:dd.MM.yyyy}" + Environment.NewLine + "\t", claim.CLAIM_LOSS_DATE),
                            !string.IsNullOrEmpty(claim.CLAIM_COMMENT) ? String.Format("Примечание к заявке о включении данных в реестр: {0}" + Environment.NewLine + "\t", claim.CLAIM_COMMENT) : "",
                            claim.ClaimContent != null ? string.Format(
                                "Содержание заявки:" + Environment.NewLine + "\t\t{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}",
                                !string.IsNullOrEmpty(claim.ClaimContent.VEHICLE_TYPE) ? String.Format("Наименование машины: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.VEHICLE_TYPE) : "",
                                !string.IsNullOrEmpty(claim.ClaimContent.VEHICLE_TYPE_DICTIONARY) ? string.Format("Наименование машины. Справочное: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.VEHICLE_TYPE_DICTIONARY) : "",
                                !string.IsNullOrEmpty(claim.ClaimContent.VEHICLE_MODEL) ? String.Format("Марка машины: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.VEHICLE_MODEL) : "",
                                !string.IsNullOrEmpty(claim.ClaimContent.VEHICLE_ENGINE_MODEL) ? String.Format("Марка двигателя: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.VEHICLE_ENGINE_MODEL) : "",
                                claim.ClaimContent.VEHICLE_PRODUCTION_YEAR != 0 ? string.Format("Год выпуска: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.VEHICLE_PRODUCTION_YEAR) : "",
                                !string.IsNullOrEmpty(claim.ClaimContent.VEHICLE_COLOR) ? String.Format("Цвет: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.VEHICLE_COLOR) : "",
                                claim.ClaimContent.FactoryNumber != null ? String.Format(
                                    "{0}{1}{2}{3}{4}",
                                    !string.IsNullOrEmpty(claim.ClaimContent.FactoryNumber.VEHICLE_VIN) ? String.Format("Заводской номер машины (рамы) или VIN: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.FactoryNumber.VEHICLE_VIN) : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.FactoryNumber.VEHICLE_ENGINE_NUMBER) ? String.Format("Заводской номер двигателя: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.FactoryNumber.VEHICLE_ENGINE_NUMBER) : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.FactoryNumber.VEHICLE_GEARBOX_NUMBER) ? String.Format("Заводской номер КПП: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.FactoryNumber.VEHICLE_GEARBOX_NUMBER) : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.FactoryNumber.VEHICLE_FRONT_AXLE_NUMBER) ? String.Format("Заводской номер переднего моста: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.FactoryNumber.VEHICLE_FRONT_AXLE_NUMBER) : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.FactoryNumber.VEHICLE_REAR_AXLE_NUMBER) ? String.Format("Заводской номер заднего моста: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.FactoryNumber.VEHICLE_REAR_AXLE_NUMBER) : "") : "",
                                claim.ClaimContent.Passport != null ? string.Format(
                                    "{0}{1}{2}{3}{4}{5}",
                                    !string.IsNullOrEmpty(claim.ClaimContent.Passport.PASSPORT_STATE_SYMBOL) ? String.Format("Символ государственной принадлежности ПСМ. Справочное: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.Passport.PASSPORT_STATE_SYMBOL) : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.Passport.PASSPORT_SERIES) ? String.Format("Серия ПСМ: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.Passport.PASSPORT_SERIES) : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.Passport.PASSPORT_NUMBER) ? String.Format("Номер ПСМ: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.Passport.PASSPORT_NUMBER) : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.Passport.PASSPORT_AGENCY) ? String.Format("Организация выдавшая ПСМ: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.Passport.PASSPORT_AGENCY) : "",
                                    claim.ClaimContent.Passport.PASSPORT_DATESpecified ? string.Format("Дата выдачи ПСМ: {0:dd.MM.yyyy}" + Environment.NewLine + "\t\t", claim.ClaimContent.Passport.PASSPORT_DATE) : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.Passport.PASSPORT_NOTES) ? String.Format("Особые отметки ПСМ: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.Passport.PASSPORT_NOTES) : "") : "",
                                claim.ClaimContent.Certificate != null ? string.Format(
                                    "{0}{1}{2}{3}",
                                    !string.IsNullOrEmpty(claim.ClaimContent.Certificate.CERTIFICATE_SERIES) ? String.Format("Серия СОР: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.Certificate.CERTIFICATE_SERIES) : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.Certificate.CERTIFICATE_NUMBER) ? String.Format("Номер СОР: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.Certificate.CERTIFICATE_NUMBER) : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.Certificate.CERTIFICATE_AGENCY) ? String.Format("Организация выдавшая СОР: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.Certificate.CERTIFICATE_AGENCY) : "",
                                    claim.ClaimContent.Certificate.CERTIFICATE_DATESpecified ? String.Format("Дата выдачи СОР: {0:dd.MM.yyyy}" + Environment.NewLine + "\t\t", claim.ClaimContent.Certificate.CERTIFICATE_DATE) : "") : "",
                                claim.ClaimContent.StatePlate != null ? String.Format(
                                    "{0}{1}{2}",
                                    !string.IsNullOrEmpty(claim.ClaimContent.StatePlate.STATE_PLATE_SERIES) ? String.Format("Серия ГРЗ: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.StatePlate.STATE_PLATE_SERIES) : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.StatePlate.STATE_PLATE_NUMBER) ? String.Format("Номер ГРЗ: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.StatePlate.STATE_PLATE_NUMBER) : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.StatePlate.STATE_PLATE_REGION_CODE) ? String.Format("Код региона ГРЗ. Справочное: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.StatePlate.STATE_PLATE_REGION_CODE) : "") : "",
                                claim.ClaimContent.ClaimDeletion != null ? string.Format(
                                    "{0}{1}{2}{3}{4}{5}{6}{7}{8}",
                                    claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_NUMBER != 0 ? String.Format("Номер заявки об исключении данных из реестра: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_NUMBER) : "",
                                    String.Format("Дата исключения данных из реестра: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_DATE),
                                    !string.IsNullOrEmpty(claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_AGENCY) ? String.Format("Наименование органа гостехнадзора внесшего заявку об исключении данных из реестра: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_AGENCY) : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_AGENCY_OPERATOR) ? String.Format("ФИО оператора информационной системы: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_AGENCY_OPERATOR) : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_AGENCY_REGION_CODE) ? String.Format("Код региона органа гостехнадзора внесшего заявку об исключении данных из реестра. Справочное: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_AGENCY_REGION_CODE) : "",
                                    String.Format("Дата, когда найдено: {0:dd.MM.yyyy}" + Environment.NewLine + "\t\t", claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_FOUND_DATE),
                                    !string.IsNullOrEmpty(claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_FOUND_WHOM) ? String.Format("Наименование органа, кто нашел: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_FOUND_WHOM) : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_COMMENT) ? String.Format("Примечание к заявке об исключении данных из реестра: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_COMMENT) : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_STATUS) ? String.Format("Статус (причина исключения данных из реестра). Справочное: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_STATUS) : "") : ""
                                ) : "");
                        // The short text lists each claim's number and inclusion date.
                        resultShort = resultShort + string.Format(
                            "Сведения о заявке о включении данных в реестр:" + Environment.NewLine + Environment.NewLine + "\t{0}{1}",
                            claim.CLAIM_NUMBER != 0 ? String.Format("Номер заявки о включении данных в реестр: {0}" + Environment.NewLine + "\t", claim.CLAIM_NUMBER) : "",
                            String.Format("Дата включения заявки в реестр: {0:dd.MM.yyyy}" + Environment.NewLine + "\t", claim.CLAIM_DATE));
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures are wrapped with the R07 prefix and the original exception as
                // InnerException.
                throw new ApplicationException("Возникла ошибка при разборе сообщения USMT типа R07. " + Platform.Common.ExceptionHelper.GetFullMessage(exception), exception);
            }

            return text;
        }

        /// <summary>
        /// Like R07, but each claim's content is an array of blanks: the content heading is written
        /// once per claim and each blank's fields follow it.
        /// </summary>
        public string ResultTextR08(T_Body_R08Claim[] response, out string resultShort)
        {
            string text = string.Empty;
            resultShort = string.Empty;

            try
            {
                if (response != null)
                {
                    foreach (T_Body_R08Claim claim in response)
                    {
                        // The header block uses seven placeholders and ends without a blank line,
                        // so the content heading follows directly.
                        text += string.Format(
                            "Реестр утраченных и списанных бланков защищенной специальной продукции и государственных регистрационных знаков:" + Environment.NewLine + "Сведения о заявке о включении данных в реестр:" + Environment.NewLine + Environment.NewLine + "\t{0}{1}{2}{3}{4}{5}{6}",
                            claim.CLAIM_NUMBER != 0 ? String.Format("Номер заявки о включении данных в реестр: {0}" + Environment.NewLine + "\t", claim.CLAIM_NUMBER) : "",
                            String.Format("Дата включения заявки в реестр: {0:dd.MM.yyyy}" + Environment.NewLine + "\t", claim.CLAIM_DATE),
                            !string.IsNullOrEmpty(claim.CLAIM_AGENCY) ? String.Format("Наименование органа гостехнадзора внесшего заявку о включении данных в реестр: {0}" + Environment.NewLine + "\t", claim.CLAIM_AGENCY) : "",
                            !string.IsNullOrEmpty(claim.CLAIM_AGENCY_OPERATOR) ? String.Format("ФИО оператора информационной системы: {0}" + Environment.NewLine + "\t", claim.CLAIM_AGENCY_OPERATOR) : "",
                            !string.IsNullOrEmpty(claim.CLAIM_AGENCY_REGION_CODE) ? String.Format("Код региона органа гостехнадзора внесшего заявку о включении данных в реестр. Справочное: {0}" + Environment.NewLine + "\t", claim.CLAIM_AGENCY_REGION_CODE) : "",
                            String.Format("Дата хищения (дата обращения в правоохранительные органы): {0:dd.MM.yyyy}" + Environment.NewLine + "\t", claim.CLAIM_LOSS_DATE),
                            !string.IsNullOrEmpty(claim.CLAIM_COMMENT) ? String.Format("Примечание к заявке о включении данных в реестр: {0}" + Environment.NewLine + "\t", claim.CLAIM_COMMENT) : "");

                        // When ClaimContent is null, neither the heading nor any blank is written
                        // for this claim.
                        if (claim.ClaimContent != null)
                        {
                            text += "Содержание заявки:" + Environment.NewLine + Environment.NewLine + "\t\t";
                            foreach (T_Body_R08ClaimClaimContent claimClaimContent in claim.ClaimContent)
                            {
                                // Each blank adds its non-empty fields and, when present, the
                                // deletion details; the deletion date is concatenated directly, so
                                // it uses DateTime's default string form.
                                text += string.Format(
                                    "{0}{1}{2}{3}{4}{5}",
                                    !string.IsNullOrEmpty(claimClaimContent.BLANK_SPECIAL_PRODUCT_TYPE) ? "Наименование вида спецпродукции бланка: " + claimClaimContent.BLANK_SPECIAL_PRODUCT_TYPE + Environment.NewLine + "\t\t" : "",
                                    !string.IsNullOrEmpty(claimClaimContent.BLANK_STATE_SYMBOL) ? "Символ государственной принадлежности. Справочное: " + claimClaimContent.BLANK_STATE_SYMBOL + Environment.NewLine + "\t\t" : "",
                                    !string.IsNullOrEmpty(claimClaimContent.BLANK_SERIES) ? "Серия бланка: " + claimClaimContent.BLANK_SERIES + Environment.NewLine + "\t\t" : "",
                                    !string.IsNullOrEmpty(claimClaimContent.BLANK_NUMBER) ? "Номер бланка: " + claimClaimContent.BLANK_NUMBER + Environment.NewLine + "\t\t" : "",
                                    !string.IsNullOrEmpty(claimClaimContent.BLANK_REGION_CODE) ? "Код региона бланка (ГРЗ). Справочное: " + claimClaimContent.BLANK_REGION_CODE + Environment.NewLine + "\t\t" : "",
                                    claimClaimContent.ClaimDeletion != null ? string.Format(
                                        "{0}{1}{2}{3}{4}{5}{6}{7}{8}",
                                        claimClaimContent.ClaimDeletion.CLAIM_DELETION_NUMBER != 0 ? "Номер заявки об исключении данных из реестра: " + claimClaimContent.ClaimDeletion.CLAIM_DELETION_NUMBER + Environment.NewLine + "\t\t" : "",
                                        "Дата исключения данных из реестра: " + claimClaimContent.ClaimDeletion.CLAIM_DELETION_DATE + Environment.NewLine + "\t\t",
                                        !string.IsNullOrEmpty(claimClaimContent.ClaimDeletion.CLAIM_DELETION_AGENCY) ? "Наименование органа гостехнадзора внесшего заявку об исключении данных из реестра: " + claimClaimContent.ClaimDeletion.CLAIM_DELETION_AGENCY + Environment.NewLine + "\t\t" : "",
                                        !string.IsNullOrEmpty(claimClaimContent.ClaimDeletion.CLAIM_DELETION_AGENCY_OPERATOR) ? "ФИО оператора информационной системы: " + claimClaimContent.ClaimDeletion.CLAIM_DELETION_AGENCY_OPERATOR + Environment.NewLine + "\t\t" : "",
                                        !string.IsNullOrEmpty(claimClaimContent.ClaimDeletion.CLAIM_DELETION_AGENCY_REGION_CODE) ? "Код региона органа гостехнадзора внесшего заявку об исключении данных из реестра. Справочное: " + claimClaimContent.ClaimDeletion.CLAIM_DELETION_AGENCY_REGION_CODE + Environment.NewLine + "\t\t" : "",
                                        "Дата, когда найдено: " + string.Format("{0:dd.MM.yyyy}", claimClaimContent.ClaimDeletion.CLAIM_DELETION_FOUND_DATE) + Environment.NewLine + "\t\t",
                                        !string.IsNullOrEmpty(claimClaimContent.ClaimDeletion.CLAIM_DELETION_FOUND_WHOM) ? "Наименование органа, кто нашел: " + claimClaimContent.ClaimDeletion.CLAIM_DELETION_FOUND_WHOM + Environment.NewLine + "\t\t" : "",
                                        !string.IsNullOrEmpty(claimClaimContent.ClaimDeletion.CLAIM_DELETION_COMMENT) ? "Примечание к заявке об исключении данных из реестра: " + claimClaimContent.ClaimDeletion.CLAIM_DELETION_COMMENT + Environment.NewLine + "\t\t" : "",
                                        !string.IsNullOrEmpty(claimClaimContent.ClaimDeletion.CLAIM_DELETION_STATUS) ? "Статус (причина исключения данных из реестра). Справочное: " + claimClaimContent.ClaimDeletion.CLAIM_DELETION_STATUS + Environment.NewLine + "\t\t" : "") : "");
                            }
                        }

                        // The short text lists each claim's number and inclusion date.
                        resultShort = resultShort + string.Format(
                            "Сведения о заявке о включении данных в реестр:" + Environment.NewLine + Environment.NewLine + "\t{0}{1}",
                            claim.CLAIM_NUMBER != 0 ? "Номер заявки о включении данных в реестр: " + claim.CLAIM_NUMBER + Environment.NewLine + "\t" : "",
                            "Дата включения заявки в реестр: " + string.Format("{0:dd.MM.yyyy}", claim.CLAIM_DATE) + Environment.NewLine + "\t");
                    }
                }
            }
            catch (Exception exception)
            {
                throw new ApplicationException("Возникла ошибка при разборе сообщения USMT типа R08. " + Platform.Common.ExceptionHelper.GetFullMessage(exception), exception);
            }

            return text;
        }

        /// <summary>
        /// Appends one block per claim of an R09 body with header fields and, when present,
        /// document content and deletion details.
        /// </summary>
        public string ResultTextR09(T_Body_R09Claim[] response, out string resultShort)
        {
            string text = string.Empty;
            resultShort = string.Empty;

            try
            {
                if (response != null)
                {
                    foreach (T_Body_R09Claim claim in response)
                    {
                        // The content part is a single nested format with nine placeholders; a
                        // null ClaimContent collapses it, heading included, to empty text.
                        text += string.Format(
                            "Реестр недействительных документов:" + Environment.NewLine + "Сведения о заявке о включении данных в реестр:" + Environment.NewLine + Environment.NewLine + "\t{0}{1}{2}{3}{4}{5}{6}{7}" + Environment.NewLine + Environment.NewLine,
                            claim.CLAIM_NUMBER != 0 ? String.Format("Номер заявки о включении данных в реестр: {0}" + Environment.NewLine + "\t", claim.CLAIM_NUMBER) : "",
                            String.Format("Дата включения заявки в реестр: {0:dd.MM.yyyy}" + Environment.NewLine + "\t", claim.CLAIM_DATE),
                            !string.IsNullOrEmpty(claim.CLAIM_AGENCY) ? String.Format("Наименование органа гостехнадзора внесшего заявку о включении данных в реестр: {0}" + Environment.NewLine + "\t", claim.CLAIM_AGENCY) : "",
                            !string.IsNullOrEmpty(claim.CLAIM_AGENCY_OPERATOR) ? String.Format("ФИО оператора информационной системы: {0}" + Environment.NewLine + "\t", claim.CLAIM_AGENCY_OPERATOR) : "",
                            !string.IsNullOrEmpty(claim.CLAIM_AGENCY_REGION_CODE) ? String.Format("Код региона органа гостехнадзора внесшего заявку о включении данных в реестр. Справочное: {0}" + Environment.NewLine + "\t", claim.CLAIM_AGENCY_REGION_CODE) : "",
                            String.Format("Дата хищения (дата обращения в правоохранительные органы): {0:dd.MM.yyyy}" + Environment.NewLine + "\t", claim.CLAIM_LOSS_DATE),
                            !string.IsNullOrEmpty(claim.CLAIM_COMMENT) ? String.Format("Примечание к заявке о включении данных в реестр: {0}" + Environment.NewLine + "\t", claim.CLAIM_COMMENT) : "",
                            claim.ClaimContent != null ? "Содержание заявки:" + Environment.NewLine + Environment.NewLine + "\t\t" + string.Format(
                                "{0}{1}{2}{3}{4}{5}{6}{7}{8}",
                                !string.IsNullOrEmpty(claim.ClaimContent.DOCUMENT_SPECIAL_PRODUCT_TYPE) ? String.Format("Наименование вида спецпродукции документа: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.DOCUMENT_SPECIAL_PRODUCT_TYPE) : "",
                                !string.IsNullOrEmpty(claim.ClaimContent.DOCUMENT_STATE_SYMBOL) ? String.Format("Символ государственной принадлежности. Справочное: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.DOCUMENT_STATE_SYMBOL) : "",
                                !string.IsNullOrEmpty(claim.ClaimContent.DOCUMENT_SERIES) ? String.Format("Серия документа: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.DOCUMENT_SERIES) : "",
                                !string.IsNullOrEmpty(claim.ClaimContent.DOCUMENT_NUMBER) ? String.Format("Номер документа: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.DOCUMENT_NUMBER) : "",
                                !string.IsNullOrEmpty(claim.ClaimContent.DOCUMENT_REGION_CODE) ? String.Format("Код региона документа (ГРЗ). Справочное: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.DOCUMENT_REGION_CODE) : "",
                                !string.IsNullOrEmpty(claim.ClaimContent.DOCUMENT_AGENCY) ? String.Format("Наименование органа выдавшего документ: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.DOCUMENT_AGENCY) : "",
                                claim.ClaimContent.DOCUMENT_DATESpecified ? String.Format("Дата выдачи документа: {0:dd.MM.yyyy}" + Environment.NewLine + "\t\t", claim.ClaimContent.DOCUMENT_DATE) : "",
                                !string.IsNullOrEmpty(claim.ClaimContent.DOCUMENT_NOTES) ? String.Format("Особые отметки в документе: {0}" + Environment.NewLine + "\t\t", claim.ClaimContent.DOCUMENT_NOTES) : "",
                                claim.ClaimContent.ClaimDeletion != null ? string.Format(
                                    "{0}{1}{2}{3}{4}{5}{6}{7}{8}",
                                    claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_NUMBER != 0 ? "Номер заявки об исключении данных из реестра: " + claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_NUMBER + Environment.NewLine + "\t\t" : "",
                                    "Дата исключения данных из реестра: " + claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_DATE + Environment.NewLine + "\t\t",
                                    !string.IsNullOrEmpty(claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_AGENCY) ? "Наименование органа гостехнадзора внесшего заявку об исключении данных из реестра: " + claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_AGENCY + Environment.NewLine + "\t\t" : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_AGENCY_OPERATOR) ? "ФИО оператора информационной системы: " + claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_AGENCY_OPERATOR + Environment.NewLine + "\t\t" : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_AGENCY_REGION_CODE) ? "Код региона органа гостехнадзора внесшего заявку об исключении данных из реестра. Справочное: " + claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_AGENCY_REGION_CODE + Environment.NewLine + "\t\t" : "",
                                    "Дата, когда найдено: " + string.Format("{0:dd.MM.yyyy}", claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_FOUND_DATE) + Environment.NewLine + "\t\t",
                                    !string.IsNullOrEmpty(claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_FOUND_WHOM) ? "Наименование органа, кто нашел: " + claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_FOUND_WHOM + Environment.NewLine + "\t\t" : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_COMMENT) ? "Примечание к заявке об исключении данных из реестра: " + claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_COMMENT + Environment.NewLine + "\t\t" : "",
                                    !string.IsNullOrEmpty(claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_STATUS) ? "Статус (причина исключения данных из реестра). Справочное: " + claim.ClaimContent.ClaimDeletion.CLAIM_DELETION_STATUS + Environment.NewLine + "\t\t" : "") : "") : "");
                        // The short text lists each claim's number and inclusion date.
                        resultShort = resultShort + string.Format(
                            "Сведения о заявке о включении данных в реестр:" + Environment.NewLine + Environment.NewLine + "\t{0}{1}",
                            claim.CLAIM_NUMBER != 0 ? "Номер заявки о включении данных в реестр: " + claim.CLAIM_NUMBER + Environment.NewLine + "\t" : "",
                            "Дата включения заявки в реестр: " + string.Format("{0:dd.MM.yyyy}", claim.CLAIM_DATE) + Environment.NewLine + "\t");
                    }
                }
            }
            catch (Exception exception)
            {
                throw new ApplicationException("Возникла ошибка при разборе сообщения USMT типа R09. " + Platform.Common.ExceptionHelper.GetFullMessage(exception), exception);
            }

            return text;
        }

        /// <summary>
        /// Formats the status of one claim from an R10 body: the long text lists date, type,
        /// modification and agencies, and the short text gives number and date.
        /// </summary>
        public string ResultTextR10(T_Body_R10 response, out string resultShort)
        {
            string text = string.Empty;
            resultShort = string.Empty;

            try
            {
                if (response != null && response.ClaimStatus != null)
                {
                    T_Body_R10ClaimStatus claim = response.ClaimStatus;

                    // CLAIM_MODIFIED_DATE goes in through {0} with no format string, so it prints
                    // in the current culture's default date and time form rather than dd.MM.yyyy.
                    text += string.Format(
                        "Сведения о состоянии заявки о внесении изменений в реестры:" + Environment.NewLine + "Сведения о статусе заявки:" + Environment.NewLine + Environment.NewLine + "\t{0}{1}{2}{3}{4}{5}{6}{7}" + Environment.NewLine + Environment.NewLine,
                        String.Format("Дата заявки: {0:dd.MM.yyyy}" + Environment.NewLine + "\t", claim.CLAIM_DATE),
                        !string.IsNullOrEmpty(claim.CLAIM_TYPE) ? String.Format("Тип заявки: {0}" + Environment.NewLine + "\t", claim.CLAIM_TYPE) : "",
                        claim.CLAIM_MODIFIED_DATESpecified ? String.Format("Дата последнего изменения заявки: {0}" + Environment.NewLine + "\t", claim.CLAIM_MODIFIED_DATE) : "",
                        !string.IsNullOrEmpty(claim.CLAIM_STATUS) ? String.Format("Статус заявки. Справочное: {0}" + Environment.NewLine + "\t", claim.CLAIM_STATUS) : "",
                        !string.IsNullOrEmpty(claim.CLAIM_AGENCY) ? String.Format("Наименование органа гостехнадзора внесшего заявку: {0}" + Environment.NewLine + "\t", claim.CLAIM_AGENCY) : "",
                        !string.IsNullOrEmpty(claim.CLAIM_AGENCY_REGION_CODE) ? String.Format("Код региона органа гостехнадзора внесшего заявку: {0}" + Environment.NewLine + "\t", claim.CLAIM_AGENCY_REGION_CODE) : "",
                        !string.IsNullOrEmpty(claim.CLAIM_MODIFIED_AGENCY) ? String.Format("Наименование органа гостехнадзора внесшего последнее изменение по заявке: {0}" + Environment.NewLine + "\t", claim.CLAIM_MODIFIED_AGENCY) : "",
                        !string.IsNullOrEmpty(claim.CLAIM_MODIFIED_AGENCY_REGION_CODE) ? String.Format("Код региона органа гостехнадзора внесшего последнее изменение по заявке. Справочное: {0}" + Environment.NewLine + "\t", claim.CLAIM_MODIFIED_AGENCY_REGION_CODE) : "");
                    // The short text shows the claim number only when it is non-zero, followed by
                    // the claim date.
                    resultShort = resultShort + string.Format(
                        "Сведения о заявке о включении данных в реестр:" + Environment.NewLine + Environment.NewLine + "\t{0}{1}",
                        claim.CLAIM_NUMBER != 0 ? String.Format("Номер заявки о включении данных в реестр: {0}" + Environment.NewLine + "\t", claim.CLAIM_NUMBER) : "",
                        String.Format("Дата включения заявки в реестр: {0:dd.MM.yyyy}" + Environment.NewLine + "\t", claim.CLAIM_DATE));
                }
            }
            catch (Exception exception)
            {
                throw new ApplicationException("Возникла ошибка при разборе сообщения USMT типа R010. " + Platform.Common.ExceptionHelper.GetFullMessage(exception), exception);
            }

            return text;
        }

        /// <summary>
        /// Appends one block per vehicle passport from an R12 body, with optional document, owner
        /// and vehicle sections.
        /// </summary>
        public string ResultTextR12(T_Body_R12VehiclePassport[] response, out string resultShort)
        {
            string text = string.Empty;
            resultShort = string.Empty;

            try
            {
                if (response != null)
                {
                    foreach (T_Body_R12VehiclePassport passport in response)
                    {
                        // The vehicle template uses 26 placeholders, {0} to {25}; numeric measures
                        // appear only when their Specified flags are set, so VEHICLE_WIDTH prints
                        // only with VEHICLE_WIDTHSpecified true, and a production year of 0 is
                        // omitted.
                        text += string.Format(
                            "Сведения о выданном паспорте самоходной машины и другом виде техники:" + Environment.NewLine + "\t{0}{1}{2}" + Environment.NewLine + Environment.NewLine,
                            passport.DocumentInformation != null ? string.Format(
                                "Сведения о выданном документе:" + Environment.NewLine + "\t{0}{1}{2}",
                                !string.IsNullOrEmpty(passport.DocumentInformation.DOCUMENT_TYPE) ? String.Format("Тип документа: {0}" + Environment.NewLine + "\t", passport.DocumentInformation.DOCUMENT_TYPE) : "",
                                !string.IsNullOrEmpty(passport.DocumentInformation.DOCUMENT_NUMBER) ? String.Format("Номер документа: {0}" + Environment.NewLine + "\t", passport.DocumentInformation.DOCUMENT_NUMBER) : "",
                                String.Format("Дата создания документа: {0:dd.MM.yyyy}" + Environment.NewLine + "\t", passport.DocumentInformation.DOCUMENT_DATE_TIME)) : "",
                            passport.OwnerInformation != null ? string.Format(
                                "Сведения о владельце:" + Environment.NewLine + "\t{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}",
                                !string.IsNullOrEmpty(passport.OwnerInformation.OWNER_ORG_NAME) ? String.Format("Имя организации: {0}" + Environment.NewLine + "\t", passport.OwnerInformation.OWNER_ORG_NAME) : "",
                                !string.IsNullOrEmpty(passport.OwnerInformation.OWNER_INN) ? String.Format("ИНН: {0}" + Environment.NewLine + "\t", passport.OwnerInformation.OWNER_INN) : "",
                                !string.IsNullOrEmpty(passport.OwnerInformation.OWNER_LAST_NAME) ? String.Format("Фамилия: {0}" + Environment.NewLine + "\t", passport.OwnerInformation.OWNER_LAST_NAME) : "",
                                !string.IsNullOrEmpty(passport.OwnerInformation.OWNER_FIRST_NAME) ? String.Format("Имя: {0}" + Environment.NewLine + "\t", passport.OwnerInformation.OWNER_FIRST_NAME) : "",
                                !string.IsNullOrEmpty(passport.OwnerInformation.OWNER_MIDDLE_NAME) ? String.Format("Отчество: {0}" + Environment.NewLine + "\t", passport.OwnerInformation.OWNER_MIDDLE_NAME) : "",
                                !string.IsNullOrEmpty(passport.OwnerInformation.OWNER_DOC_CODE) ? String.Format("Код типа документа, удостоверяющего личность владельца: {0}" + Environment.NewLine + "\t", passport.OwnerInformation.OWNER_DOC_CODE) : "",
                                !string.IsNullOrEmpty(passport.OwnerInformation.OWNER_DOC_SERIES) ? String.Format("Серия документа: {0}" + Environment.NewLine + "\t", passport.OwnerInformation.OWNER_DOC_SERIES) : "",
                                !string.IsNullOrEmpty(passport.OwnerInformation.OWNER_DOC_NUMBER) ? String.Format("Номер документа: {0}" + Environment.NewLine + "\t", passport.OwnerInformation.OWNER_DOC_NUMBER) : "",
                                passport.OwnerInformation.OWNER_DAT_DOC != DateTime.MinValue ? String.Format("Дата выдачи документа: {0:dd.MM.yyyy}" + Environment.NewLine + "\t", passport.OwnerInformation.OWNER_DAT_DOC) : "",
                                !string.IsNullOrEmpty(passport.OwnerInformation.OWNER_GIVE_DOC) ? String.Format("Кем выдан документ: {0}" + Environment.NewLine + "\t", passport.OwnerInformation.OWNER_GIVE_DOC) : "",
                                !string.IsNullOrEmpty(passport.OwnerInformation.OWNER_ADDRESS) ? String.Format("Адрес: {0}" + Environment.NewLine + "\t", passport.OwnerInformation.OWNER_ADDRESS) : "") : "",
                            passport.VehicleInformation != null ? string.Format(
                                "Сведения о самоходной машине и другом виде техники" + Environment.NewLine + "\t{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}{12}{13}{14}{15}{16}{17}{18}{19}{20}{21}{22}{23}{24}{25}",
                                !string.IsNullOrEmpty(passport.VehicleInformation.VEHICLE_MRK_CODE) ? String.Format("Код марки: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_MRK_CODE) : "",
                                !string.IsNullOrEmpty(passport.VehicleInformation.VEHICLE_MODEL) ? String.Format("Модель: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_MODEL) : "",
                                passport.VehicleInformation.VEHICLE_PROD_YEAR != 0 ? String.Format("Год изготовления: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_PROD_YEAR) : "",
                                !string.IsNullOrEmpty(passport.VehicleInformation.VEHICLE_VIN) ? String.Format("Идентификационный номер (VIN): {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_VIN) : "",
                                !string.IsNullOrEmpty(passport.VehicleInformation.VEHICLE_BODY_NUMBER) ? String.Format("Номер кузова: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_BODY_NUMBER) : "",
                                !string.IsNullOrEmpty(passport.VehicleInformation.VEHICLE_CHASSIS_NUMBER) ? String.Format("Номер шасси (рамы): {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_CHASSIS_NUMBER) : "",
                                !string.IsNullOrEmpty(passport.VehicleInformation.VEHICLE_TYPE) ? String.Format("Код типа машины: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_TYPE) : "",
                                !string.IsNullOrEmpty(passport.VehicleInformation.VEHICLE_ENGINE_TYPE) ? String.Format("Код типа двигателя: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_ENGINE_TYPE) : "",
                                !string.IsNullOrEmpty(passport.VehicleInformation.VEHICLE_ENGINE_MODEL) ? String.Format("Модель двигателя: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_ENGINE_MODEL) : "",
                                !string.IsNullOrEmpty(passport.VehicleInformation.VEHICLE_ENGINE_NUMBER) ? String.Format("Номер двигателя: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_ENGINE_NUMBER) : "",
                                passport.VehicleInformation.VEHICLE_ENGINE_VOLUMESpecified ? String.Format("Рабочий объем двигателя (куб. см): {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_ENGINE_VOLUME) : "",
                                passport.VehicleInformation.VEHICLE_ENGINE_POWER_KWSpecified ? String.Format("Мощность двигателя в квт: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_ENGINE_POWER_KW) : "",
                                passport.VehicleInformation.VEHICLE_MAX_MASSSpecified ? String.Format("Разрешенная максимальная масса (кг): {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_MAX_MASS) : "",
                                passport.VehicleInformation.VEHICLE_MAXSPEEDSpecified ? String.Format("Максимальная скорость: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_MAXSPEED) : "",
                                !string.IsNullOrEmpty(passport.VehicleInformation.VEHICLE_BODY_COLOR) ? String.Format("Код цвета кузова (кабины): {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_BODY_COLOR) : "",
                                !string.IsNullOrEmpty(passport.VehicleInformation.VEHICLE_REG_COUNTRY) ? String.Format("Код страны государственной регистрации: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_REG_COUNTRY) : "",
                                !string.IsNullOrEmpty(passport.VehicleInformation.VEHICLE_MANUFACTURER_COUNTRY) ? String.Format("Код страны производства: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_MANUFACTURER_COUNTRY) : "",
                                !string.IsNullOrEmpty(passport.VehicleInformation.VEHICLE_MANUFACTURER) ? String.Format("Изготовитель: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_MANUFACTURER) : "",
                                !string.IsNullOrEmpty(passport.VehicleInformation.VEHICLE_MANUFACTURER_ADDR) ? String.Format("Адрес  изготовителя: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_MANUFACTURER_ADDR) : "",
                                !string.IsNullOrEmpty(passport.VehicleInformation.VEHICLE_NUMODOB) ? String.Format("Номер одобрения типа машины/ сертификата соответствия: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_NUMODOB) : "",
                                passport.VehicleInformation.VEHICLE_DATODOBSpecified ? string.Format("Дата выдачи одобрения типа машины /сертификата соответствия: {0:dd.MM.yyyy}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_DATODOB) : "",
                                !string.IsNullOrEmpty(passport.VehicleInformation.VEHICLE_ORGODOB) ? String.Format("Организация, выдавшая одобрение типа машины / сертификат соответствия: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_ORGODOB) : "",
                                !string.IsNullOrEmpty(passport.VehicleInformation.VEHICLE_VIDDVIG) ? String.Format("Код вида движителя: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_VIDDVIG) : "",
                                passport.VehicleInformation.VEHICLE_WIDTHSpecified ? String.Format("Ширина, мм: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_WIDTH) : "",
                                passport.VehicleInformation.VEHICLE_HEIGHTSpecified ? String.Format("Высота, мм: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_HEIGHT) : "",
                                passport.VehicleInformation.VEHICLE_LENGTHSpecified ? String.Format("Длина, мм: {0}" + Environment.NewLine + "\t", passport.VehicleInformation.VEHICLE_LENGTH) : "") : "");
                        // The short text gives a fixed heading and, when present, the document
                        // type and number for each passport.
                        resultShort = resultShort + string.Format(
                            "Сведения о выданных Федеральной таможенной службой РФ паспортах самоходных машин и других видов техники:" + Environment.NewLine + "\t{0}",
                            passport.DocumentInformation != null ? string.Format(
                                "Сведения о выданном паспорте самоходной машины и другом виде техники:" + Environment.NewLine + "\t{0}{1}",
                                !string.IsNullOrEmpty(passport.DocumentInformation.DOCUMENT_TYPE) ? String.Format("Тип документа: {0}" + Environment.NewLine + "\t", passport.DocumentInformation.DOCUMENT_TYPE) : "",
                                !string.IsNullOrEmpty(passport.DocumentInformation.DOCUMENT_NUMBER) ? String.Format("Номер документа: {0}" + Environment.NewLine + "\t", passport.DocumentInformation.DOCUMENT_NUMBER) : "") : "");
                    }
                }
            }
            catch (Exception exception)
            {
                throw new ApplicationException("Возникла ошибка при разборе сообщения USMT типа R12. " + Platform.Common.ExceptionHelper.GetFullMessage(exception), exception);
            }

            return text;
        }

        /// <summary>
        /// Appends one block per recycling deposit holding the form number and VIN when present;
        /// the short text is the same as the long text.
        /// </summary>
        public string ResultTextR13(T_Body_R13RecyclingDeposit[] response, out string resultShort)
        {
            string text = string.Empty;
            resultShort = string.Empty;

            try
            {
                if (response != null)
                {
                    foreach (T_Body_R13RecyclingDeposit deposit in response)
                    {
                        text += string.Format(
                            "Сведения об уплате утилизационного сбора на самоходные машины и прицепы к ним:" + Environment.NewLine + "\t{0}{1}" + Environment.NewLine + Environment.NewLine,
                            !string.IsNullOrEmpty(deposit.TPO_NUMBER) ? String.Format("Типографский номер бланка ТПО: {0}" + Environment.NewLine + "\t", deposit.TPO_NUMBER) : "",
                            !string.IsNullOrEmpty(deposit.VIN_KUZOV) ? String.Format("VIN, номер кузова, заводской номер: {0}" + Environment.NewLine + "\t", deposit.VIN_KUZOV) : "");
                    }

                    // Copying after the loop makes the short text contain every deposit; a null
                    // array leaves both texts empty.
                    resultShort = text;
                }
            }
            catch (Exception exception)
            {
                throw new ApplicationException("Возникла ошибка при разборе сообщения USMT типа R13. " + Platform.Common.ExceptionHelper.GetFullMessage(exception), exception);
            }

            return text;
        }

        /// <summary>
        /// Formats each error as a block with location, severity, code and name; Debug bytes, when
        /// present, are decoded as UTF-8 and added as an extra line. A null array gives empty text,
        /// which lets ResponseText omit the error part.
        /// </summary>
        public string ResultTextError(T_Error[] error)
        {
            string text = string.Empty;

            try
            {
                if (error != null)
                {
                    for (int i = 0; i < error.Length; i++)
                    {
                        // Null Location, Code and Name become empty strings after their labels, so
                        // every block keeps the same four lines.
                        text += string.Format(
                            "ОШИБКА!:" + Environment.NewLine + Environment.NewLine + "\tПозиция: {0}" + Environment.NewLine + "\tСтрогость: {1}" + Environment.NewLine + "\tКод: {2}" + Environment.NewLine + "\tНаименование: {3}{4}" + Environment.NewLine,
                            error[i].Location != null ? error[i].Location : "",
                            error[i].Severity,
                            error[i].Code != null ? error[i].Code : "",
                            error[i].Name != null ? error[i].Name : "",
                            error[i].Debug != null ? Environment.NewLine + "\tDebug: " + Encoding.UTF8.GetString(error[i].Debug) : "");
                    }
                }
            }
            catch (Exception exception)
            {
                throw new ApplicationException("Возникла ошибка при разборе сообщения об ошибке USMT" + Platform.Common.ExceptionHelper.GetFullMessage(exception), exception);
            }

            return text;
        }

        /// <summary>
        /// Upserts an inspection record inside the caller's unit of work, matching on
        /// NumDocRegional: a match is updated field by field from checkup and returned, otherwise
        /// checkup itself is added and returned. Nothing is saved here, so the caller must save uow
        /// for either change to persist.
        /// </summary>
        public USMTCheckupOperationCar FindUSMTCheckupOperationCar(USMTCheckupOperationCar checkup, UnitOfWorkBase uow)
        {
            try
            {
                // With more than one stored row sharing the number, FirstOrDefault picks one and
                // only that row is updated.
                USMTCheckupOperationCar car = uow.DbSet<USMTCheckupOperationCar>().FirstOrDefault(x => x.NumDocRegional == checkup.NumDocRegional);
                if (car != null)
                {
                    // Only the listed fields are copied; Id, NumDocRegional and any field not
                    // named here keep their stored values.
                    car.CertificateAgency = checkup.CertificateAgency;
                    car.CertificateDate = checkup.CertificateDate;
                    car.CertificateNumber = checkup.CertificateNumber;
                    car.CertificateSeries = checkup.CertificateSeries;
                    car.EngineNumber = checkup.EngineNumber;
                    car.InspectionActDate = checkup.InspectionActDate;
                    car.InspectionActNumber = checkup.InspectionActNumber;
                    car.InspectionAgency = checkup.InspectionAgency;
                    car.InspectionCertificateSeries = checkup.InspectionCertificateSeries;
                    car.InspectionCertificateNumber = checkup.InspectionCertificateNumber;
                    car.InspectionCertificateValidity = checkup.InspectionCertificateValidity;
                    car.InspectionDate = checkup.InspectionDate;
                    car.InspectionRegionCode = checkup.InspectionRegionCode;
                    car.Inspectorate_Id = checkup.Inspectorate_Id;
                    car.IsPassedTechnicalInspection = checkup.IsPassedTechnicalInspection;
                    car.Note = checkup.Note;
                    car.VIN = checkup.VIN;
                }
                else
                {
                    // The passed object itself becomes the new entity, so the caller's reference
                    // and the tracked entity are the same instance.
                    uow.DbSet<USMTCheckupOperationCar>().Add(checkup);
                }

                // The returned object is the one tracked by uow in both cases, so later edits to
                // it are picked up when the caller saves.
                return car != null ? car : checkup;
            }
            catch (Exception exception)
            {
                // Only the message text of the caught error is carried over; the new
                // ApplicationException has no inner exception.
                throw new ApplicationException("Ошибка при поиске и обновление существующей информации о прохождении ТО в других регионах: " + Platform.Common.ExceptionHelper.GetFullMessage(exception));
            }
        }

        /// <summary>
        /// Returns the Id of the automatic inspector for an inspectorate code, creating it and its
        /// role when needed. The inspectorate is found by code and the inspector by a login made of
        /// a fixed prefix and the code, so code 42 gives "autoInspector[Автоматический]/42". A
        /// missing inspectorate throws ApplicationException.
        /// </summary>
        public long GetUser(int? codeInspectorate)
        {
            Inspector inspector = null;
            using (UnitOfWorkPlatform uow = new UnitOfWorkPlatform())
            {
                Inspectorate inspectorat = new InspectorateDAO(uow).GetByCode(codeInspectorate);
                if (inspectorat != null)
                {
                    // A null code concatenates as an empty string, giving a login that ends with
                    // the slash.
                    inspector = new InspectorDAO(uow).Get("autoInspector[Автоматический]/" + codeInspectorate, inspectorat.Id);
                    if (inspector == null)
                    {
                        try
                        {
                            // The new inspector gets fixed name parts, the inspectorate link, the
                            // same login used for the lookup, and administrator rights;
                            // SaveChanges runs before its Id is read.
                            inspector = new InspectorDAO(uow).Create();
                            inspector.Surname = "Автоматический";
                            inspector.Firstname = ".";
                            inspector.Middlename = ".";
                            inspector.Post = "Создание автоматических операций";
                            inspector.Inspectorate_Id = inspectorat.Id;
                            inspector.Login = "autoInspector[Автоматический]/" + codeInspectorate;
                            inspector.Password = "<PASSWORD>";
                            inspector.IsAdministrator = true;
                            uow.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            // Creation failures are wrapped with the original exception kept as
                            // InnerException.
                            throw new ApplicationException("Возникла ошибка при создании инспектора Автоматический" + Platform.Common.ExceptionHelper.GetFullMessage(ex), ex);
                        }
                    }
                    // The role check runs every time, not only for a newly created inspector, and
                    // uses its own unit of work.
                    this.CheckAndCreateRole(codeInspectorate, inspector.Id);
                }
                else
                {
                    throw new ApplicationException("Не найдена инспекция в БД Эксперта.");
                }
            }

            // inspector is non-null here, because when the inspectorate is missing the method has
            // already thrown.
            return inspector.Id;
        }

        /// <summary>
        /// Gives the inspector one role if it has none yet: role Id 7 for code 0 and role Id 16 for
        /// any other code, including null, because a null int? is not equal to 0. An inspector that
        /// already has any role is left unchanged.
        /// </summary>
        public void CheckAndCreateRole(int? codeInspectorate, long id)
        {
            try
            {
                using (UnitOfWorkPlatform uow = new UnitOfWorkPlatform())
                {
                    if (new InspectorRoleDAO(uow).GetRoleByInspectorId(id).Count == 0)
                    {
                        InspectorRole iRole = new InspectorRoleDAO(uow).Create();
                        iRole.Inspector = new InspectorDAO(uow).GetById(id);
                        if (codeInspectorate == 0)
                        {
                            iRole.Role = new RoleDAO(uow).GetById(7);
                        }
                        else
                        {
                            iRole.Role = new RoleDAO(uow).GetById(16);
                        }
                        // The role is saved within this method's own unit of work, separately from
                        // any save done by GetUser.
                        uow.SaveChanges();
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure is rethrown as ApplicationException with only the message text of
                // the original error.
                throw new ApplicationException("Не найдена инспекция в БД Эксперта." + Platform.Common.ExceptionHelper.GetFullMessage(exception));
            }
        }

        /// <summary>
        /// Formats person and certificate blocks from every body entry and also copies their fields
        /// into a single USMTCommonCertificateOperation, which is saved in its own unit of work;
        /// object_id returns that record's Id. Later entries overwrite fields set by earlier ones,
        /// so with two certificates the saved record holds the second one's values.
        /// </summary>
        public string ResultTextI03(T_I03Body[] body, out string resultShortText, out long? object_id)
        {
            string text = string.Empty;
            resultShortText = string.Empty;
            object_id = null;
            try
            {
                // A null body saves nothing and leaves object_id null, while an empty array still
                // saves a record with no fields filled.
                if (body != null)
                {
                    USMTCommonCertificateOperation operationObject = new USMTCommonCertificateOperation();
                    foreach (T_I03Body certificate in body)
                    {
                        if (certificate.PersonInformation != null)
                        {
                            // Person lines are added only for non-null strings and for dates other
                            // than DateTime.MinValue.
                            text += string.Format(
                                "Информация о лице:{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}" + Environment.NewLine + Environment.NewLine,
                                certificate.PersonInformation.LAST_NAME != null ? Environment.NewLine + Environment.NewLine + "\tФамилия: " + certificate.PersonInformation.LAST_NAME : "",
                                certificate.PersonInformation.FIRST_NAME != null ? Environment.NewLine + "\tИмя: " + certificate.PersonInformation.FIRST_NAME : "",
                                certificate.PersonInformation.MIDDLE_NAME != null ? Environment.NewLine + "\tОтчество: " + certificate.PersonInformation.MIDDLE_NAME : "",
                                (certificate.PersonInformation.BIRTHDAY != DateTime.MinValue ? String.Format(Environment.NewLine + "\tДата рождения: {0:dd.MM.yyyy}", certificate.PersonInformation.BIRTHDAY) : ""),
                                certificate.PersonInformation.FULL_ADDRESS != null ? Environment.NewLine + "\tАдрес регистрации: " + certificate.PersonInformation.FULL_ADDRESS : "",
                                certificate.PersonInformation.INN != null ? Environment.NewLine + "\tИНН: " + certificate.PersonInformation.INN : "",
                                certificate.PersonInformation.SNILS != null ? Environment.NewLine + "\tСНИЛС: " + certificate.PersonInformation.SNILS : "",
                                certificate.PersonInformation.DOCUMENT_TYPE != null ? Environment.NewLine + "\tДокумент, удостоверяющий личность:" + certificate.PersonInformation.DOCUMENT_TYPE : "",
                                certificate.PersonInformation.DOCUMENT_SERIES != null ? Environment.NewLine + "\t\tСерия: " + certificate.PersonInformation.DOCUMENT_SERIES : "",
                                certificate.PersonInformation.DOCUMENT_NUMBER != null ? Environment.NewLine + "\t\tНомер: " + certificate.PersonInformation.DOCUMENT_NUMBER : "",
                                (certificate.PersonInformation.DOCUMENT_DATE != DateTime.MinValue ? String.Format(Environment.NewLine + "\t\tДата выдачи: {0:dd.MM.yyyy}", certificate.PersonInformation.DOCUMENT_DATE) : ""),
                                certificate.PersonInformation.DOCUMENT_AGENCY != null ? Environment.NewLine + "\t\tОрган, выдавший документ, удостоверяющий личность: " + certificate.PersonInformation.DOCUMENT_AGENCY : "");
                            // The short text keeps the name parts and birthday of each person
                            // block.
                            resultShortText = resultShortText + string.Format(
                                "Информация о лице:{0}{1}{2}{3}" + Environment.NewLine,
                                certificate.PersonInformation.LAST_NAME != null ? Environment.NewLine + Environment.NewLine + "\tФамилия: " + certificate.PersonInformation.LAST_NAME : "",
                                certificate.PersonInformation.FIRST_NAME != null ? Environment.NewLine + "\tИмя: " + certificate.PersonInformation.FIRST_NAME : "",
                                certificate.PersonInformation.MIDDLE_NAME != null ? Environment.NewLine + "\tОтчество: " + certificate.PersonInformation.MIDDLE_NAME : "",
                                (certificate.PersonInformation.BIRTHDAY != DateTime.MinValue ? String.Format(Environment.NewLine + "\tДата рождения: {0:dd.MM.yyyy}", certificate.PersonInformation.BIRTHDAY) : ""));
                            // Person fields are copied even when null, so a later entry with a
                            // person block replaces all of them.
                            operationObject.LastName = certificate.PersonInformation.LAST_NAME;
                            operationObject.FirstName = certificate.PersonInformation.FIRST_NAME;
                            operationObject.MiddleName = certificate.PersonInformation.MIDDLE_NAME;
                            operationObject.Birthday = certificate.PersonInformation.BIRTHDAY;
                            operationObject.FullAddress = certificate.PersonInformation.FULL_ADDRESS;
                            operationObject.Inn = certificate.PersonInformation.INN;
                            operationObject.Snils = certificate.PersonInformation.SNILS;
                            operationObject.DocumentType = certificate.PersonInformation.DOCUMENT_TYPE;
                            operationObject.DocumentSeries = certificate.PersonInformation.DOCUMENT_SERIES;
                            operationObject.DocumentNumber = certificate.PersonInformation.DOCUMENT_NUMBER;
                            operationObject.DocumentDate = certificate.PersonInformation.DOCUMENT_DATE;
                            operationObject.DocumentAgency = certificate.PersonInformation.DOCUMENT_AGENCY;
                        }
                        if (certificate.CertificateInformation != null)
                        {
                            // As in ResultTextR04, the category heading appears only when a
                            // category flag is true, while all ten Да/Нет lines are always
                            // written.
                            text += string.Format(
                                "Информация об удостоверение:{0}{1}{2}{3}{4}{5}{6}" + Environment.NewLine + "\t" + (certificate.CertificateInformation.IS_OLD_CATEGORY_A || certificate.CertificateInformation.IS_CATEGORY_A1 || certificate.CertificateInformation.IS_CATEGORY_A2 || certificate.CertificateInformation.IS_CATEGORY_A3 || certificate.CertificateInformation.IS_CATEGORY_A4 || certificate.CertificateInformation.IS_CATEGORY_B || certificate.CertificateInformation.IS_CATEGORY_C || certificate.CertificateInformation.IS_CATEGORY_D || certificate.CertificateInformation.IS_CATEGORY_E || certificate.CertificateInformation.IS_CATEGORY_F ? "Категории самоходных машин, на управление которыми выдано удостоверение:" + Environment.NewLine + "\t" : "") + "{7}{8}{9}{10}{11}{12}{13}{14}{15}{16}{17}" + Environment.NewLine + Environment.NewLine,
                                certificate.CertificateInformation.CERTIFICATE_SERIES != null ? Environment.NewLine + Environment.NewLine + "\tУдостоверение:" + Environment.NewLine + "\t\tСерия: " + certificate.CertificateInformation.CERTIFICATE_SERIES : "",
                                certificate.CertificateInformation.CERTIFICATE_NUMBER != null ? Environment.NewLine + "\t\tНомер: " + certificate.CertificateInformation.CERTIFICATE_NUMBER : "",
                                (certificate.CertificateInformation.CERTIFICATE_DATE != DateTime.MinValue ? string.Format(Environment.NewLine + "\t\tДата выдачи: {0:dd.MM.yyyy}", certificate.CertificateInformation.CERTIFICATE_DATE) : ""),
                                (certificate.CertificateInformation.CERTIFICATE_VALIDITYSpecified ? string.Format(Environment.NewLine + "\t\tУдостоверение действительно до: {0:dd.MM.yyyy}", certificate.CertificateInformation.CERTIFICATE_VALIDITY) : ""),
                                certificate.CertificateInformation.CERTIFICATE_AGENCY != null ? Environment.NewLine + "\t\tОрган: " + certificate.CertificateInformation.CERTIFICATE_AGENCY : "",
                                certificate.CertificateInformation.CERTIFICATE_REGION_CODE != null ? Environment.NewLine + "\t\tКод субъекта РФ, в котором было выдано удостоверение: " + certificate.CertificateInformation.CERTIFICATE_REGION_CODE : "",
                                certificate.CertificateInformation.CERTIFICATE_REGION_NAME != null ? Environment.NewLine + "\t\tНаименование субъекта РФ, в котором было выдано удостоверение: " + certificate.CertificateInformation.CERTIFICATE_REGION_NAME : "",
                                string.Format("\tА: {0}" + Environment.NewLine + "\t", certificate.CertificateInformation.IS_OLD_CATEGORY_A ? "Да" : "Нет"),
                                string.Format("\tА I: {0}" + Environment.NewLine + "\t", certificate.CertificateInformation.IS_CATEGORY_A1 ? "Да" : "Нет"),
                                string.Format("\tА II: {0}" + Environment.NewLine + "\t", certificate.CertificateInformation.IS_CATEGORY_A2 ? "Да" : "Нет"),
                                string.Format("\tА III: {0}" + Environment.NewLine + "\t", certificate.CertificateInformation.IS_CATEGORY_A3 ? "Да" : "Нет"),
                                string.Format("\tА IV: {0}" + Environment.NewLine + "\t", certificate.CertificateInformation.IS_CATEGORY_A4 ? "Да" : "Нет"),
                                string.Format("\tB: {0}" + Environment.NewLine + "\t", certificate.CertificateInformation.IS_CATEGORY_B ? "Да" : "Нет"),
                                string.Format("\tС: {0}" + Environment.NewLine + "\t", certificate.CertificateInformation.IS_CATEGORY_C ? "Да" : "Нет"),
                                string.Format("\tD: {0}" + Environment.NewLine + "\t", certificate.CertificateInformation.IS_CATEGORY_D ? "Да" : "Нет"),
                                string.Format("\tЕ: {0}" + Environment.NewLine + "\t", certificate.CertificateInformation.IS_CATEGORY_E ? "Да" : "Нет"),
                                string.Format("\tF: {0}" + Environment.NewLine + "\t", certificate.CertificateInformation.IS_CATEGORY_F ? "Да" : "Нет"),
                                certificate.CertificateInformation.SPECIAL_NOTES != null ? Environment.NewLine + "\tОсобые отметки: " + certificate.CertificateInformation.SPECIAL_NOTES : "");
                            // The short text keeps certificate series, number and date for each
                            // entry.
                            resultShortText = resultShortText + string.Format(
                                "Информация о выданных удостоверениях:{0}{1}{2}",
                                certificate.CertificateInformation.CERTIFICATE_SERIES != null ? Environment.NewLine + "\tУдостоверение:" + Environment.NewLine + "\t\tСерия: " + certificate.CertificateInformation.CERTIFICATE_SERIES : "",
                                certificate.CertificateInformation.CERTIFICATE_NUMBER != null ? Environment.NewLine + "\t\tНомер: " + certificate.CertificateInformation.CERTIFICATE_NUMBER : "",
                                (certificate.CertificateInformation.CERTIFICATE_DATE != DateTime.MinValue ? String.Format(Environment.NewLine + "\t\tДата: {0:dd.MM.yyyy}", certificate.CertificateInformation.CERTIFICATE_DATE) : ""));
                            operationObject.CertificateSeries = certificate.CertificateInformation.CERTIFICATE_SERIES;
                            operationObject.CertificateNumber = certificate.CertificateInformation.CERTIFICATE_NUMBER;
                            operationObject.CertificateDate = certificate.CertificateInformation.CERTIFICATE_DATE;
                            // CertificateValidity is assigned only when specified; otherwise it
                            // keeps the value an earlier entry set or its initial value.
                            if (certificate.CertificateInformation.CERTIFICATE_VALIDITYSpecified)
                            {
                                operationObject.CertificateValidity = certificate.CertificateInformation.CERTIFICATE_VALIDITY;
                            }
                            operationObject.CertificateAgency = certificate.CertificateInformation.CERTIFICATE_AGENCY;
                            operationObject.CertificateRegionCode = certificate.CertificateInformation.CERTIFICATE_REGION_CODE;
                            operationObject.CertificateRegionName = certificate.CertificateInformation.CERTIFICATE_REGION_NAME;
                            operationObject.IsOldCategoryA = certificate.CertificateInformation.IS_OLD_CATEGORY_A;
                            operationObject.IsCategoryA1 = certificate.CertificateInformation.IS_CATEGORY_A1;
                            operationObject.IsCategoryA2 = certificate.CertificateInformation.IS_CATEGORY_A2;
                            operationObject.IsCategoryA3 = certificate.CertificateInformation.IS_CATEGORY_A3;
                            operationObject.IsCategoryA4 = certificate.CertificateInformation.IS_CATEGORY_A4;
                            operationObject.IsCategoryB = certificate.CertificateInformation.IS_CATEGORY_B;
                            operationObject.IsCategoryC = certificate.CertificateInformation.IS_CATEGORY_C;
                            operationObject.IsCategoryD = certificate.CertificateInformation.IS_CATEGORY_D;
                            operationObject.IsCategoryE = certificate.CertificateInformation.IS_CATEGORY_E;
                            operationObject.IsCategoryF = certificate.CertificateInformation.IS_CATEGORY_F;
                            operationObject.SpecialNotes = certificate.CertificateInformation.SPECIAL_NOTES;
                        }
                    }
                    // The record is saved once, after all entries are processed, in a unit of work
                    // opened here.
                    using (UnitOfWorkPlatform uow = new UnitOfWorkPlatform())
                    {
                        uow.DbSet<USMTCommonCertificateOperation>().Add(operationObject);
                        uow.SaveChangesWithoutCheck();
                        // The Id is read after saving, so it holds the value assigned when the
                        // record was stored.
                        object_id = operationObject.Id;
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures, including those from saving, are wrapped with the original exception
                // as InnerException.
                throw new ApplicationException("Возникла ошибка при получение информационного сообщения УСМТ \"Информация о выдачи удостоверения\"." + Platform.Common.ExceptionHelper.GetFullMessage(exception), exception);
            }

            return text;
        }

        #endregion

        #region

        /// <summary>
        /// Maps each Ack value to a fixed Russian phrase; any value not listed falls through to
        /// "Ошибка получения результата". The result is never empty.
        /// </summary>
        public string GetResultByNumberAck(Ack ack)
        {
            if (ack == Ack.Accept)
            {
                return "Обработано успешно";
            }
            if (ack == Ack.Error)
            {
                return "Ошибка при обработке сообщения";
            }
            if (ack == Ack.Rejection)
            {
                return "Отказано обработки";
            }
            if (ack == Ack.Receipt)
            {
                return "Сообщение принято";
            }
            if (ack == Ack.SysErr)
            {
                return "Ошибка";
            }
            if (ack == Ack.UnReceipt)
            {
                return "Отказ в приёме сообщения";
            }
            return "Ошибка получения результата";
        }

        #endregion

        /// <summary>
        /// Throws ApplicationException naming fieldName when a non-empty value has the wrong
        /// length; null or empty values are never checked. Fixed-length mode requires exactly max
        /// characters; otherwise min and max are inclusive bounds, each skipped when null. Example:
        /// (4, 6, false) accepts "1234" and "123456" but rejects "123"; (null, 2, true) accepts
        /// "77" and rejects "7".
        /// </summary>
        private void ValidStringField(int? min, int? max, bool isFixLength, string fieldName, string value, bool isNull = false)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (isFixLength)
                {
                    // isNull only chooses between two fixed-length branches; with a non-null max,
                    // which every call in this class supplies, both require value.Length to equal
                    // max.
                    if (!isNull)
                    {
                        if (max != null)
                        {
                            if (value.Length != max)
                            {
                                throw new ApplicationException("Ошибка в количестве символов в поле " + fieldName);
                            }
                        }
                    }
                    else
                    {
                        // Comparing an int with a null int? is always unequal, so in this branch a
                        // null max would reject every non-empty value.
                        if (value.Length != max)
                        {
                            throw new ApplicationException("Ошибка в количестве символов в поле " + fieldName);
                        }
                    }
                }
                else
                {
                    // The lower bound is inclusive: with min 4, a 4-character value passes and a
                    // 3-character one throws.
                    if (min != null)
                    {
                        if (value.Length < min)
                        {
                            throw new ApplicationException("Ошибка в количестве символов в поле " + fieldName);
                        }
                    }
                    // The upper bound is inclusive: with max 255, a 255-character value passes and
                    // 256 characters throw.
                    if (max != null)
                    {
                        if (value.Length > max)
                        {
                            throw new ApplicationException("Ошибка в количестве символов в поле " + fieldName);
                        }
                    }
                }
            }
        }
    }
}
