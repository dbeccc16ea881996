/*
 * Maps a file entry type code to the symbol character, read from string resources, that stands for
 * that kind of entry. Several codes share one symbol, such as the six prescription codes.
 */
using System;
using Android.Content;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	public static class FileEntrySymbolMapping
	{
		public static string GetSymbolCharacter(Context context, string fileEntryType)
		{
			// Codes are trimmed and upper-cased first, so " lab " matches "LAB" and yields the
			// laboratory symbol. A null code throws from Trim.
			switch (fileEntryType.Trim().ToUpper())
			{
			case "CAV":
				return context.Resources.GetString(Resource.String.symbol_cave);
			case "ALL":
				return context.Resources.GetString(Resource.String.symbol_allergy);
			case "DM":
				return context.Resources.GetString(Resource.String.symbol_permanent_medication);
			case "MEV":
				return context.Resources.GetString(Resource.String.symbol_medication);
			case "GRP":
			case "FRP":
			case "FP1":
			case "FP2":
			case "BTM":
			case "TRP":
				return context.Resources.GetString(Resource.String.symbol_prescription);
			case "B":
			case "A":
				return context.Resources.GetString(Resource.String.symbol_findings);
			case "LAB":
			case "LBL":
			case "LB_":
				return context.Resources.GetString(Resource.String.symbol_laboratory);
			case "DD":
			case "D":
				return context.Resources.GetString(Resource.String.symbol_diagnosis);
			// Unrecognized codes yield an empty string rather than an error.
			default:
				return string.Empty;
			}
		}
	}
}
