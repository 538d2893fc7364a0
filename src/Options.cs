/*
 * Gives static read access to configuration. String settings are per-inspectorate option values
 * picked by a numeric type id through PlatformOptionDAO. Boolean flags are region option values
 * read through PlatformRegionOptionDAO. Each read opens and disposes its own UnitOfWorkPlatform
 * and caches nothing, so every property access reaches the data layer. Most colors return a
 * process-wide static override when one was set and a built-in default otherwise. Some colors are
 * fixed values with no setter.
 */
using System.Drawing;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
  public static class Options
  {
    /// <summary>
    /// Opens a unit of work for this single lookup and disposes it once the option is returned.
    /// </summary>
    private static Option Get(long inspectorate_Id, long optionType_Id)
    {
      using (UnitOfWorkPlatform uow = new UnitOfWorkPlatform())
        return new PlatformOptionDAO(uow).Get(inspectorate_Id, optionType_Id);
    }

    public static string Bank
    {
      // Current.Inspectorate_Id is read at each access, so the value follows whatever inspectorate
      // Current holds at that moment.
      get { return Options.Get(Current.Inspectorate_Id, 30).ValueData; }
    }

    public static string BankAccount
    {
      get { return Options.Get(Current.Inspectorate_Id, 16).ValueData; }
    }

    public static string Recipient
    {
      get { return Options.Get(Current.Inspectorate_Id, 5).ValueData; }
    }

    public static string RecipientAccount
    {
      get { return Options.Get(Current.Inspectorate_Id, 8).ValueData; }
    }

    public static string BIK
    {
      get { return Options.Get(Current.Inspectorate_Id, 4).ValueData; }
    }

    public static string INN
    {
      get { return Options.Get(Current.Inspectorate_Id, 13).ValueData; }
    }

    public static string KPP
    {
      get { return Options.Get(Current.Inspectorate_Id, 3).ValueData; }
    }

    public static bool CheckMoneyRemains
    {
      get
      {
        // A single argument picks the boolean overload Get(long), not Get(long, long) above, which
        // returns an Option.
        return Get(11);
      }
    }

    public static bool CheckRegistrationOrChange
    {
      get
      {
        return Get(28);
      }
    }

    public static bool CheckTransit
    {
      get
      {
        return Get(17);
      }
    }

    public static bool CentralizedMarkReference
    {
      get
      {
        return Get(12);
      }
    }

    public static bool CentralizedAttractionMarkReference
    {
      get
      {
        return Get(15);
      }
    }

    public static bool CheckTempRegistration
    {
      get
      {
        return Get(23);
      }
    }

    /// <summary>
    /// Only the exact text "1" gives true. "0" and any other text, such as "true" or " 1", give
    /// false. The second comparison makes a separate DAO Get call inside the same unit of work.
    /// </summary>
    private static bool Get(long type)
    {
      using (UnitOfWorkPlatform uow = new UnitOfWorkPlatform())
      {
        var platformRegionOptionDAO = new PlatformRegionOptionDAO(uow);
        if (platformRegionOptionDAO.Get(type).ValueData == "0")
          return false;
        if (platformRegionOptionDAO.Get(type).ValueData == "1")
          return true;
        return false;
      }
    }

    /// <summary>
    /// A Color field starts as Color.Empty, so the getter returns the default until a value is set.
    /// Assigning Color.Empty brings the default back. Each backing field holds one value shared by
    /// the whole process, and the other overridable colors below follow this same pattern.
    /// </summary>
    private static Color _stealingColor;
    public static Color StealingColor
    {
      get
      {
        if (!_stealingColor.IsEmpty)
          return _stealingColor;
        return Color.Red;
      }
      set
      {
        _stealingColor = value;
      }
    }

    private static Color _pauseUtmColor;
    public static Color PauseUtmColor
    {
      get
      {
        if (!_pauseUtmColor.IsEmpty)
          return _pauseUtmColor;
        return Color.Yellow;
      }
      set
      {
        _pauseUtmColor = value;
      }
    }

    private static Color _constraintColor;
    public static Color ConstraintColor
    {
      get
      {
        if (!_constraintColor.IsEmpty)
          return _constraintColor;
        return Color.Green;
      }
      set
      {
        _constraintColor = value;
      }
    }

    private static Color _mortgageColor;
    public static Color MortgageColor
    {
      get
      {
        if (!_mortgageColor.IsEmpty)
          return _mortgageColor;
        return Color.DeepSkyBlue;
      }
      set
      {
        _mortgageColor = value;
      }
    }

    private static Color _leasingColor;
    public static Color LeasingColor
    {
      get
      {
        if (!_leasingColor.IsEmpty)
          return _leasingColor;
        return Color.Aquamarine;
      }
      set
      {
        _leasingColor = value;
      }
    }

    private static Color _hasNoCheckupColor;
    public static Color HasNoCheckupColor
    {
      get
      {
        if (!_hasNoCheckupColor.IsEmpty)
          return _hasNoCheckupColor;
        return Color.DarkGray;
      }
      set
      {
        _hasNoCheckupColor = value;
      }
    }

    private static Color _deprivationColor;
    public static Color DeprivationColor
    {
      get
      {
        if (!_deprivationColor.IsEmpty)
          return _deprivationColor;
        return Color.Red;
      }
      set
      {
        _deprivationColor = value;
      }
    }

    private static Color _uTMLimitationByFSSPColor;
    public static Color UTMLimitationByFSSPColor
    {
      get
      {
        if (!_uTMLimitationByFSSPColor.IsEmpty)
          return _uTMLimitationByFSSPColor;
        return Color.Orange;
      }
      set
      {
        _uTMLimitationByFSSPColor = value;
      }
    }

    private static Color _guardControlColor;
    public static Color GuardControlColor
    {
      get
      {
        if (!_guardControlColor.IsEmpty)
          return _guardControlColor;
        return Color.LightSteelBlue;
      }
      set
      {
        _guardControlColor = value;
      }
    }

    private static Color _isGetByGRZColor;
    public static Color IsGetByGRZColor
    {
      get
      {
        if (!_isGetByGRZColor.IsEmpty)
          return _isGetByGRZColor;
        return Color.Aqua;
      }
      set
      {
        _isGetByGRZColor = value;
      }
    }

    private static Color _mandatoryFieldColor;
    public static Color MandatoryFieldColor
    {
      get
      {
        if (!_mandatoryFieldColor.IsEmpty)
          return _mandatoryFieldColor;
        return Color.LightYellow;
      }
      set
      {
        _mandatoryFieldColor = value;
      }
    }

    private static Color _isLostUTMColorFieldColor;
    public static Color IsLostUTMColor
    {
      get
      {
        if (!_isLostUTMColorFieldColor.IsEmpty)
          return _isLostUTMColorFieldColor;
          return Color.Coral;
      }
      set
      {
        _isLostUTMColorFieldColor = value;
      }
    }

    private static Color _isStealingUTMFieldColor;
    public static Color IsStealingUTMColor
    {
      get
      {
        if (!_isStealingUTMFieldColor.IsEmpty)
          return _isStealingUTMFieldColor;
        return Color.Red;
      }
      set
      {
        _isStealingUTMFieldColor = value;
      }
    }

    private static Color _isNotValidFieldColor;
    public static Color IsNotValidUTMColor
    {
      get 
      {
        if (!_isNotValidFieldColor.IsEmpty)
          return _isNotValidFieldColor;
        return Color.Gray;
      }
      set
      {
        _isNotValidFieldColor = value;
      }
    }

    #region Сумма к оплате
    /// <summary>
    /// The payment colors here and the GIS GMP colors below are fixed values with no setter, so
    /// they cannot be overridden.
    /// </summary>
    public static Color HasRestColor
    {
      get
      {
        return Color.Red;
      }
    }

    public static Color FullPaidColor
    {
      get
      {
        return Color.LightGreen;
      }
    }
    #endregion

    #region Состояние отправки в ГИСГМП
    public static Color HasGISGMPCharge
    {
      get
      {
        return Color.LightGreen;
      }
    }

    public static Color HasNotGISGMPCharge
    {
      get
      {
        return Color.Red;
      }
    }
    #endregion

    /// <summary>
    /// This can be overridden like the colors above, and the three SMEV result colors that follow
    /// work the same way.
    /// </summary>
    private static Color _juridicalPersonIsLiquidated;
    public static Color JuridicalPersonIsLiquidated
    {
      get
      {
        if (!_juridicalPersonIsLiquidated.IsEmpty)
          return _juridicalPersonIsLiquidated;
        return Color.PaleVioletRed;
      }
      set
      {
        _juridicalPersonIsLiquidated = value;
      }
    }


    private static Color _SMEVQueryResult20MinutesColor;
    public static Color SMEVQueryResult20MinutesColor
    {
      get
      {
        if (!_SMEVQueryResult20MinutesColor.IsEmpty)
          return _SMEVQueryResult20MinutesColor;
        return Color.LawnGreen;
      }
      set
      {
        _SMEVQueryResult20MinutesColor = value;
      }
    }

    private static Color _SMEVQueryResult120MinutesColor;
    public static Color SMEVQueryResult120MinutesColor
    {
      get
      {
        if (!_SMEVQueryResult120MinutesColor.IsEmpty)
          return _SMEVQueryResult120MinutesColor;
        return Color.LightGreen;
      }
      set
      {
        _SMEVQueryResult120MinutesColor = value;
      }
    }

    private static Color _SMEVQueryResultMore120MinutesColor;
    public static Color SMEVQueryResultMore120MinutesColor
    {
      get
      {
        if (!_SMEVQueryResultMore120MinutesColor.IsEmpty)
          return _SMEVQueryResultMore120MinutesColor;
        return Color.Green;
      }
      set
      {
        _SMEVQueryResultMore120MinutesColor = value;
      }
    }

    /// <summary>
    /// This is fixed, and so are the notification and FSSP colors at the end of the class.
    /// </summary>
    public static Color OnReceivershipColor
    {
      get
      {
        return Color.Tomato;
      }
    }

    public static bool CheckAllowEditPersonToUnivInspectionsInOnlineMode
    {
      get
      {
        // The two flags here are read through the boolean Get(long) like the earlier check flags,
        // so any stored value other than "1" means false.
        return Get(95);
      }
    }

    public static bool CheekEditReceivership
    {
      get
      {
        return Get(191);
      }
    }
    /// <summary>
    /// The read and unread notification colors and the two FSSP service colors return constants and
    /// have no setter.
    /// </summary>
    public static Color ReadNotification
    {
      get
      {
        return Color.LightGreen;
      }
    }

    public static Color UnreadNotification
    {
      get
      {
        return Color.IndianRed;
      }
    }

    public static Color SendToFsspService
    {
      get
      {
        return Color.Yellow;
      }
    }

    public static Color PaidFsspService
    {
      get
      {
        return Color.Green;
      }
    }
  }
}
