/*
 * Declares the named value sets shared across the historian code: connection and provider choices,
 * data quality, summary and resolution settings, licensing results and UI modes. Several enums pin
 * explicit numbers, so their integer values matter wherever they are cast or stored. Description
 * attributes hold display text for the members that carry one. StaticMembers switches on
 * DBProviderType to choose its identity query and maps OPCQuality onto HistorianData.DataQuality.
 */
namespace ZendeLia {
	public enum ZendeLiaTextBoxMode {
		Normal,
		Modal,
		Calendar,
		DropDownList,
		ButtonClickDropDown,
		Password
	}

	/// <summary>
	/// Only None carries a Description; the other members have no such attribute.
	/// </summary>
	public enum AutoCollectFrequency {
		[System.ComponentModel.Description("No Automation")]
		None = 0,
		Hourly = 1,
		Daily = 2,
		Weekly = 3,
		Monthly = 4
	}

	public enum AutoCollectResult {
		Success,
		NothingToDo,
		Cancelled,
		Failure
	}

	/// <summary>
	/// The static constructor in StaticMembers picks its last-insert-id query from this value, with
	/// one case per member.
	/// </summary>
	public enum DBProviderType {
		[System.ComponentModel.Description("Pervasive PSQL")]
		Pervasive = 0,
		[System.ComponentModel.Description("Microsoft Sql Server")]
		SqlServer = 1,
		[System.ComponentModel.Description("MySQL")]
		MySql = 2,
		[System.ComponentModel.Description("Sqlite")]
		SQLite = 3
	}

	/// <summary>
	/// Numbering starts at 1, so Renewable is 2 and Evaluation is 3, and the default value 0 names
	/// no member.
	/// </summary>
	public enum ExpirationType {
		Purchase = 1,
		Renewable,
		Evaluation
	}

	public enum GEProficyVersion {
        Default = 0
	}

	/// <summary>
	/// Descriptions are three-letter codes rather than full words.
	/// </summary>
	public enum HistorianLogEntryType {
		[System.ComponentModel.Description("INF")]
		Information,
		[System.ComponentModel.Description("WRN")]
		Warning,
		[System.ComponentModel.Description("ERR")]
		Error,
		[System.ComponentModel.Description("DBG")]
		Debug,
		[System.ComponentModel.Description("DAT")]
		DataCollectionEvent
	}

	/// <summary>
	/// Values 0 to 3 match SummaryType, but 4 is StdDev here and Count there, so a numeric cast
	/// between the two turns StdDev into Count.
	/// </summary>
	public enum HistorianSummaryType {
		None = 0,
		Average = 1,
		Maximum = 2,
		Minimum = 3,
        [System.ComponentModel.Description("Standard Deviation")]
		StdDev = 4
	}

	public enum HistorianTypeEnum {
		None = 0,
		[System.ComponentModel.Description("OSI PI Historian")]
		OSIPI = 1,
		[System.ComponentModel.Description("Wonderware Historian")]
		Wonderware = 2,
		[System.ComponentModel.Description("GE Proficy Historian")]
		GEProficy = 3,
		[System.ComponentModel.Description("FactoryTalk Historian")]
		FactoryTalk = 4,
		[System.ComponentModel.Description("AspenTech Historian")]
		AspenTech = 5
	}

	/// <summary>
	/// Valid is 1 and Invalid is 0, and each specific failure or grace state has its own negative
	/// number from -1 to -5.
	/// </summary>
	public enum KeyCodeValidation {
		Invalid = 0,
		Valid = 1,
		Wrong_Provider = -5,
		Bad_Release = -4,
		Bad_Package = -3,
		Expired = -2,
		Grace = -1
	}

	public enum LicenseType {
		Unknown = 0,
		Wastewater,
		Water,
		Synexus,
		Antero
	}

	public enum LinkSetupMode {
		New = 0,
		Edit = 1
	}

	/// <summary>
	/// OK is 0 and each problem has its own code from 1 to 5.
	/// </summary>
	public enum LinkStatus {
		[System.ComponentModel.Description("OK")]
		OK = 0,
		[System.ComponentModel.Description("Invalid Tag")]
		InvalidTag = 1,
		[System.ComponentModel.Description("Invalid OP10 Server")]
		InvalidOp10Server = 2,
		[System.ComponentModel.Description("Invalid OP10 Database")]
		InvalidOp10Database = 3,
		[System.ComponentModel.Description("Invalid F:L:P")]
		InvalidOp10FLP = 4,
		[System.ComponentModel.Description("Not Licensed for Historian")]
		UnlicensedDatabase = 5
	}

