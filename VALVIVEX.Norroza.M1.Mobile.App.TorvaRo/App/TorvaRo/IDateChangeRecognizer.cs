/*
 * Callback contract for a listener told which date was chosen.
 */
using System;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	public interface IDateChangeRecognizer
	{
		void OnDateChoosen(DateTime date);
	}
}
