/*
 * Lists billing certificates in a spinner. Each row shows the certificate code, and the
 * certificate id is the key that the base class uses to find an item's position.
 */
using System;
using System.Collections.Generic;
using Android.App;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
	public class BillingCertificateSpinnerAdapter : ItemSpinnerAdapter<BillingCertificate>
	{
		public BillingCertificateSpinnerAdapter(Activity context, IEnumerable<BillingCertificate> items) : base(context, items)
		{
		}

		protected override long GetId(BillingCertificate item)
		{
			return item.Id;
		}

		protected override string GetText(BillingCertificate item)
		{
			return item.Code;
		}
	}
}
