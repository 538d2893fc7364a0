/*
 * Fixed ids of operation types, numbered 41 to 100 with no gaps; no id below 41 is named. Each
 * constant must keep the id of the stored row it stands for. Several names repeat those in
 * PlatformActionTypeConsts, but the numbers differ by no fixed amount, so map between the two
 * tables by name, not by arithmetic.
 */
namespace IS.DaldeNia.Core.Data.Consts
{
    /// <summary>
    /// Ids of the operation types (OperationTypeSet).
    /// </summary>
    public static class PlatformOperationTypeConsts
    {
        /// <summary>
        /// Ids 41 to 76 follow the order of action types 11 to 49, leaving out the three actions
        /// that have no operation here. For example, TrailerTechnicalTest is 21 as an action and 48
        /// here.
        /// </summary>
        public const long AggregateTechnicalTest = 41;
        public const long AgriculturalTechnicalTest = 42;
        public const long CarTechnicalTest = 43;
        public const long CertificateAboutCertificate = 44;
        public const long MortalityCause = 45;
        public const long RoadBuildingTechnicalTest = 46;
        public const long TractorTechnicalTestAndEquipment = 47;
        public const long TrailerTechnicalTest = 48;
        public const long TractorRoadBuildingInstrumentalTechnicalTest = 49;
        public const long TrailerForCarInstrumentalTechnicalTest = 50;
        public const long TractorRoadBuildingInstrumentalTechnicalTestCreativity = 51;
        public const long TrailerForCarTechnicalTestCreativity = 52;
        public const long CopyTractorTechnicalTest = 53;
        public const long CopyTrailerTechnicalTest = 54;
        public const long Exam = 55;
        public const long TheoryExam = 56;
        public const long PracticalExam = 57;
        public const long TheoryExamOnSafetyUsing = 58;
        public const long TheoryExamOnPDD = 59;
        public const long ExaminationOfClaims = 60;
        public const long TheoryExamOnSafetyUsingSelfStudy = 61;
        public const long TheoryExamOnSafetyUsingCarAndequipment = 62;
        public const long TheoryExamOnSafetyUsingCarAndequipmentSelfStudy = 63;
        public const long TheoryExamOnPDDSelfStudy = 64;
        public const long ExamSelfStudy = 65;
        public const long InspectionMachineByPlan = 66;
        public const long InspectionMachineWithoutPlan = 67;
        public const long InspectionTrailerByPlan = 68;
        public const long InspectionTrailerWithoutPlan = 69;
        public const long AttendInCommision = 70;
        public const long TractorRoadBuildingAfterRepeirTechnicalTest = 71;
        public const long TrailerAfterRepeirTechnicalTest = 72;
        public const long GaveHelpAccountBlankToTraindingOrganization = 73;
        public const long GavePSMBlankToTraindingOrganization = 74;
        public const long GaveHelpToPersonAboutRegisterAction = 75;
        public const long GaveTransitBlankToTraindingOrganization = 76;
        /// <summary>
        /// At 77, GavePSMEACBlankToTraindingOrganization has no action type of the same name, so
        /// there is nothing in PlatformActionTypeConsts to match it to.
        /// </summary>
        public const long GavePSMEACBlankToTraindingOrganization = 77;
        public const long TempRegistrationOperation = 78;
        public const long MortgageOperation = 79;
        public const long TaxiResolutionIssue = 80;
        public const long CheckupOperation = 81;
        public const long CheckupDuplicateOperation = 82;
        public const long CarDeregistrationWriteoffOperation = 83;
        /// <summary>
        /// The ten checkup categories sit at 84 to 93 under Incpection names. They keep the same
        /// order as CheckupAI to CheckupTrailer, which are 1 to 10 among the action and fee types;
        /// category B is 88 here and 5 there.
        /// </summary>
        public const long IncpectionCarAI = 84;
        public const long IncpectionCarAII = 85;
        public const long IncpectionCarAIII = 86;
        public const long IncpectionCarAIV = 87;
        public const long IncpectionCarB = 88;
        public const long IncpectionCarC = 89;
        public const long IncpectionCarD = 90;
        public const long IncpectionCarE = 91;
        public const long IncpectionCarF = 92;
        public const long IncpectionCarTrailer = 93;
        public const long SBOnEstimationResourseAgriculturalCar = 94;
        public const long SBOnEstimationResourseAPK = 95;
        public const long SBOnEstimationResourseRoadBuildingCar = 96;
        public const long SBOnEstimationResourseTractor = 97;
        public const long AttractionDeregistrationOperation = 98;
        public const long IssueCertificateActionsOnAttraction = 99;
        /// <summary>
        /// ExamComplex, 100, is the highest id named, and no action type shares its name.
        /// </summary>
        public const long ExamComplex = 100;
    }
}
