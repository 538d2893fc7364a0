/*
 * Runs person, operation, payment, tariff and form (special document) DAOs the way a calling
 * program does, in two styles. Tests that call NoServer.Set let a job run up to its connection to
 * SQL Server, then check what it left in memory, such as unchanged entity state or a hook that
 * never ran. Tests that pass the unreachable server name "nowhere" check rules worked out without
 * a server. Those rules read static _list caches, Current settings or appConfig.xml, which each
 * test sets and restores in finally. ChargeSettlingOperationDAO stands for a caller's subclass and
 * records its BeforeSaveOperation calls.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using IS.DaldeNia.Core.Data.Consts;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.Core.Data.Enum;
using IS.DaldeNia.DAL.Operation;
using IS.DaldeNia.Platform.DAL.Operation;
using Xunit;

namespace IS.DaldeNia.Platform.DAL.Common.Tests
{
    /// <summary>
    /// Persons, operations, payments, tariffs and special documents (forms), run as a calling program runs them.
    /// </summary>
    [Collection("Current")]
    public class PersonsOperationsTests
    {
        [Fact]
        public void SavingPersonWithNumberRunsToTheConnection()
        {
            NoServer.Set();
            Current.WorkplaceCode = 2;
            using (var unitOfWork = new UnitOfWorkPlatform())
            {
                var dao = new PersonDAOPlatform(unitOfWork);
                // Add only tracks the new person in the unit of work; nothing is written until
                // SaveWithNumber.
                var person = dao.Add(new Person { FactualAdres = "ул. Ленина, 1" });

                // The number is read inside the transaction from the persons of this workplace.
                NoServer.AssertConnectionFailure(Record.Exception(() => dao.SaveWithNumber(person)));
                // The failure at the connection leaves LastDateEdit unset on the tracked person.
                Assert.Null(person.LastDateEdit);
            }
        }

        [Fact]
        public void PersonGroupsAreAnyAndItsPhysicalAndLegalChildren()
        {
            using (var unitOfWork = new UnitOfWorkPlatform("nowhere", "db", "sa", "pw"))
            {
                var groups = new PersonDAOPlatform(unitOfWork).GetPersonGroupList();

                // The group list is built in memory, so it comes back even with an unreachable
                // server. It has ids 0, 1 and 2, the first of type Any and the other two with Any
                // as their parent.
                Assert.Equal(new long[] { 0, 1, 2 }, groups.Select(x => x.Id));
                Assert.Equal(PersonGroupType.Any, groups[0].Type);
                Assert.All(groups.Skip(1), g => Assert.Equal(PersonGroupType.Any, g.Parent));
            }
        }

        [Fact]
        public void BindingPaymentsToChargeRunsToTheConnection()
        {
            NoServer.Set();
            using (var unitOfWork = new UnitOfWorkPlatform())
            {
                // The charge carries its fee type with a code and a budget code, and starts with
                // no payments.
                var charge = new PaidAction { Id = 5, Price = 500m, PaidActionType = new PaidActionType { Code = "01", KBK = "18811690050056000140" } };
                string errorMessage = null;

                // The fee types, document types and budget codes are read first, then the person's open documents.
                NoServer.AssertConnectionFailure(Record.Exception(() =>
                    new PaymentDAO(unitOfWork).AutoAddPaidAction(new List<PaidAction> { charge }, 77000001000000001L, null, out errorMessage)));
                // No payment is bound to the charge when the reads fail.
                Assert.Empty(charge.Payment);
            }
        }

        /// <summary>
        /// An operation DAO as a calling program writes it: it settles the charges before the final commit.
        /// </summary>
        private class ChargeSettlingOperationDAO : OperationDAOPlatform
        {
            /// <summary>
            /// Each BeforeSaveOperation call is kept as "old-&gt;new of operation". A null id
            /// concatenates as empty text, so a charge 5 replacing none on operation 12 gives
            /// "-&gt;5 of 12".
            /// </summary>
            public readonly List<string> Settled = new List<string>();

            public ChargeSettlingOperationDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

            /// <summary>
            /// Overrides the hook OperationDAOPlatform calls during Save; here it only records its
            /// arguments.
            /// </summary>
            protected override void BeforeSaveOperation(long? charge_Id, long? oldCharge_Id, long operation_Id)
            {
                Settled.Add(oldCharge_Id + "->" + charge_Id + " of " + operation_Id);
            }

            /// <summary>
            /// Exposes the protected DbSetView so its SQL can be read through ToString.
            /// </summary>
            public IQueryable<Core.Data.Operation> View { get { return DbSetView; } }
        }

        [Fact]
        public void OperationSavedThroughCallersDaoRunsToTheConnectionBeforeItsCharges()
        {
            NoServer.Set();
            using (var unitOfWork = new UnitOfWorkPlatform())
            {
                var dao = new ChargeSettlingOperationDAO(unitOfWork);
                // Add tracks the operation as Added. The charge is attached through the PaidAction
                // collection and names fee type 1 by id only.
                var operation = dao.Add(new Core.Data.Operation { OperationDate = new DateTime(2024, 3, 1), Person_Id = 3, Inspector_Id = 4 });
                operation.PaidAction.Add(new PaidAction { Price = 500m, PaidActionType_Id = 1 });
                string errorMessage = null;
                IAbstractOperationDAO<Core.Data.Operation> saver = dao;

                // Payments are bound first (the fee types are read), then the forms' states, the commit,
                // and only then the caller's BeforeSaveOperation with the new operation's Id.
                NoServer.AssertFailsAtConnection(() =>
                    saver.Save(operation, 4, false, out errorMessage, 77000001000000001L, null, 5, null, false));
                // The hook never ran, and the operation is still Added in the context.
                Assert.Empty(dao.Settled);
                Assert.Equal(System.Data.Entity.EntityState.Added, dao.GetState(operation));
                // Change tracking switched off for the save is on again after the failure.
                Assert.True(unitOfWork.AutoDetectChangesEnabled);
            }
        }

        [Fact]
        public void OperationRulesThatNeedNoServer()
        {
            NoServer.Set();
            using (var unitOfWork = new UnitOfWorkPlatform())
            {
                var dao = new ChargeSettlingOperationDAO(unitOfWork);
                string errorMessage;
                // hookRan is set only by the delegate passed to SaveWithDelegate.
                bool hookRan = false;

                // An operation dated before 18.04.1958 is refused before anything is read.
                var early = Assert.Throws<ApplicationException>(() => dao.SaveWithDelegate(new Core.Data.Operation { OperationDate = new DateTime(1958, 4, 17) },
                    4, false, out errorMessage, 1, null, 5, null, () => hookRan = true));
                // The message is matched exactly; 17 April 1958 is one day before the earliest
                // allowed date, and neither the delegate nor the hook ran.
                Assert.Equal("Дата операции не может быть меньше 18.04.1958.", early.Message);
                Assert.False(hookRan);
                Assert.Empty(dao.Settled);

                // Operations are read with each form's block and subtype.
                var sql = dao.View.ToString();
                // Each name is a table the operations query joins in.
                Assert.Contains("[dbo].[OperationSpecialDocumentSet]", sql);
                Assert.Contains("[dbo].[SpecialDocumentSet]", sql);
                Assert.Contains("[dbo].[SpecialDocumentBlockSet]", sql);
                Assert.Contains("[dbo].[SubtypeSet]", sql);

                // Deleting first reads the submitted documents (to drop their photocopies) through a unit of work of its own.
                NoServer.AssertFailsAtConnection(() => dao.Delete(7));
                // Undoing the forms' issue wraps whatever fails, keeping the cause.
                var undo = Record.Exception(() => dao.UndoSpecialDocumentIssue(7));
                // The message is the wrapper's own text; the connection error sits in its inner
                // chain.
                Assert.Equal("Откат бланков спецпродукции при удалении: возникли непредвиденные проблемы", undo.Message);
                // Throwing the captured exception again inside the job lets
                // AssertFailsAtConnection walk its inner exceptions down to the SqlException or
                // EntityException.
                NoServer.AssertFailsAtConnection(() => { throw undo; });
            }
        }

        [Fact]
        public void OnlyRegion48RestrictsCreatingOperationsByOption139()
        {
            // The static option list and the Current values are saved here and restored in
            // finally, because the test replaces them and other tests share them.
            var saved = PlatformRegionOptionDAO._list;
            var savedCodes = new[] { Current.InspectorateCode, Current.RegionCode };
            var savedInspector = Current.Inspector;
            // Option 139 is turned on with ValueData "1". With an unreachable server, this list is
            // what the check reads.
            var option = new RegionOption { OptionType_Id = 139, ValueData = "1", OptionType = new OptionType() };
            PlatformRegionOptionDAO._list = new List<RegionOption> { option };
            Current.InspectorateCode = 7;
            Current.Inspector = new Inspector { Id = 4 };
            try
            {
                using (var unitOfWork = new UnitOfWorkPlatform("nowhere", "db", "sa", "pw"))
                {
                    var dao = new ChargeSettlingOperationDAO(unitOfWork);
                    // In region 47, creating is allowed whatever the option says.
                    Current.RegionCode = 47;
                    Assert.True(dao.CanCreateOperation());

                    // In region 48 with the option on, only an inspector allowed to always create may.
                    Current.RegionCode = 48;
                    Assert.False(dao.CanCreateOperation());
                    // The inspector's IsAllowAlwaysCreateOperation flag lets them create despite
                    // the option.
                    Current.Inspector.IsAllowAlwaysCreateOperation = true;
                    Assert.True(dao.CanCreateOperation());
                    Current.Inspector.IsAllowAlwaysCreateOperation = false;
                    // With ValueData "0" the option is off, so an inspector without the flag may
                    // create again.
                    option.ValueData = "0";
                    Assert.True(dao.CanCreateOperation());
                }
            }
            finally
            {
                PlatformRegionOptionDAO._list = saved;
                Current.InspectorateCode = savedCodes[0];
                // savedCodes is an int array, so the region code is cast back to byte.
                Current.RegionCode = (byte)savedCodes[1];
                Current.Inspector = savedInspector;
            }
        }

        /// <summary>
        /// Builds a fee type with only the fields the selections below read: id, action type,
        /// active flag, budget code and payment group.
        /// </summary>
        private static PaidActionType Tariff(long id, long? actionType, bool active, string kbk = null, long? group = null)
        {
            return new PaidActionType { Id = id, ActionType_Id = actionType, IsActive = active, KBK = kbk, PaymentGroup_Id = group };
        }

        [Fact]
        public void TariffIsChosenFromTheLoadedList()
        {
            using (var unitOfWork = new UnitOfWorkPlatform("nowhere", "db", "sa", "pw"))
            {
                // The static list is swapped in so every selection below is made in memory, and
                // restored in finally.
                var saved = PaidActionTypeDAO._list;
                PaidActionTypeDAO._list = new List<PaidActionType>
                {
                    Tariff(1, PlatformActionTypeConsts.IssueOrContinueActOfCheckup, true),
                    Tariff(2, PlatformActionTypeConsts.IssueOrContinueActOfCheckup, false),
                    Tariff(3, PlatformActionTypeConsts.IssuePsm, true, null, 3),
                    Tariff(4, PlatformActionTypeConsts.ChangePsmRegistration, true, null, 3),
                    Tariff(5, PlatformActionTypeConsts.IssueSvr, true, null, 1),
                    Tariff(6, PlatformActionTypeConsts.Resolution, true, "18811690050056000140", 1),
                    Tariff(7, PlatformActionTypeConsts.Resolution, false, "18811690050056000140", 1),
                    Tariff(8, PlatformActionTypeConsts.PracticalExam, true),
                    Tariff(9, PlatformActionTypeConsts.TheoryExamOnPDD, true),
                };
                try
                {
                    var dao = new PaidActionTypeDAO(unitOfWork);

                    // By operation type: only active tariffs of the matching action type.
                    Assert.Equal(new long[] { 1 }, dao.GetByOperationTypeId(PlatformOperationTypeConsts.CheckupOperation).Select(x => x.Id));
                    // The duplicate checkup takes the same active tariff 1; tariff 2, of the same
                    // action type, is inactive.
                    Assert.Equal(new long[] { 1 }, dao.GetByOperationTypeId(PlatformOperationTypeConsts.CheckupDuplicateOperation).Select(x => x.Id));
                    // Operation type 25 (written as a number) takes both PSM action types.
                    Assert.Equal(new long[] { 3, 4 }, dao.GetByOperationTypeId(25L).Select(x => x.Id));
                    // The exam complex takes the practical and theory exam tariffs, 8 and 9.
                    Assert.Equal(new long[] { 8, 9 }, dao.GetByOperationTypeId(PlatformOperationTypeConsts.ExamComplex).Select(x => x.Id));
                    // An operation type with no mapping gives an empty list.
                    Assert.Empty(dao.GetByOperationTypeId(-1));

                    // Car registration: registration action types of payment group 3 only.
                    Assert.Equal(new long[] { 4 }, dao.GetForCarRegistration().Select(x => x.Id));
                    // For penalties only the active Resolution tariff 6 comes back; tariff 7 is
                    // inactive.
                    Assert.Equal(new long[] { 6 }, dao.GetForPenalty().Select(x => x.Id));

                    // Administrative violation tariffs by budget code: null, not empty, when none match.
                    Assert.Equal(new long[] { 6 }, dao.GetForAdministrativeViolation(PlatformActionTypeConsts.Resolution, "18811690050056000140").Select(x => x.Id));
                    // Without the active check, the inactive tariff 7 of the same budget code
                    // comes back too.
                    Assert.Equal(new long[] { 6, 7 }, dao.GetForAdministrativeViolationWithoutActiveCheck(PlatformActionTypeConsts.Resolution, "18811690050056000140").Select(x => x.Id));
                    // A budget code no tariff has, or a null one, gives null rather than an empty
                    // list, so callers must check for null.
                    Assert.Null(dao.GetForAdministrativeViolation(PlatformActionTypeConsts.Resolution, "00000000000000000000"));
                    Assert.Null(dao.GetForAdministrativeViolation(PlatformActionTypeConsts.Resolution, null));
                    Assert.Empty(dao.Get2(2));
                }
                finally
                {
                    PaidActionTypeDAO._list = saved;
                }
            }
        }

        [Fact]
        public void CheckupCategoryComesFromTheFirstCheckupCharge()
        {
            using (var unitOfWork = new UnitOfWorkPlatform("nowhere", "db", "sa", "pw"))
            {
                var dao = new PaidActionTypeDAO(unitOfWork);
                var charges = new List<PaidAction>
                {
                    new PaidAction { PaidActionType = Tariff(1, PlatformActionTypeConsts.IssuePsm, true) },
                    // A charge whose type is not loaded is told by its fee type id.
                    new PaidAction { PaidActionType_Id = PlatformPaidActionTypeConsts.CheckupTrailer },
                    new PaidAction { PaidActionType = Tariff(2, PlatformActionTypeConsts.CheckupB, true) },
                };

                // The first checkup charge decides. The trailer charge, known only by its fee type
                // id, comes before the CheckupB one and gives "ПРИЦЕП".
                Assert.Equal("ПРИЦЕП", dao.GetCategoryByPaidActionType(charges));
                // Skipping the first two charges leaves the CheckupB one, giving "B".
                Assert.Equal("B", dao.GetCategoryByPaidActionType(charges.Skip(2).ToList()));
                // With no checkup charge the category is an empty string, not null.
                Assert.Equal("", dao.GetCategoryByPaidActionType(charges.Take(1).ToList()));
            }
        }

        /// <summary>
        /// Builds a form with Id 10, number 150 and block series AB, adding its states in the order
        /// given.
        /// </summary>
        private static SpecialDocument LoadedForm(params SpecialDocumentState[] states)
        {
            var form = new SpecialDocument { Id = 10, Number = 150, SpecialDocumentBlock = new SpecialDocumentBlock { Id = 3, Serie = "AB" } };
            foreach (var s in states)
                form.SpecialDocumentState.Add(s);
            return form;
        }

        /// <summary>
        /// Sets both the state type id and the state type with its level, so code reading either
        /// sees the same type.
        /// </summary>
        private static SpecialDocumentState State(long id, SpecialDocumentStateTypeEnum type, int level, DateTime date)
        {
            return new SpecialDocumentState
            {
                Id = id,
                ChangeDate = date,
                SpecialDocumentStateType_Id = (long)type,
                SpecialDocumentStateType = new SpecialDocumentStateType { Id = (long)type, Level = level }
            };
        }

        [Fact]
        public void IssuingAndSpoilingFormRunToTheConnectionAfterTheDateRule()
        {
            NoServer.Set();
            var found = new DateTime(2024, 3, 1, 10, 0, 0);
            using (var unitOfWork = new UnitOfWorkPlatform())
            {
                var dao = new SpecialDocumentPlatformDAO(unitOfWork);
                var inspector = new Inspector { Id = 4, Login = "ivanov" };
                // The current state is FoundASpecialDocument at 10:00 on 1 March 2024, after a
                // Receipt the day before.
                var form = LoadedForm(State(1, SpecialDocumentStateTypeEnum.Receipt, 1, found.AddDays(-1)),
                                      State(2, SpecialDocumentStateTypeEnum.FoundASpecialDocument, 2, found));

                // The issue must come after the current state.
                var early = Assert.Throws<ApplicationException>(() => dao.Issue(form, inspector, found));
                // An issue at the very time of the current state is refused. The message carries
                // that state's date, and the form keeps its two states.
                Assert.Contains("01.03.2024 10:00:00", early.Message);
                Assert.Equal(2, form.SpecialDocumentState.Count);

                // A later issue reads the Issued state type; the read is wrapped with its message.
                var issue = Record.Exception(() => dao.Issue(form, inspector, found.AddHours(1)));
                Assert.IsType<ApplicationException>(issue);
                // The server error comes back as an ApplicationException carrying its message, so
                // the provider's text is looked for in the outer message.
                Assert.Contains("underlying provider failed on Open", issue.Message);

                // Spoiling reloads the form with its states first.
                NoServer.AssertConnectionFailure(Record.Exception(() => dao.Spoil(form, inspector, found.AddHours(1))));
            }
        }

        [Fact]
        public void StateHistoryGetsOnlyChangedStatesAndUndoesTheLastOne()
        {
            var found = new DateTime(2024, 3, 1, 10, 0, 0);
            var inspector = new Inspector { Id = 4 };
            // The Issued state type is passed in, so adding that state needs no read from the
            // unreachable server.
            var issued = new SpecialDocumentStateType { Id = (long)SpecialDocumentStateTypeEnum.Issued, Level = 3 };
            using (var unitOfWork = new UnitOfWorkPlatform("nowhere", "db", "sa", "pw"))
            {
                var dao = new SpecialDocumentPlatformDAO(unitOfWork);
                var form = LoadedForm(State(1, SpecialDocumentStateTypeEnum.Receipt, 1, found.AddDays(-1)),
                                      State(2, SpecialDocumentStateTypeEnum.FoundASpecialDocument, 2, found));

                // The same state as the current one is not written again.
                dao.AddSpecialDocumentState(form, (long)SpecialDocumentStateTypeEnum.FoundASpecialDocument, found.AddHours(1), inspector, issued);
                // Writing FoundASpecialDocument again on top of the same current state adds
                // nothing.
                Assert.Equal(2, form.SpecialDocumentState.Count);

                dao.AddSpecialDocumentState(form, (long)SpecialDocumentStateTypeEnum.Issued, found.AddHours(1), inspector, issued);
                // A different state is appended and becomes both CurrentState and
                // CurrentStateByGave, with the inspector set on it.
                Assert.Equal(3, form.SpecialDocumentState.Count);
                Assert.Same(form.CurrentState, form.CurrentStateByGave);
                Assert.Same(inspector, form.CurrentState.Inspector);

                // A form made here (Id 0) loses its current state in the context only.
                var newForm = dao.Add(new SpecialDocument { Number = 151, SpecialDocumentBlock = form.SpecialDocumentBlock });
                dao.AddSpecialDocumentState(newForm, (long)SpecialDocumentStateTypeEnum.FoundASpecialDocument, found);
                // DetectChanges makes the context see the state added through the new form's
                // collection before the undo runs.
                unitOfWork._context.ChangeTracker.DetectChanges();
                dao.UndoIssueBeforeState(newForm);
                // The undo leaves the unsaved form with no current state.
                Assert.Null(newForm.CurrentState);
            }
        }

        [Fact]
        public void FormNumberLimitIsReadFromAppConfig()
        {
            // The code reads appConfig.xml in the program's folder under the local application data.
            var file = AdministrationDAO.GetAppDataFolder() + @"\appConfig.xml";
            // The file's text, if any, is kept so finally can put it back, or else delete the file
            // written here.
            var saved = File.Exists(file) ? File.ReadAllText(file) : null;
            using (var unitOfWork = new UnitOfWorkPlatform("nowhere", "db", "sa", "pw"))
            {
                var dao = new SpecialDocumentPlatformDAO(unitOfWork);
                var block = new SpecialDocumentBlock
                {
                    Serie = "AB",
                    Subtype = new Subtype { SpecialDocumentType_Id = PlatformSpecialDocumentTypeConsts.Psm }
                };
                // Checks a PSM form of series AB with the given number against the configured
                // limit.
                Func<int, bool> inLimit = number => dao.CheckInLimit(new SpecialDocument { Number = number, SpecialDocumentBlock = block });
                try
                {
                    // PsmLimit "AB 100-AB 200" is inclusive at both ends: 100, 150 and 200 pass,
                    // and 201 does not.
                    File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Settings><PsmLimit>AB 100-AB 200</PsmLimit><SvrLimit>CD 1-CD 9</SvrLimit></Settings>");
                    Assert.True(inLimit(100));
                    Assert.True(inLimit(150));
                    Assert.True(inLimit(200));
                    Assert.False(inLimit(201));
                    // Numbers are compared as numbers, not as text.
                    Assert.False(inLimit(99));
                    // As text, "1000" would sort between "100" and "200"; compared as a number, it
                    // is outside the range.
                    Assert.False(inLimit(1000));

                    // Without a limit for the form type every number passes.
                    File.WriteAllText(file, "<Settings><SvrLimit>CD 1-CD 9</SvrLimit></Settings>");
                    // A file without PsmLimit lets 99 pass.
                    Assert.True(inLimit(99));
                    // With no file at all, 201 passes as well.
                    File.Delete(file);
                    Assert.True(inLimit(201));
                }
                finally
                {
                    // Puts the earlier file back, or removes the one the test wrote when there was
                    // none.
                    if (saved != null)
                        File.WriteAllText(file, saved);
                    else if (File.Exists(file))
                        File.Delete(file);
                }
            }
        }
    }
}
