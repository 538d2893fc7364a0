/*
 * Region-wide counterpart of the per-inspectorate option reader. Options are looked up by type id
 * alone, validated, checked against the expected DataType and parsed. Failures are wrapped in an
 * exception naming the id. It also serves IGetOption through GetOptionBoolean and GetOptionString,
 * which delegate to the typed getters.
 */
using IS.DaldeNia.Platform.Core.Data;
using System;

namespace IS.DaldeNia.Platform.DAL.Common {
	public class RegionOptionWebDAO : PlatformRegionOptionDAO, IGetOption {

		public RegionOptionWebDAO(UnitOfWorkBase context) : base(context) { }

		/// <summary>
		/// Rejects options whose OptionType or DataType is missing, so the getters can compare
		/// DataType without null checks.
		/// </summary>
		public override RegionOption Get(long optionType_Id) {
			RegionOption item = base.Get(optionType_Id);

			if (item.OptionType == null) {
				throw new Exception("Тип опции не может быть NULL, обратитесь в техническую поддержку!");
			}
			if (item.OptionType.DataType == null) {
				throw new Exception("Тип данных в опции не может быть NULL, обратитесь в техническую поддержку!");
			}
			return item;
		}

		public bool GetBool(long optionType_Id) {
			try {
				RegionOption item = Get(optionType_Id);
				if (!item.OptionType.DataType.Equals("bool", StringComparison.InvariantCultureIgnoreCase))
					throw new Exception("Неверный тип данных в опции: " + item.OptionType.DataType + ", должно быть bool");

				// "true" in any case or exactly "1" gives true. Any other value, null included,
				// gives false.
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

		public bool GetOptionBoolean(long optionType_Id) {
			return GetBool(optionType_Id);
		}

		public string GetOptionString(long optionType_Id) {
			return GetString(optionType_Id);
		}

		public int GetInt(long optionType_Id) {
			try {
				RegionOption item = Get(optionType_Id);
				if (!item.OptionType.DataType.Equals("int", StringComparison.InvariantCultureIgnoreCase))
					throw new Exception("Неверный тип данных в опции: " + item.OptionType.DataType + ", должно быть int");
				int res;
				// Non-numeric or out-of-range text makes TryParse fail, and the empty exception is
				// then wrapped with the id.
				if (Int32.TryParse(item.ValueData, out res)) {
					return res;
				} else
					throw new Exception();
			} catch (Exception e) {
				throw new Exception(string.Format("Произошла ошибка при попытке чтения опции c Id {0}", optionType_Id), e);
			}
		}

		public string GetString(long optionType_Id) {
			try {
				RegionOption item = Get(optionType_Id);
				if (!item.OptionType.DataType.Equals("string", StringComparison.InvariantCultureIgnoreCase))
					throw new Exception("Неверный тип данных в опции: " + item.OptionType.DataType + ", должно быть string");
				// Returns ValueData as stored, null included.
				return item.ValueData;
			} catch (Exception e) {
				throw new Exception(string.Format("Произошла ошибка при попытке чтения опции c Id {0}", optionType_Id), e);
			}
		}

		public DateTime GetDateTime(long optionType_Id) {
			try {
				RegionOption item = Get(optionType_Id);
				if (!item.OptionType.DataType.Equals("datetime", StringComparison.InvariantCultureIgnoreCase))
					throw new Exception("Неверный тип данных в опции: " + item.OptionType.DataType + ", должно быть datetime");
				DateTime res;
				// A value TryParseToDateTime cannot read ends in the wrapped exception.
				if (item.ValueData.TryParseToDateTime(out res)) {
					return res;
				} else
					throw new Exception();
			} catch (Exception e) {
				throw new Exception(string.Format("Произошла ошибка при попытке чтения опции c Id {0}", optionType_Id), e);
			}
		}

		/// <summary>
		/// Unlike GetInt, this skips the DataType check and the wrapping. It returns null when
		/// ValueData is not an int, such as "12a". A missing OptionType or DataType still throws
		/// from Get, unwrapped.
		/// </summary>
		public int? GetOptionTypeInt(long optionType_Id)
        {
            var optionString = Get(optionType_Id).ValueData;
            int res;
            if (Int32.TryParse(optionString, out res))
            {
                return res;
            }
            else
                return null;

        }

    }
}
