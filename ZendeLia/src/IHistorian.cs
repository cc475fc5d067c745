/*
 * Contract that each historian backend implements: connect, read snapshots or summarized ranges,
 * write dated values, and browse tags and the server version, with a cancel flag that
 * RequestCancel sets and ResetCancelFlag clears.
 */
using System;
using System.Collections.Generic;
using System.Security;

namespace ZendeLia {

	public interface IHistorian {
		HistorianTypeEnum HistorianType { get; }
		string Server { get; }
		string LoggedInUser { get; }
		string Status { get; }
		string LastError { get; }

		bool Connect(string Server);
		bool Connect(string Server, SecureString Username, SecureString Password);
		bool Disconnect();
		bool IsConnected();

		HistorianData GetSnapshot(string TagName);
		List<HistorianData> GetValues(string TagName, DateTime StartDate, DateTime EndDate, Resolution Resolution, SummaryType SummaryType, bool ReturnBadQuality = false);
		void WriteValues(string TagName, Dictionary<DateTime, object> DatedValues);

		string[] GetTagList();
		List<TagInfo> GetTagInfo(params string[] TagNames);
		Dictionary<string, string> GetInfoItems(string TagName);

		Version GetServerVersion();
		string GetServerVersionString();


		/// <summary>
		/// ref lets the implementation hand a different tag name back to the caller.
		/// </summary>
		bool TagExists(ref string TagName);

		void RequestCancel();
		void ResetCancelFlag();
	}
}