	/// <summary>
	/// Stored as ushort, the numbers follow the OPC DA quality byte. Bits 6 and 7 give the class (0
	/// bad, 64 uncertain, 192 good), bits 2 to 5 give the substatus and bits 0 and 1 give the
	/// limit, so 68 is uncertain with substatus 1. StaticMembers.OPCQualityToDataQuality collapses
	/// these into four levels.
	/// </summary>
	public enum OPCQuality : ushort {
        [System.ComponentModel.Description("OPC Quality Bad/Non Specific")]
		BadNonSpecific = 0,
        [System.ComponentModel.Description("OPC Qualtiy Limit Field/Low")]
		LimitFieldLow = 1,
        [System.ComponentModel.Description("OPC Quality Limit Field/High")]
		LimitFieldHigh = 2,
        [System.ComponentModel.Description("OPC Quality Limit Field/Constant")]
        LimitFieldConstant = 3,
        [System.ComponentModel.Description("OPC Quality Bad/Configuration Error")]
		BadConfigError = 4,
        [System.ComponentModel.Description("OPC Quality Bad/Not Connected")]
		BadNotConnected = 8,
        [System.ComponentModel.Description("OPC Quality Bad/Device Failure")]
		BadDeviceFail = 12,
        [System.ComponentModel.Description("OPC Quality Bad/Sensor Failure")]
		BadSensorFail = 16,
        [System.ComponentModel.Description("OPC Quality Bad/Last Known Value")]
		BadLastKnownValue = 20,
        [System.ComponentModel.Description("OPC Quality Bad/Comm Failure")]
		BadCommFail = 24,
        [System.ComponentModel.Description("OPC Quality Bad/Out of Service")]
		BadOutOfService = 28,
        [System.ComponentModel.Description("OPC Quality Uncertain/Non Specific")]
		UncertainNonSpecific = 64,
        [System.ComponentModel.Description("OPC Quality Uncertain/Last Usable Value")]
		UncertainLastUsableValue = 68,
        [System.ComponentModel.Description("OPC Quality Uncertain/Sensor Not Accurate")]
		UncertainSensorInaccurate = 80,
        [System.ComponentModel.Description("OPC Quality Uncertain/EU Units Exceeded")]
		UncertainEUUnitsExceeded = 84,
        [System.ComponentModel.Description("OPC Quality Uncertain/Sub Normal")]
        UncertainSubNormal = 88,
        [System.ComponentModel.Description("OPC Quality Good/Non Specific")]
		GoodNonSpecific = 192,
        [System.ComponentModel.Description("OPC Quality Good/Local Override")]
		GoodLocalOverride = 216,
        [System.ComponentModel.Description("OPC No Quality/No Value")]
		NoQuality = 255
	}

	public enum OSIPIVersion {
        Default = 0
    }

	/// <summary>
	/// Each value equals the interval length in minutes, for example Hourly is 60 and Daily is 1440
	/// (24 × 60), so the number can be used directly as a minute count.
	/// </summary>
	public enum Resolution {
		[System.ComponentModel.Description("1 Minute")]
		OneMinute = 1,
		[System.ComponentModel.Description("5 Minute")]
		FiveMinute = 5,
		[System.ComponentModel.Description("10 Minute")]
		TenMinute = 10,
		[System.ComponentModel.Description("15 Minute")]
		FifteenMinute = 15,
		[System.ComponentModel.Description("30 Minute")]
		ThirtyMinute = 30,
		[System.ComponentModel.Description("Hourly")]
		Hourly = 60,
		[System.ComponentModel.Description("Daily")]
		Daily = 1440
	}

	public enum SummaryType {
		None = 0,
		[System.ComponentModel.Description("Average")]
		Avg = 1,
		[System.ComponentModel.Description("Maximum")]
		Max = 2,
		[System.ComponentModel.Description("Minimum")]
		Min = 3,
		[System.ComponentModel.Description("Count")]
		Count = 4
	}

	/// <summary>
	/// Values are implicit from 0 in declaration order, so inserting or reordering members changes
	/// the stored numbers of every member after the change.
	/// </summary>
	public enum WonderwareVersion {
		[System.ComponentModel.Description("Wonderware Historian 2014 R2")]
		Historian2014R2 = 0,
		[System.ComponentModel.Description("Wonderware Historian 2014 P01")]
		Historian2014P01,
		[System.ComponentModel.Description("Wonderware Historian 2014")]
		Historian2014,
		[System.ComponentModel.Description("Wonderware Historian 2012 R2 P03")]
		Historian2012R2P03,
		[System.ComponentModel.Description("Wonderware Historian 2012 R2 P02")]
		Historian2012R2P02
	}
}
