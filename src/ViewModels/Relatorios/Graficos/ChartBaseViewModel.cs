/*
 * Holds the chart's data points together with axis titles and the member paths that the X and Y
 * values bind to. The titles and paths default to empty strings, and their setters only store the
 * value, with no change notification. Only subclasses can replace ItemSource.
 */
using Syncfusion.SfChart.XForms;
using System.Collections.ObjectModel;

namespace commerce.ViewModels.Relatorios.Graficos
{
	internal abstract class ChartBaseViewModel : BaseRelatorio
	{
		ObservableCollection<ChartDataPoint> itemSource;
		public ObservableCollection<ChartDataPoint> ItemSource
		{
			get { return itemSource; }
			protected set { itemSource = value; }
		}

		public string PrimaryAxisTitle
		{
			get { return primaryAxisTitle; }
			set { primaryAxisTitle = value; }
		}

		public string SecondaryAxisTitle
		{
			get { return secondaryAxisTitle; }
			set { secondaryAxisTitle = value; }
		}

		public string XBindingPath
		{
			get { return xBindingPath; }
			set { xBindingPath = value; }
		}

		public string YBindingPath
		{
			get { return yBindingPath; }
			set { yBindingPath = value; }
		}

		string primaryAxisTitle = "";
		string secondaryAxisTitle = "";
		string xBindingPath = "";
		string yBindingPath = "";
	}
}
