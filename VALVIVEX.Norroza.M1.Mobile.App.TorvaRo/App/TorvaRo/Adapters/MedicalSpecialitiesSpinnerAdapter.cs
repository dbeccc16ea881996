/*
 * Lists medical specialities in a spinner. Each row shows the speciality name, and the id is the
 * key for finding an item's position.
 */
using System;
using System.Collections.Generic;
using Android.App;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
	public class MedicalSpecialitiesSpinnerAdapter : ItemSpinnerAdapter<MedicalSpeciality>
	{
		public MedicalSpecialitiesSpinnerAdapter(Activity context, IEnumerable<MedicalSpeciality> items) : base(context, items)
		{
		}

		protected override long GetId(MedicalSpeciality item)
		{
			return item.Id;
		}

		protected override string GetText(MedicalSpeciality item)
		{
			return item.Name;
		}
	}
}
