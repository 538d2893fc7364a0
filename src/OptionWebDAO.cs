/*
 * Reads a per-inspectorate option as bool, int, string or DateTime. Each typed getter calls the
 * validating Get override and checks that DataType names the target type, ignoring case. It then
 * parses ValueData. Any failure, a type mismatch included, is wrapped in an exception carrying the
 * option type id.
 */
using IS.DaldeNia.Platform.Core.Data;
using System;

namespace IS.DaldeNia.Platform.DAL.Common {
	public class OptionWebDAO : PlatformOptionDAO {

		public OptionWebDAO(UnitOfWorkBase context) : base(context) { }

		/// <summary>
		/// If base.Get returns null, reading OptionType throws NullReferenceException, which the
		/// typed getters also wrap.
		/// </summary>
		public override Option Get(long inspectorate_Id, long optionType_Id) {
			Option item = base.Get(inspectorate_Id, optionType_Id);

			if (item.OptionType == null) {
				throw new Exception("Тип опции не может быть NULL, обратитесь в техническую поддержку!");
			}
			if (item.OptionType.DataType == null) {
				throw new Exception("Тип данных в опции не может быть NULL, обратитесь в техническую поддержку!");
			}
			return item;
		}

		public bool GetBool(long inspectorate_Id, long optionType_Id) {
			try {
				Option item = Get(inspectorate_Id, optionType_Id);
				if (!item.OptionType.DataType.Equals("bool", StringComparison.InvariantCultureIgnoreCase))
					throw new Exception("Неверный тип данных в опции: " + item.OptionType.DataType + ", a должно быть bool");

				// Only "true" in any case or exactly "1" give true. Null, "0", "yes" or " true"
				// give false.
				if (item.ValueData != null) {
					if ((item.ValueData.Equals("true", StringComparison.InvariantCultureIgnoreCase) || item.ValueData.Equals("1"))) {
						return true;
					}
				}

				return false;

			} catch (Exception e) {
				throw new Exception(string.Format("Произошла ошибка при попытке чтения опции c Id {0}", optionType_Id), e);
			}
		}

		public int GetInt(long inspectorate_Id, long optionType_Id) {
			try {
				Option item = Get(inspectorate_Id, optionType_Id);
				if (!item.OptionType.DataType.Equals("int", StringComparison.InvariantCultureIgnoreCase))
					throw new Exception("Неверный тип данных в опции: " + item.OptionType.DataType + ", a должно быть int");
				int res;
				// Fails on null, non-numeric text or values outside int, such as "3000000000". The
				// bare exception is then wrapped below with the option type id.
				if (Int32.TryParse(item.ValueData, out res)) {
					return res;
				}
				else
					throw new Exception();
			} catch (Exception e) {
				throw new Exception(string.Format("Произошла ошибка при попытке чтения опции c Id {0}", optionType_Id), e);
			}
		}

		public string GetString(long inspectorate_Id, long optionType_Id) {
			try {
				Option item = Get(inspectorate_Id, optionType_Id);
				if (!item.OptionType.DataType.Equals("string", StringComparison.InvariantCultureIgnoreCase))
					throw new Exception("Неверный тип данных в опции: " + item.OptionType.DataType + ", a должно быть string");
				// Nothing is parsed, so a null ValueData comes back as null.
				return item.ValueData;
			} catch (Exception e) {
				throw new Exception(string.Format("Произошла ошибка при попытке чтения опции c Id {0}", optionType_Id), e);
			}
		}

		public DateTime GetDateTime(long inspectorate_Id, long optionType_Id) {
			try {
				Option item = Get(inspectorate_Id, optionType_Id);
				if (!item.OptionType.DataType.Equals("datetime", StringComparison.InvariantCultureIgnoreCase))
					throw new Exception("Неверный тип данных в опции: " + item.OptionType.DataType + ", a должно быть datetime");
				DateTime res;
				// TryParseToDateTime is a string extension. A failed parse throws and is wrapped
				// like the other getters.
				if (item.ValueData.TryParseToDateTime(out res)) {
					return res;
				} else
					throw new Exception();
			} catch (Exception e) {
				throw new Exception(string.Format("Произошла ошибка при попытке чтения опции c Id {0}", optionType_Id), e);
			}
		}

	}
}
