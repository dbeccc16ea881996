/*
 * Binds a sequence of PatientTag records to rows built from the SettingsPatientTag layout, showing
 * each patient's formatted name, short date of birth and a round picture. A default circular
 * contact picture is made once per adapter and shown first on every row. ImageLoader then loads
 * the patient's own picture into the same view, but only when preview images are enabled globally
 * and the patient has an image update value. Row positions index directly into Items, which can be
 * replaced through the property.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Graphics;
using Android.Widget;
using Android.OS;

using VALVIVEX.Norroza.M1.Mobile.Common.Formatting;
using VALVIVEX.Norroza.M1.Mobile.Common.Tools;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper;

using File = Java.IO.File;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
    public class PatientTagListViewAdapter : BaseAdapter<PatientTag>
    {
        /// <summary>
        /// Any IEnumerable is accepted. Count and the indexer walk it through LINQ, so a lazy query
        /// is evaluated again on each call.
        /// </summary>
        private IEnumerable<PatientTag> _items;

        public IEnumerable<PatientTag> Items {
            get { return _items; }
            set { _items = value; }
        }

        private Activity context = null;
        /// <summary>
        /// Built on first use in GetView and shared by every row after that.
        /// </summary>
        private Bitmap defaultBitmap = null;

        public PatientTagListViewAdapter (Activity context, IEnumerable<PatientTag> items) : base ()
        {
            this.context = context;
            _items = items;
        }

        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override PatientTag this[int position]
        {
            get { return Items.ElementAt (position); }
        }

        public override int Count
        {
            get
            {
                // A null sequence counts as empty.
                if (Items != null)
                    return Items.Count();
                else
                    return 0;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.SettingsPatientTag, null);
            }

            TextView name = view.FindViewById<TextView>(Resource.Id.Name);
            TextView birthday = view.FindViewById<TextView>(Resource.Id.Birthday);
            ImageView image = view.FindViewById<ImageView>(Resource.Id.Image);

            if (image != null)
            {
                // The circle is 40 dip wide, converted to pixels for this device, and tinted with
                // primaryColor.
                if (defaultBitmap == null)
                {
                    float smallPersonImageDimension= DeviceHelper.GetDimension(context, ComplexUnitType.Dip, 40);
                    defaultBitmap = GraphicsHelper.CreateCircleShape(BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.ic_default_contact), smallPersonImageDimension, context.Resources.GetColor(Resource.Color.primaryColor));
                }
                // Set on every bind, so a recycled row never shows another patient's picture
                // before the new one is loaded.
                image.SetImageBitmap(defaultBitmap);
            }

            PatientTag item = Items.ElementAt(position);
            if (name != null)
                name.Text = Formatter.FormatPerson(PersonFormat.Name, item.Forename, item.Surname);

            if (birthday != null)
            {
                // ToShortDateString uses the current culture. A missing date clears the field so
                // text from a recycled row does not remain.
                if (item.DateOfBirth.HasValue)
                    birthday.Text = item.DateOfBirth.Value.ToShortDateString();
                else
                    birthday.Text = string.Empty;
            }

            if (GlobalContext.CurrentContext.LoadPatientPreviewImages && image != null && item.PatientImageUpdate.HasValue)
            {
                // The patient id goes into the view's Tag before the load starts. The default
                // bitmap and a 40 by 40 target size are passed along with it.
                image.Tag = item.Id;

                ImageLoader.LoadImage(context, ImageLoader.ImageType.Patient, item.Id, item.PatientImageUpdate, true, image,
                                        defaultBitmap, targetWidth:40, targetHeight:40);
            }

            return view;
        }
    }
}
