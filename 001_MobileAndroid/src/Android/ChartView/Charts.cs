using Android.Graphics;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	public enum AxisOrientation
	{
		X,
		Y
	}

	public enum AxisSteps
	{
		Auto,
		Value
	}

	public interface IChartAxis
	{
		AxisSteps AxisSteps { get; }
		string ValueFormat { get; }
	}

	public interface IChartSeries
	{
		object GetXValue(object dataObject);
		object GetYValue(object dataObject);
		Color LineColor { get; }
		ChartAxis XAxis { get; }
		ChartAxis YAxis { get; }

		object Data { get; set; }
	}
}
