using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
	public class MedicalSpecialitiesSpinnerAdapter : BaseAdapter<MedicalSpeciality>
	{
		IEnumerable<MedicalSpeciality> _items;
		Activity context;

		public MedicalSpecialitiesSpinnerAdapter(Activity context, IEnumerable<MedicalSpeciality> items)
		{
			this.context = context;
			this._items = items;
		}

		public int GetPostion(MedicalSpeciality item)
		{
			return _items.ToList().FindIndex(x => x.Id == item.Id);
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override MedicalSpeciality this[int position]
		{
			get { return _items.ElementAt(position); }
		}

		public override int Count
		{
			get
			{
				return _items != null ? _items.Count() : 0;
			}
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView;
			if (view == null)
				view = context.LayoutInflater.Inflate(Resource.Layout.ListViewItem2, null);

			var item = _items.ElementAt(position);

			Control.SetText(view.FindViewById<TextView>(Resource.Id.textViewLeft), item.Name);
			Control.SetText(view.FindViewById<TextView>(Resource.Id.textViewRight), string.Empty);

			return view;
		}
	}
}
