/*
 * Lists employees in a spinner. The employee id is the key for finding positions, and the row text
 * is the formatted name.
 */
using System;
using System.Collections.Generic;
using Android.App;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common.Formatting;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
	public class EmployeeSpinnerAdapter : ItemSpinnerAdapter<EmployeeInfo>
	{
		bool showTitle;

		public EmployeeSpinnerAdapter(Activity context, IEnumerable<EmployeeInfo> items, bool showTitle) : base(context, items)
		{
			this.showTitle = showTitle;
		}

		protected override long GetId(EmployeeInfo item)
		{
			return item.Id;
		}

		protected override string GetText(EmployeeInfo item)
		{
			// The title is passed to the formatter only when the constructor asked for it;
			// otherwise null is passed, so the same employee can show with or without a title
			// depending on the adapter.
			return Formatter.FormatPerson(PersonFormat.Name, item.Forename, item.Surname, null, null, showTitle ? item.Title : null);
		}
	}
}
