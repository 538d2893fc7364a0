/*
 * Checks PlatformUSMTQueryInfo in both directions. The builder methods return XML strings, which
 * the tests parse with LINQ to XML and probe by element name. ResponseText turns a reply or
 * acknowledgement message into a full text and a short text. Builder inputs are mostly positional
 * string lists, so the order of the strings decides which element each value lands under. xUnit
 * creates a new instance of the class for each test, so the shared field q carries no state
 * between tests.
 */
namespace IS.DaldeNia.Platform.DAL.Common.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using IS.DaldeNia.Platform.Core.Data;
    using Xunit;

    /// <summary>
    /// USMT messages: queries and claims built and read back from their XML, replies turned into
    /// text.
    /// </summary>
    public class USMTQueryInfoTests
    {
        /// <summary>
        /// The tests expect ResponseText to break its lines with Environment.NewLine, so the
        /// expected strings are built with this value rather than a fixed "\r\n".
        /// </summary>
        private static readonly string NL = Environment.NewLine;
        private readonly PlatformUSMTQueryInfo q = new PlatformUSMTQueryInfo();

        /// <summary>
        /// Single throws when the element is missing or occurs more than once, so each Value
        /// assertion also checks that the element appears exactly once, at any depth, since
        /// Descendants searches the whole tree.
        /// </summary>
        private static string Value(string xml, string name)
        {
            return XDocument.Parse(xml).Descendants(name).Single().Value;
        }

        /// <summary>
        /// Presence check at any depth, used for optional elements and for the tag that names the
        /// message type.
        /// </summary>
        private static bool Has(string xml, string name)
        {
            return XDocument.Parse(xml).Descendants(name).Any();
        }

        /// <summary>
        /// One plate list feeds two builders: both must write the same three plate elements, and
        /// only the message-type tag differs (T_Q02 or T_Q03).
        /// </summary>
        [Fact]
        public void PlateQueries_PutSeriesNumberAndRegionUnderTheirElements()
        {
            // Positional input: index 0 is the series, 1 the number, 2 the region code.
            var plate = new List<string> { "АВ", "1234", "77" };
            string grz = q.AddQueryGRZ(plate, new[] { "RegistrationInformation" });
            string inspection = q.AddQueryTechnicalInspection(plate);

            // Message must be the very first thing in the string, so no XML declaration or leading
            // whitespace may come before it.
            Assert.StartsWith("<Message", grz);
            Assert.Equal("RegistrationInformation", Value(grz, "BlockName"));
            foreach (string xml in new[] { grz, inspection })
            {
                Assert.Equal("АВ", Value(xml, "GRZ_SERIES"));
                Assert.Equal("1234", Value(xml, "GRZ_NUMBER"));
                Assert.Equal("77", Value(xml, "GRZ_REGION_CODE"));
            }
            Assert.True(Has(grz, "T_Q02"));
            Assert.True(Has(inspection, "T_Q03"));
        }

        [Fact]
        public void VehicleQuery_PutsModelYearEngineNumberAndVinUnderTheirElements()
        {
            // The list order is VIN, engine number, model, not the order in the test name. The
            // year is passed as an int and must come back as the text "2015".
            string xml = q.AddQueryNumberedAggregates(2015, new List<string> { "X9L21230050012345", "ENG123", "МТЗ-82" }, null);

            Assert.Equal("2015", Value(xml, "VEHICLE_PRODUCTION_YEAR"));
            Assert.Equal("X9L21230050012345", Value(xml, "FactoryNumber_VEHICLE_VIN"));
            Assert.Equal("ENG123", Value(xml, "FactoryNumber_VEHICLE_ENGINE_NUMBER"));
            Assert.Equal("МТЗ-82", Value(xml, "VEHICLE_MODEL"));
            // A null last argument leaves out the whole ResponseControl element.
            Assert.False(Has(xml, "ResponseControl"));
        }

        [Fact]
        public void PhysicalPersonQuery_PutsPassportSeriesAndNumberUnderTheirElements()
        {
            // The last argument "PERSON_NAME" is expected back as the SortField value. The list
            // holds the name, then the passport series, then the passport number.
            string xml = q.AddQueryPhyPerson(new List<string> { "Иванов Иван Иванович", "12", "345678" }, new DateTime(1980, 3, 4), "PERSON_NAME");

            Assert.Equal("Иванов Иван Иванович", Value(xml, "PERSON_NAME"));
            // Only the date prefix is checked, so any time part the builder appends after the ISO
            // date is allowed.
            Assert.StartsWith("1980-03-04", Value(xml, "BIRTHDAY"));
            Assert.Equal("12", Value(xml, "UTMPASSPORT_SERIES"));
            Assert.Equal("345678", Value(xml, "UTMPASSPORT_NUMBER"));
            Assert.Equal("PERSON_NAME", Value(xml, "SortField"));
        }

        [Fact]
        public void LegalEntityQuery_PutsOgrnInnKppAndNameUnderTheirElements()
        {
            // Positional input: OGRN, INN, KPP, then the organisation name.
            string xml = q.AddQueryJurPerson(new List<string> { "1027700132195", "7707083893", "773601001", "ПАО Ромашка" }, null);

            Assert.Equal("1027700132195", Value(xml, "OGRN"));
            Assert.Equal("7707083893", Value(xml, "INN"));
            Assert.Equal("773601001", Value(xml, "KPP"));
            Assert.Equal("ПАО Ромашка", Value(xml, "ORG_NAME"));
            Assert.False(Has(xml, "ResponseControl"));
        }

        [Fact]
        public void MachinePassportQuery_PutsSeriesNumberDateAndSymbolUnderTheirElements()
        {
            // Each of the two block names becomes a child of the single BlockName element, which
            // the count of 2 below checks. The date is passed apart from the series, number and
            // symbol list.
            string xml = q.AddQueryPSM(new List<string> { "ВЕ", "123456", "RU" }, new DateTime(2019, 7, 1), new[] { "Owner", "Restrictions" });

            Assert.Equal("ВЕ", Value(xml, "PASSPORT_SERIES"));
            Assert.Equal("123456", Value(xml, "PASSPORT_NUMBER"));
            Assert.StartsWith("2019-07-01", Value(xml, "PASSPORT_DATE"));
            Assert.Equal("RU", Value(xml, "PASSPORT_SYMBOL"));
            Assert.Equal(2, XDocument.Parse(xml).Descendants("BlockName").Single().Elements().Count());
        }

        /// <summary>
        /// The flag alone decides whether DOCUMENT_DATE is written, even though a document date
        /// value is passed in both cases.
        /// </summary>
        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public void OwnerQuery_WritesTheDocumentDateOnlyWhenSpecified(bool dateSpecified, bool expected)
        {
            // Positional input: last name, first name, patronymic, INN, document series, document
            // number.
            var list = new List<string> { "Петров", "Пётр", "Петрович", "770123456789", "4510", "123456" };
            string xml = q.AddQueryPerson(list, new DateTime(1975, 1, 2), new DateTime(2005, 6, 7), dateSpecified);

            Assert.Equal("Петров", Value(xml, "LAST_NAME"));
            Assert.Equal("770123456789", Value(xml, "INN"));
            Assert.Equal("4510", Value(xml, "DOCUMENT_SERIES"));
            Assert.Equal("123456", Value(xml, "DOCUMENT_NUMBER"));
            Assert.Equal(expected, Has(xml, "DOCUMENT_DATE"));
        }

        [Fact]
        public void SpecialProductStatusAndDictionaryQueries_CarryTheirValues()
        {
            // Positional input: series, number, product type, region code.
            string product = q.AddQuerySpecialProducts(new List<string> { "АА", "1234", "ПСМ", "50" });
            Assert.Equal("АА", Value(product, "PRODUCT_SERIES"));
            Assert.Equal("1234", Value(product, "PRODUCT_NUMBER"));
            Assert.Equal("ПСМ", Value(product, "PRODUCT_TYPE"));
            Assert.Equal("50", Value(product, "PRODUCT_REGION_CODE"));

            // The int claim number 42 must appear as the text "42".
            Assert.Equal("42", Value(q.AddStatusClaim(42), "CLAIM_NUMBER"));
            Assert.Equal("COLORS", Value(q.AddDictionary("COLORS"), "DICTIONARY_NAME"));
        }

        [Theory]
        [InlineData("T_Q07")]
        [InlineData("T_Q08")]
        [InlineData("T_Q09")]
        [InlineData("T_Q12")]
        [InlineData("T_Q13")]
        public void PeriodQueries_SendTheStartDateOnlyWhenGiven(string tag)
        {
            // Method groups have no type of their own. The cast on one branch gives the nested
            // conditional a delegate type, and the other method groups then convert to it. All
            // five builders share the (DateTime? start, DateTime end) shape.
            Func<DateTime?, DateTime, string> build =
                tag == "T_Q07" ? q.AddRegistrationLimit :
                tag == "T_Q08" ? q.AddWrittenOffSpecDoc :
                tag == "T_Q09" ? q.AddInvalidDocuments :
                tag == "T_Q12" ? (Func<DateTime?, DateTime, string>)q.AddIssuedPSM : q.AddRecyclingTax;
            var end = new DateTime(2021, 12, 31);

            // A null start must drop START_DATE entirely while END_DATE is still written.
            string open = build(null, end);
            string range = build(new DateTime(2021, 1, 1), end);

            Assert.True(Has(open, tag));
            Assert.False(Has(open, "START_DATE"));
            Assert.StartsWith("2021-12-31", Value(open, "END_DATE"));
            Assert.StartsWith("2021-01-01", Value(range, "START_DATE"));
        }

        [Fact]
        public void DeletedRecord_PadsTheRegionToTwoDigits()
        {
            // The region is an int: 5 is written zero-padded as "05", while 100 is refused in the
            // over-long field test below, so only values that fit two digits pass.
            string xml = q.DeletedRecords("1001", "A-7", 5, new DateTime(2020, 2, 3), "Ошибка ввода");

            Assert.Equal("1001", Value(xml, "NUM_DOC_REGIONAL"));
            Assert.Equal("A-7", Value(xml, "NUM_DOC_ADDITIONAL"));
            Assert.Equal("05", Value(xml, "NUM_REGION"));
            Assert.Equal("Ошибка ввода", Value(xml, "DELETION_CAUSE"));
        }

        [Theory]
        [InlineData(0, "Серия ГРЗ")]
        [InlineData(1, "Наименование лица")]
        [InlineData(2, "Код региона")]
        public void TooLongField_IsRefusedNamingTheField(int kind, string field)
        {
            // Case 0 uses a three-letter series, refused where the two-letter one in the plate
            // test passes. Case 1 uses a 256-character name, with null passport parts. Case 2 uses
            // region 100, three digits.
            Action build =
                kind == 0 ? () => q.AddQueryGRZ(new List<string> { "АВС", "1234", "77" }, null) :
                kind == 1 ? (Action)(() => q.AddQueryPhyPerson(new List<string> { new string('Я', 256), null, null }, DateTime.Today, null)) :
                () => q.DeletedRecords("1", "2", 100, DateTime.Today, "x");

            // Assert.Throws matches the exact type, so a subclass of ApplicationException would
            // fail here.
            var ex = Assert.Throws<ApplicationException>(build);
            Assert.Equal("Ошибка в количестве символов в поле " + field, ex.Message);
        }

        [Fact]
        public void RestrictedMachineClaim_JoinsFactoryNumbersAndNamesAttachments()
        {
            // WorkNumber "123" and VehicleVin "XTA1" are expected joined with a slash under
            // VEHICLE_VIN. No certificate date is set, so CERTIFICATE_DATE must be absent.
            var item = new USMTCarRestrictionAboutRegistration
            {
                ClaimAgency = "Инспекция", ClaimAgencyOperator = "Оператор", ClaimAgencyRegionCode = "77",
                ClaimLossDate = new DateTime(2020, 4, 5), VehicleType = "Трактор", VehicleModel = "МТЗ-82",
                VehicleProductionYear = 2010, WorkNumber = "123", VehicleVin = "XTA1", PassportSeries = "ВЕ",
                PassportNumber = "123456", PassportDate = new DateTime(2010, 5, 6), StatePlateNumber = "1234"
            };
            // The first attachment has a stored path and bytes. The second has only a Type and is
            // still accepted; compare the empty Photocopy in the next test, which is refused.
            var photos = new List<Photocopy>
            {
                new Photocopy { Path = @"D:\store\USMTCarRestrictionAboutRegistration\7.png", Image = new byte[] { 1, 2 } },
                new Photocopy { Type = "JPG" }
            };

            string xml = q.USMTCarRestrictionAboutRegistration(item, photos);

            Assert.Equal("123/XTA1", Value(xml, "VEHICLE_VIN"));
            Assert.Equal("2010", Value(xml, "VEHICLE_PRODUCTION_YEAR"));
            Assert.Equal("МТЗ-82", Value(xml, "VEHICLE_MODEL"));
            Assert.StartsWith("2020-04-05", Value(xml, "CLAIM_LOSS_DATE"));
            Assert.StartsWith("2010-05-06", Value(xml, "PASSPORT_DATE"));
            Assert.False(Has(xml, "CERTIFICATE_DATE"));
            var names = XDocument.Parse(xml).Descendants("CLAIM_ATTACHMENT_FILENAME").Select(x => x.Value).ToArray();
            // For a path, the name keeps the part from the claim type's folder onward, dropping
            // "D:\store\". Without a path, the name is built from the claim type name plus the
            // lower-cased Type, so "JPG" gives ".jpg".
            Assert.Equal(new[] { @"USMTCarRestrictionAboutRegistration\7.png", "USMTCarRestrictionAboutRegistration.jpg" }, names);
            // The content is the Base64 form of the image bytes {1, 2}. Only the first
            // attachment's content is checked.
            Assert.Equal("AQI=", XDocument.Parse(xml).Descendants("CLAIM_ATTACHMENT_CONTENT").First().Value);
        }

        [Fact]
        public void BlankAndDocumentClaims_CarryTheirContentAndRefuseAPhotocopyWithoutPath()
        {
            var blank = new USMTWrittenOrStealingSpecialDocument
            {
                ClaimAgency = "Инспекция", ClaimLossDate = new DateTime(2020, 1, 2), BlankSpecialProductType = "ПСМ",
                BlankSeries = "ВЕ", BlankNumberStart = "100", BlankNumberEnd = "199", BlankRegionCode = "77"
            };
            // An empty attachment list is allowed.
            string blankXml = q.USMTWrittenOrStealingSpecialDocument(blank, new List<Photocopy>());
            Assert.Equal("100", Value(blankXml, "BLANK_NUMBER_START"));
            Assert.Equal("199", Value(blankXml, "BLANK_NUMBER_END"));
            Assert.Equal("ПСМ", Value(blankXml, "BLANK_SPECIAL_PRODUCT_TYPE"));
            // A Photocopy with neither Path nor Type is refused with a plain System.Exception.
            // Throws<Exception> matches that exact type only.
            var ex = Assert.Throws<Exception>(() => q.USMTWrittenOrStealingSpecialDocument(blank, new List<Photocopy> { new Photocopy() }));
            Assert.Equal("Не заполнен путь сохранения фотокопии.", ex.Message);

            var document = new USMTUnavailableDocuments
            {
                ClaimAgency = "Инспекция", ClaimLossDate = new DateTime(2020, 1, 2), DocumentSpecialProductType = "СОР",
                DocumentSeries = "АА", DocumentNumber = "654321", DocumentDate = new DateTime(2018, 8, 9)
            };
            string documentXml = q.UnavailableDocument(document, new List<Photocopy>());
            Assert.Equal("654321", Value(documentXml, "DOCUMENT_NUMBER"));
            Assert.StartsWith("2018-08-09", Value(documentXml, "DOCUMENT_DATE"));
        }

        [Theory]
        [InlineData(1, "T_D06")]
        [InlineData(2, "T_D07")]
        [InlineData(3, "T_D08")]
        public void ExclusionClaims_CarryTheClaimNumberAndFinder(int type, string tag)
        {
            // Blank numbers are set for every type, yet only type 2 must write BLANK_NUMBER_START.
            var item = new USMTExcludeDateFromTheRegistry
            {
                Type = type, ClaimNumber = 314, ClaimAgency = "Инспекция", ClaimFoundDate = new DateTime(2021, 3, 4),
                ClaimFoundWhom = "ОВД", ClaimStatus = "Найдено", BlankNumberStart = "10", BlankNumberEnd = "20"
            };
            // Type 1, 2 and 3 map to the three exclusion builders, whose messages carry T_D06,
            // T_D07 and T_D08 respectively.
            string xml = type == 1 ? q.ExcludeUSMTCarRestrictionAboutRegistration(item, new List<Photocopy>())
                : type == 2 ? q.ExcludeUSMTWrittenOrStealingSpecialDocument(item, new List<Photocopy>())
                : q.ExcludeUSMTUnavailableDocument(item, new List<Photocopy>());

            Assert.True(Has(xml, tag));
            Assert.Equal("314", Value(xml, "CLAIM_NUMBER"));
            Assert.Equal("ОВД", Value(xml, "CLAIM_FOUND_WHOM"));
            Assert.StartsWith("2021-03-04", Value(xml, "CLAIM_FOUND_DATE"));
            Assert.Equal(type == 2, Has(xml, "BLANK_NUMBER_START"));
        }

        private static string Reply(string tag, string body)
        {
            // Builds a successful reply: the tag is wrapped in Message, Ack is Accept, and the
            // body goes under Body, with no XML declaration.
            return "<Message><" + tag + "><Ack>Accept</Ack><Body>" + body + "</Body></" + tag + "></Message>";
        }

        /// <summary>
        /// Each expected string is split on '|' and each fragment need only appear somewhere in the
        /// text, so order is not checked. Dates are shown as dd.MM.yyyy, for example
        /// 2021-05-06T00:00:00 becomes 06.05.2021. True is shown as "Да". The T_R06 case expects
        /// "Утеряна: Нет" though its body has no loss flag. In T_R08 each repeated content element
        /// gives its own line.
        /// </summary>
        [Theory]
        [InlineData("T_R02", "<RegistrationInformation><REGISTRATION_STATUS>true</REGISTRATION_STATUS><REGISTRATION_REGION_CODE>77</REGISTRATION_REGION_CODE></RegistrationInformation>", "\tСостоит на учёте: Да|последнее регистрационное действие: 77")]
        [InlineData("T_R03", "<InspectionInformation><IS_PASSED_TECHNICAL_INSPECTION>true</IS_PASSED_TECHNICAL_INSPECTION><INSPECTION_DATE>2021-05-06T00:00:00</INSPECTION_DATE><INSPECTION_ACT_NUMBER>A-1</INSPECTION_ACT_NUMBER></InspectionInformation>", "Прошла последний технический осмотр: Да|Дата последнего технического осмотра: 06.05.2021|Номер: A-1")]
        [InlineData("T_R06", "<ProductInformation><MANUFACTURER>Гознак</MANUFACTURER><IS_ISSUED>true</IS_ISSUED><REGION_CODE>50</REGION_CODE></ProductInformation>", "Изготовитель: Гознак|Выдана: Да|Утеряна: Нет|числится спецпродукция: 50")]
        [InlineData("T_R07", "<T_Body_R07Claim><CLAIM_NUMBER>5</CLAIM_NUMBER><CLAIM_DATE>2020-01-02T00:00:00</CLAIM_DATE><ClaimContent><VEHICLE_MODEL>МТЗ-82</VEHICLE_MODEL><FactoryNumber><VEHICLE_VIN>XTA1</VEHICLE_VIN></FactoryNumber></ClaimContent></T_Body_R07Claim>", "Номер заявки о включении данных в реестр: 5|Дата включения заявки в реестр: 02.01.2020|Марка машины: МТЗ-82|VIN: XTA1")]
        [InlineData("T_R08", "<T_Body_R08Claim><CLAIM_NUMBER>6</CLAIM_NUMBER><ClaimContent><T_Body_R08ClaimClaimContent><BLANK_NUMBER>111</BLANK_NUMBER></T_Body_R08ClaimClaimContent><T_Body_R08ClaimClaimContent><BLANK_NUMBER>112</BLANK_NUMBER></T_Body_R08ClaimClaimContent></ClaimContent></T_Body_R08Claim>", "Номер заявки о включении данных в реестр: 6|Номер бланка: 111|Номер бланка: 112")]
        [InlineData("T_R09", "<T_Body_R09Claim><CLAIM_NUMBER>7</CLAIM_NUMBER><ClaimContent><DOCUMENT_NUMBER>654321</DOCUMENT_NUMBER><ClaimDeletion><CLAIM_DELETION_NUMBER>8</CLAIM_DELETION_NUMBER><CLAIM_DELETION_FOUND_DATE>2021-03-04T00:00:00</CLAIM_DELETION_FOUND_DATE></ClaimDeletion></ClaimContent></T_Body_R09Claim>", "Номер документа: 654321|Номер заявки об исключении данных из реестра: 8|Дата, когда найдено: 04.03.2021")]
        [InlineData("T_R10", "<ClaimStatus><CLAIM_NUMBER>9</CLAIM_NUMBER><CLAIM_DATE>2020-01-02T00:00:00</CLAIM_DATE><CLAIM_STATUS>Принята</CLAIM_STATUS></ClaimStatus>", "Дата заявки: 02.01.2020|Статус заявки. Справочное: Принята")]
        [InlineData("T_R12", "<T_Body_R12VehiclePassport><DocumentInformation><DOCUMENT_NUMBER>RU123</DOCUMENT_NUMBER></DocumentInformation><VehicleInformation><VEHICLE_PROD_YEAR>2019</VEHICLE_PROD_YEAR><VEHICLE_MAX_MASS>3500</VEHICLE_MAX_MASS></VehicleInformation></T_Body_R12VehiclePassport>", "Номер документа: RU123|Год изготовления: 2019|Разрешенная максимальная масса (кг): 3500")]
        [InlineData("T_R13", "<T_Body_R13RecyclingDeposit><TPO_NUMBER>10000000/1</TPO_NUMBER><VIN_KUZOV>XTA1</VIN_KUZOV></T_Body_R13RecyclingDeposit>", "Типографский номер бланка ТПО: 10000000/1|VIN, номер кузова, заводской номер: XTA1")]
        public void Reply_IsTurnedIntoText(string tag, string body, string expected)
        {
            // The short text is returned through the out parameter alongside the full text.
            string text = q.ResponseText(Reply(tag, body), out string shortText);

            foreach (string part in expected.Split('|'))
            {
                Assert.Contains(part, text);
            }
            // An accepted reply with data must start its short text with the success line and must
            // not carry the no-data line.
            Assert.StartsWith("Обработано успешно" + NL, shortText);
            Assert.DoesNotContain("Данные отсутствуют.", shortText);
        }

        [Fact]
        public void RegistrationReply_ShowsEachStolenDateUnderItsOwnFlagAndNoEmptyPatronymic()
        {
            string xml = Reply("T_R01",
                "<RegistrationInformation><REGISTRATION_STATUS>true</REGISTRATION_STATUS><CERTIFICATE_STOLEN_DOCUMENTS_STATUS>Похищен</CERTIFICATE_STOLEN_DOCUMENTS_STATUS><CERTIFICATE_STOLEN_DOCUMENTS_DATE>2020-05-05T00:00:00</CERTIFICATE_STOLEN_DOCUMENTS_DATE></RegistrationInformation>" +
                "<OwnerInformation><OWNER_TYPE>Физическое лицо</OWNER_TYPE><PHYSICAL_PERSON_LAST_NAME>Иванов</PHYSICAL_PERSON_LAST_NAME></OwnerInformation>");

            string text = q.ResponseText(xml, out string shortText);

            // The stolen date must follow its status on the next line, indented by two tabs.
            Assert.Contains("Текущий статус: Похищен" + NL + "\t\tДата хищения: 05.05.2020", text);
            Assert.Contains("Тип владельца: Физическое лицо", shortText);
            Assert.Contains("Фамилия: Иванов", text);
            // No patronymic element was sent, so no patronymic label may appear in either text.
            Assert.DoesNotContain("Отчество", text);
            Assert.DoesNotContain("Отчество", shortText);
        }

        [Fact]
        public void CertificateReply_ShowsTheDisqualificationPeriodOnlyWhenGiven()
        {
            string xml = Reply("T_R04",
                "<CertificateInformation><CERTIFICATE_SERIES>АА</CERTIFICATE_SERIES><CERTIFICATE_NUMBER>123456</CERTIFICATE_NUMBER><IS_CATEGORY_B>true</IS_CATEGORY_B>" +
                "<IS_DISQUALIFIED>true</IS_DISQUALIFIED><DISQUALIFICATION_DATE>2021-02-03T00:00:00</DISQUALIFICATION_DATE></CertificateInformation>");

            string text = q.ResponseText(xml, out string shortText);

            Assert.Contains("Серия: АА", shortText);
            Assert.Contains("Категории самоходных машин", text);
            // Category flags are listed under their heading, indented by one tab.
            Assert.Contains("\tB: Да", text);
            Assert.Contains("Лишен права управления: Да", text);
            Assert.Contains("Дата лишения права управления: 03.02.2021", text);
            // A disqualification date without a period must not produce the period line.
            Assert.DoesNotContain("Срок лишения права управления", text);
        }

        [Fact]
        public void ViolationReply_ShowsTheOrderDateAndNoNameLineWithoutAName()
        {
            string xml = Reply("T_R05",
                "<T_Body_R05ViolationInformation><ARTICLE>9.3</ARTICLE><ORDER_NUMBER>15</ORDER_NUMBER><ORDER_DATE>2020-02-01T00:00:00</ORDER_DATE></T_Body_R05ViolationInformation>");

            string text = q.ResponseText(xml, out string shortText);

            Assert.Contains("Дата постановления: 01.02.2020", text);
            Assert.Contains("Статья: 9.3", text);
            Assert.Contains("Номер постановления: 15", text);
            // Without a name element, the whole name line is left out rather than shown empty.
            Assert.DoesNotContain("Наименование юридического лица/ФИО", text);
        }

        [Fact]
        public void ErrorReplyAndAcknowledgement_AreTurnedIntoText()
        {
            string error = "<T_Error><Location>/Message/Q02</Location><Severity>2</Severity><Code>E042</Code><Name>Неверный формат</Name><Debug>ZGVidWc=</Debug></T_Error>";

            // A Receipt acknowledgement gives one fixed line. An UnReceipt acknowledgement gives a
            // refusal line followed by the error block. In both cases the short text equals the
            // full text.
            string ack = q.ResponseText("<Message><T_AK1><Ack>Receipt</Ack></T_AK1></Message>", out string ackShort);
            string ackError = q.ResponseText("<Message><T_AK1><Ack>UnReceipt</Ack><Error>" + error + "</Error></T_AK1></Message>", out string ackErrorShort);
            // A reply with Ack Error and no Body must end its short text with the no-data line.
            string replyError = q.ResponseText("<Message><T_R02><Ack>Error</Ack><Error>" + error + "</Error></T_R02></Message>", out string replyShort);

            Assert.Equal("Сообщение принято", ack);
            Assert.Equal(ack, ackShort);
            Assert.StartsWith("Отказ в приёме сообщения" + NL + "ОШИБКА!:", ackError);
            Assert.Equal(ackError, ackErrorShort);
            // Every part of the error is labelled, and the Debug part is expected in its decoded
            // form "debug".
            foreach (string part in new[] { "Позиция: /Message/Q02", "Строгость: 2", "Код: E042", "Наименование: Неверный формат", "Debug: debug" })
            {
                Assert.Contains(part, ackError);
                Assert.Contains(part, replyError);
            }
            Assert.StartsWith("Ошибка при обработке сообщения" + NL + "ОШИБКА!:", replyShort);
            Assert.EndsWith("Данные отсутствуют.", replyShort);
            // A query message, here a dictionary query, is not a reply, and ResponseText refuses
            // it with ApplicationException.
            Assert.Throws<ApplicationException>(() => q.ResponseText(q.AddDictionary("COLORS"), out replyShort));
        }
    }
}
