using System;


namespace ElveRo.PG5.DynamicMediaAllocation
{
	/// <summary>
	/// Validation results of a Medias object.
	/// First validation is done on the DB/Text relationships, then on the value ranges.
	/// </summary>
	public enum MediasValidationResults : Int32
	{
		/// <summary>
		/// Medias object is ok
		/// </summary>
		Medias_Ok = 0,

		//*** Text/DB relationships validations ***
		/// <summary>
		/// DBs overlap RAM texts. The test has been done on RAM Text area MIN - FIRST_RAM_TEXT_REGISTER
		/// </summary>
		DBsOverlappTexts = 1,
		/// <summary>
		/// RAM Texts overlap RAM texts. The test has been done on RAM Text area FIRST_RAM_TEXT_REGISTER - DB_REGISTER_COUNT_MAX
		/// </summary>
		RAMTextsOverlappTexts = 2,
		/// <summary>
		/// RAM texts overlap RAM DB area see MediasValidationResults.RAMDBsOverlappRAMTexts are identical.
		/// The test has been done on both RAM Text and DB areas FIRST_RAM_TEXT_REGISTER - MAX
		/// </summary>
		RAMDBsOverlappTexts = 3,
		/// <summary>
		/// non RAM DBs are overlapped by RAM texts. The test has been done on RAM Texts area FIRST_RAM_TEXT_REGISTER - MAX
		/// </summary>
		RAMTextsOverlappDBs = 4,
		/// <summary>
		/// non RAM DBs overlap non RAM DBs. The test has been done on DB area
		/// </summary>
		RAMDBsOverlappDBs = 5,
		/// <summary>
		/// RAM DBs overlap RAM texts see MediasValidationResults.RAMTextsOverlappDBs are identical
		/// </summary>
		RAMDBsOverlappRAMTexts = 6,

		//*** Value ranges validations ***
		/// <summary>
		/// Last Timer is lower then MediasAdmin.Medias.Timers.first
		/// </summary>
		TimersOverlappLastTimer = 7,
		/// <summary>
		/// Last Counter is lower then MediasAdmin.Medias.Counters.first
		/// </summary>
		CountersOverlappLastTimer = 8,
		/// <summary>
		/// Last volatileflag is lower then MediasAdmin.Medias.VolatileFlags.first
		/// </summary>
		VolatileFlagsOverlappLastVolatileFlag = 9,
		/// <summary>
		/// Last volatileflag is lower then MediasAdmin.Medias.VolatileFlags.first
		/// </summary>
		NonVolatileFlagsOVerlappLastVolatileFlag = 10,

		// names used by 027
		OK = Medias_Ok,
		DataBlocksOverlappTexts = DBsOverlappTexts,
		RAMDataBlocksOverlappTexts = RAMDBsOverlappTexts,
		RAMTextsOverlappDataBlocks = RAMTextsOverlappDBs,
		RAMDataBlocksOverlappDataBlocks = RAMDBsOverlappDBs,
		RAMDataBlocksOverlappRAMTexts = RAMDBsOverlappRAMTexts,
		NonVolatileFlagsOverlappLastVolatileFlag = NonVolatileFlagsOVerlappLastVolatileFlag
	}

	/// <summary>
	/// Validations result of value ranges
	/// </summary>
	public enum ValidationResult : Int32
	{
		/// <summary>
		/// first and last values lie in allowed ranges and last value is greater or equal then first value
		/// </summary>
		ValuesValid = 0,
		/// <summary>
		/// first value is lower then SizeCatalog.lowBorder
		/// </summary>
		FirstValueUnderRange = 1,
		/// <summary>
		/// first value is greater then SizeCatalog.highBorder
		/// </summary>
		FirstValueOverRange = 2,
		/// <summary>
		/// last is lower then SizeCatalog.lowBorder
		/// </summary>
		LastValueUnderRange = 3,
		/// <summary>
		/// last value is greater then SizeCatalog.highBorder
		/// </summary>
		LastValueOverRange = 4,
		/// <summary>
		/// last value is lower then first value
		/// </summary>
		LastValueLowerFirstValue = 5,
		/// <summary>
		/// range constains not allowed value like UnusedBorder values
		/// </summary>
		RangeContainsNotAllowedValue = 6,

		// names used by 027
		Success = ValuesValid,
		Ok = ValuesValid,
		OK = ValuesValid,
		InvalidFirstValueFirstRange = FirstValueUnderRange,
		InvalidFirstValueSecondRange = FirstValueOverRange,
		InvalidLastValueFirstRange = LastValueUnderRange,
		InvalidLastValueSecondRange = LastValueOverRange,
		InvalidLastValueOneSecondLess = LastValueLowerFirstValue
	}
}
