/*
 * Reads and creates per-inspectorate and global Option records, and reads special-document number
 * limits from an XML settings file. Option lookups query the database first, then entities already
 * tracked in the context, and finally create a new option through the base Add, so each of these
 * calls returns an option even when none was stored. Default values for new options come from the
 * dictionary built once in the constructor. The limit methods load the settings file on every
 * call, pick an element name by document type, read its text with TryRead and cut it into begin
 * and end series and numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using System.IO;
using System.Data.Entity;

namespace IS.DaldeNia.Platform.DAL.Common
{
	public class PlatformOptionDAO : AbstractDAO<Option>, IPlatformOptionDAO
	{
		/// <summary>
		/// Maps an option type id to the value text given to options created here; types absent
		/// from it get "0" in Get and keep their created value in GetAllForOptionForm.
		/// </summary>
		Dictionary<long, string> DefaultOptionValue;
		#region publics
		public PlatformOptionDAO(UnitOfWorkBase context)
			: base(context)
		{
			// GetDefaultValue is virtual and is called here, so an override runs before any
			// subclass constructor body and must not rely on fields that body sets.
			DefaultOptionValue = GetDefaultValue();
		}
		/// <summary>
		/// Only IsFiasClassifier has an entry, with value "0"; overrides can add entries for other
		/// option types.
		/// </summary>
		protected virtual Dictionary<long, string> GetDefaultValue()
		{

			return new Dictionary<long, string> {
				{ PlatformOptionTypeConst.IsFiasClassifier, "0"}};
		}

		/// <summary>
		/// Returns only the stored options of one inspectorate, with OptionType loaded; unlike the
		/// two-argument Get it never creates missing ones, and it reads through DbSetView instead
		/// of DbSet.
		/// </summary>
		public List<Option> Get(long inspectorate_Id)
		{
			return DbSetView.Include(x => x.OptionType).Where(x => x.Inspectorate_Id == inspectorate_Id).ToList();
		}

		/// <summary>
		/// SingleOrDefault throws if more than one option matches the pair, so at most one row per
		/// inspectorate and type is expected.
		/// </summary>
		public virtual Option Get(long inspectorate_Id, long optionType_Id)
		{
			Option option = DbSet.Include(x => x.OptionType)
					.SingleOrDefault(x => x.Inspectorate_Id == inspectorate_Id && x.OptionType_Id == optionType_Id);
			// A database query does not see options added but not yet saved in this unit of work,
			// so the tracked entities in DbSet.Local are searched next; their OptionType is loaded
			// by id here because Include does not apply to them.
			if (option == null)
			{
				option = DbSet.Local.SingleOrDefault(x => x.Inspectorate_Id == inspectorate_Id && x.OptionType_Id == optionType_Id);
				if (option != null)
				{
					option.OptionType = new OptionTypeDAO(_unitOfWork).GetById(optionType_Id);
				}
			}
			// When nothing exists, a new option is created with the default value: type
			// IsFiasClassifier gets "0" from the dictionary, and any other type also gets "0" from
			// the fallback.
			if (option == null)
			{
				option = Add(new Option()
				{
					OptionType_Id = optionType_Id,
					Inspectorate_Id = inspectorate_Id,
					ValueData = DefaultOptionValue.ContainsKey(optionType_Id) ? DefaultOptionValue[optionType_Id] : "0",
					OptionType = new OptionTypeDAO(_unitOfWork).GetById(optionType_Id)
				});
			}
			// The "bool" fallback is written onto the OptionType entity itself, not only onto this
			// result.
			if (option.OptionType.DataType == null)
				option.OptionType.DataType = "bool";
			return option;
		}

		public Option GetByOptionTypeId(long optionType_Id)
		{
			return GetByOptionTypeId(optionType_Id, false);
		}

		/// <summary>
		/// Looks up the global option of a type, marked by a null Inspectorate_Id, in the same
		/// database, local, create order as Get. withOptionType only adds Include to the database
		/// query, and options found in Local keep whatever OptionType they already hold. Newly
		/// created global options get no ValueData here, unlike Get.
		/// </summary>
		public Option GetByOptionTypeId(long optionType_Id, bool withOptionType)
		{
			IQueryable<Option> source = DbSet;
			if (withOptionType)
			{
				source = source.Include(x => x.OptionType);
			}
			Option option = source.SingleOrDefault(x => x.OptionType_Id == optionType_Id && x.Inspectorate_Id == null);
			if (option == null)
			{
				option = DbSet.Local.SingleOrDefault(x => x.OptionType_Id == optionType_Id && x.Inspectorate_Id == null);
			}			
			if (option == null)
			{
				option = Add(new Option()
				{
					OptionType_Id = optionType_Id,
					Inspectorate_Id = null,					
					OptionType = new OptionTypeDAO(_unitOfWork).GetById(optionType_Id)
				});
			}
			return option;
		}

		/// <summary>
		/// The path is rebuilt on each access from the application data folder, so the limit
		/// methods read the file as it is at call time.
		/// </summary>
		private static string _appFile
		{
			get { return AdministrationDAO.GetAppDataFolder() + $@"\appConfig.xml"; }
		}

		/// <summary>
		/// Returns the inner text of the first element with this tag anywhere in the document, or
		/// defaultValue when the document is null or has no such element.
		/// </summary>
		public static string TryRead(XmlDocument doc, string paramName, string defaultValue)
		{
			if (doc != null && doc.GetElementsByTagName(paramName).Count > 0 && doc.GetElementsByTagName(paramName).Item(0).InnerText != null)
			{
				return doc.GetElementsByTagName(paramName).Item(0).InnerText;
			}
			return defaultValue;
		}
		/// <summary>
		/// Fills the begin and end series and numbers for one special document type from its limit
		/// element; a missing file, missing element or empty text yields empty series and zero
		/// numbers.
		/// </summary>
		public void GetLimitsSpecialDocument(long specialDocumentType_Id, out string beginSerie, out int beginNumber, out string endSerie, out int endNumber)
		{
			XmlDocument doc = new XmlDocument();
			// Clearing the resolver stops Load from fetching external resources referenced by the
			// file.
			doc.XmlResolver = null;
			// A missing file leaves doc null, which TryRead turns into the empty default.
			if (File.Exists(_appFile))
				doc.Load(_appFile);
			else
				doc = null;
			string Limit = "";
			if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.Psm)
				Limit = TryRead(doc, "PsmLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.Svr)
				Limit = TryRead(doc, "SvrLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.Grz)
				Limit = TryRead(doc, "GrzLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.Checkup)
				Limit = TryRead(doc, "CheckupLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.Aggregate)
				Limit = TryRead(doc, "AggregateLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.MortgageGroup)
				Limit = TryRead(doc, "MortgageGroupLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.MortgageOneCar)
				Limit = TryRead(doc, "MortgageOneCarLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.Transit)
				Limit = TryRead(doc, "TransitLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.Certificate)
				Limit = TryRead(doc, "CertificateLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.TimeResolution)
				Limit = TryRead(doc, "TimeResolutionLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.TempCertificateIssueOperation)
				Limit = TryRead(doc, "TempCertificateIssueOperationLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.Resolution)
				Limit = Limit = TryRead(doc, "ResolutionLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.ProtocolPhysical)
				Limit = Limit = TryRead(doc, "ProtocolPhysicalLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.ProtocolJuridical)
				Limit = Limit = TryRead(doc, "ProtocolJuridicalLimit", "");
			else
			{
				// Document types without a limit element get empty series and zero numbers without
				// any parsing.
				beginSerie = "";
				beginNumber = 0;
				endSerie = "";
				endNumber = 0;
				return;
			}
			// Expected layout is a two-character serie, one skipped character, a number, then "-",
			// another two-character serie, one skipped character and a number. For "AB 123-CD 456"
			// the dash is at index 6, giving beginSerie "AB", beginNumber from Substring(3, 3) =
			// 123, endSerie from Substring(7, 2) = "CD" and endNumber from Substring(10, 3) = 456.
			// Convert.ToInt32 throws FormatException if a number part is not digits.
			beginSerie = Limit.IndexOf("-") > 0 ? Limit.Substring(0, 2) : "";
			beginNumber = Limit.IndexOf("-") > 0 ? Convert.ToInt32(Limit.Substring(3, Limit.IndexOf("-") - 3)) : 0;
			// An empty Limit gives IndexOf -1, which fails both tests, so all parts are empty or
			// zero; a string ending in "-" leaves only the end parts empty.
			endSerie = Limit.IndexOf("-") < Limit.Length - 1 ? Limit.Substring(Limit.IndexOf("-") + 1, 2) : "";
			endNumber = Limit.IndexOf("-") < Limit.Length - 1 ? Convert.ToInt32(Limit.Substring(Limit.IndexOf("-") + 4, Limit.Length - Limit.IndexOf("-") - 4)) : 0;
		}

		/// <summary>
		/// Uses the same lookup and parsing as GetLimitsSpecialDocument and also returns
		/// beginSerie, or "" for an unknown document type.
		/// </summary>
		public string GetLimitsBeginSerieSpecialDocument(long specialDocumentType_Id, out string beginSerie, out int beginNumber, out string endSerie, out int endNumber)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			if (File.Exists(_appFile))
				doc.Load(_appFile);
			else
				doc = null;
			string Limit = "";
			if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.Psm)
				Limit = TryRead(doc, "PsmLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.Svr)
				Limit = TryRead(doc, "SvrLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.Grz)
				Limit = TryRead(doc, "GrzLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.Checkup)
				Limit = TryRead(doc, "CheckupLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.Aggregate)
				Limit = TryRead(doc, "AggregateLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.MortgageGroup)
				Limit = TryRead(doc, "MortgageGroupLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.MortgageOneCar)
				Limit = TryRead(doc, "MortgageOneCarLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.Transit)
				Limit = TryRead(doc, "TransitLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.Certificate)
				Limit = TryRead(doc, "CertificateLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.TimeResolution)
				Limit = TryRead(doc, "TimeResolutionLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.TempCertificateIssueOperation)
				Limit = TryRead(doc, "TempCertificateIssueOperationLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.Resolution)
				Limit = Limit = TryRead(doc, "ResolutionLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.ProtocolPhysical)
				Limit = Limit = TryRead(doc, "ProtocolPhysicalLimit", "");
			else if (specialDocumentType_Id == PlatformSpecialDocumentTypeConsts.ProtocolJuridical)
				Limit = Limit = TryRead(doc, "ProtocolJuridicalLimit", "");
			else
			{
				beginSerie = "";
				beginNumber = 0;
				endSerie = "";
				endNumber = 0;
				return "";
			}
			beginSerie = Limit.IndexOf("-") > 0 ? Limit.Substring(0, 2) : "";
			beginNumber = Limit.IndexOf("-") > 0 ? Convert.ToInt32(Limit.Substring(3, Limit.IndexOf("-") - 3)) : 0;
			endSerie = Limit.IndexOf("-") < Limit.Length - 1 ? Limit.Substring(Limit.IndexOf("-") + 1, 2) : "";
			endNumber = Limit.IndexOf("-") < Limit.Length - 1 ? Convert.ToInt32(Limit.Substring(Limit.IndexOf("-") + 4, Limit.Length - Limit.IndexOf("-") - 4)) : 0;
			return beginSerie;
		}

		/// <summary>
		/// Returns one option per non-region option type for the given inspectorate, in the order
		/// of optionTypes. Types with no stored option get an entry built with Create rather than
		/// Add, carrying the default value when the dictionary has one.
		/// </summary>
		public List<Option> GetAllForOptionForm(long insprectorate_Id)
		{
			// IsFiasClassifier is always read from the zero inspectorate's row, while every other
			// type is read from the requested inspectorate.
			var zeroInspectorate = new InspectorateDAO(_unitOfWork).GetZeroInspectorate(null);
			var optionTypes = _unitOfWork.DbSet<OptionType>().Where(x => x.IsRegion == false).ToList();
			var currentOptions = DbSet.Include(x => x.OptionType)
                .Where(x => (x.Inspectorate_Id == insprectorate_Id && x.OptionType_Id != PlatformOptionTypeConst.IsFiasClassifier)
                    || (x.Inspectorate_Id == zeroInspectorate.Id && x.OptionType_Id == PlatformOptionTypeConst.IsFiasClassifier))
                            .ToList();
            var result = new List<Option>();
			foreach (var optionType in optionTypes)
			{
				// If several stored rows share a type, the first one in currentOptions is used.
				Option option = currentOptions.FirstOrDefault(x => x.OptionType_Id == optionType.Id);
				if (option != null)
				{
					result.Add(option);
				}
				else
				{
					Option op = Create();
					op.OptionType = optionType;
					op.OptionType_Id = optionType.Id;
					op.Inspectorate_Id = insprectorate_Id;
					if (DefaultOptionValue.ContainsKey(optionType.Id))
					{
						op.ValueData = DefaultOptionValue[optionType.Id];
					}
					result.Add(op);
				}
			}
			return result;
		}


		/// <summary>
		/// Fetches the global option, with OptionType, for each of six fixed option type ids in
		/// list order; any missing one is created through GetByOptionTypeId.
		/// </summary>
		public List<Option> GetOptionsForSecurity()
		{
			List<long> optionTypes = new List<long>()
			{260,
            261,
            262,
            263,
            264,
            265, };
			var result = new List<Option>();
			foreach (long optionType in optionTypes)
			{
				result.Add(GetByOptionTypeId(optionType, true));
			}
			return result;
		}
        #endregion
    }
}
