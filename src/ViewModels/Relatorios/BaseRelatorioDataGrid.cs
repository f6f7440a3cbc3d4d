/*
 * Builds grid columns and a typed row list from semicolon-separated column descriptions, then
 * turns each semicolon-separated data line into one row object. MapType must run before
 * CreateObjectFromValue: it fills Columns, MappedColumnType and MappedTupleType and replaces
 * ItemSource with an empty list of that tuple type, and CreateObjectFromValue reads these to
 * convert each field. The row it returns is not added to ItemSource here. Subclasses can override
 * the tap hooks.
 */
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;


namespace commerce.ViewModels.Relatorios
{
	public abstract class BaseRelatorioDataGrid : BaseRelatorio
	{
		/// <summary>
		/// Joins the names of a column bound to a path of two members.
		/// </summary>
		protected const string Delimitador = ".";

		ColumnSizer columnSizer;
		public ColumnSizer ColumnSizer
		{
			get { return columnSizer; }
			set { columnSizer = value; }
		}

		IEnumerable itemSource;
		public IEnumerable ItemSource
		{
			get { return itemSource; }

			protected set { itemSource = value; }
		}

		List<GridColumn> columns;
		public List<GridColumn> Columns
		{
			get { return columns; }

			protected set { columns = value; }
		}

		List<GridTableSummaryRow> summaryRows;
		public List<GridTableSummaryRow> SummaryRows
		{
			get { return summaryRows; }

			protected set { summaryRows = value; }
		}

		Type mappedTupleType;
		protected Type MappedTupleType
		{
			get { return mappedTupleType; }
			private set { mappedTupleType = value; }
		}

		List<Type> mappedColumnType;
		protected List<Type> MappedColumnType
		{
			get { return mappedColumnType; }
			private set { mappedColumnType = value; }
		}


		/// <summary>
		/// Only as many columns as the shortest of the three lists are made; names "A;B;C" with two
		/// sizes and two types give two columns.
		/// </summary>
		protected void MapType(string ColumnNames, string ColumnSizes, string ColumnTypes)
		{
			var ColumnNames2 = ColumnNames.Split(';');
			var ColumnSizes2 = ColumnSizes.Split(';');
			var ColumnTypes2 = ColumnTypes.Split(';');

			MappedColumnType = new List<Type>();
			Columns = new List<GridColumn>();

			int i;
			GridTextColumn column;

			for (i = 0; i < Math.Min(ColumnNames2.Length, Math.Min(ColumnSizes2.Length, ColumnTypes2.Length)); i++)
			{
				column = new GridTextColumn
				{
					HeaderText = ColumnNames2[i],
					MappingName = "Item" + (i + 1),
					ColumnSizer = ColumnSizer.Star
				};
				Columns.Add(column);

				// Type codes ignore case and surrounding spaces; any unknown code maps to String.
				switch (ColumnTypes2[i].ToUpper().Trim())
				{
					case "I":
						MappedColumnType.Add(typeof(Int64));
						break;
					case "$":
					case "C":
						MappedColumnType.Add(typeof(Decimal));
						break;
					case "F":
						MappedColumnType.Add(typeof(Double));
						break;
					case "D":
					case "DT":
						MappedColumnType.Add(typeof(DateTime));
						break;
					default:
						MappedColumnType.Add(typeof(String));
						break;
				}
			}

			// Builds an Infrastructure.Tuple with one generic argument per column, whose ItemN
			// properties the grid reads; with no columns or an arity the Tuple lacks, GetType
			// returns null and this throws.
			MappedTupleType = Type.GetType("commerce.Infrastructure.Tuple`" + Columns.Count).MakeGenericType(MappedColumnType.ToArray());

			Type MyListClassType = typeof(List<>).MakeGenericType(new Type[] { MappedTupleType });

			ItemSource = (IList)Activator.CreateInstance(MyListClassType);

		}

		protected object CreateObjectFromValue(string Value)
		{
			object MappedTuple;
			PropertyInfo MappedProperty;

			// The tuple is an object, so the property writes below change the one returned.
			MappedTuple = Activator.CreateInstance(MappedTupleType);

			var MappedColumnValues = Value.Split(';');

			// Fields beyond the column count are ignored, and missing fields leave the tuple's
			// default values.
			for (int i = 0; i < Math.Min(MappedColumnValues.Length, Columns.Count); i++)
			{
				MappedProperty = MappedTupleType.GetRuntimeProperty("Item" + (i + 1));

				if (MappedColumnType[i] == typeof(Int64))
				{
					// Parsing uses the invariant culture, so '.' is the decimal separator; text
					// that fails to parse stores 0 instead of throwing.
					Int64.TryParse(MappedColumnValues[i], NumberStyles.Float, CultureInfo.InvariantCulture, out Int64 a);

					MappedProperty.SetValue(MappedTuple, a);
				}
				else if (MappedColumnType[i] == typeof(Decimal))
				{
					Decimal.TryParse(MappedColumnValues[i], NumberStyles.Float, CultureInfo.InvariantCulture, out Decimal a);

					MappedProperty.SetValue(MappedTuple, a);
				}
				else if (MappedColumnType[i] == typeof(Double))
				{
					Double.TryParse(MappedColumnValues[i], NumberStyles.Float, CultureInfo.InvariantCulture, out Double a);

					MappedProperty.SetValue(MappedTuple, a);
				}
				else if (MappedColumnType[i] == typeof(DateTime))
				{
					// Reads eight digits as year (4), month (2) and day (2); unlike the numeric
					// cases, short or bad text throws here.
					var a = new DateTime(Int32.Parse(MappedColumnValues[i].Substring(0, 4)), Int32.Parse(MappedColumnValues[i].Substring(4, 2)), Int32.Parse(MappedColumnValues[i].Substring(6, 2)));

					MappedProperty.SetValue(MappedTuple, a);
				}
				else
				{
					// Strings and unknown codes keep the field text unchanged.
					MappedProperty.SetValue(MappedTuple, MappedColumnValues[i]);
				}
			}

			return MappedTuple;
		}


		/// <summary>
		/// Empty hooks; subclasses override them to react to taps on a row and column.
		/// </summary>
		public virtual void ItemDoubleTapped(object DataRow, string Column)
		{
		}

		public virtual void ItemTapped(object DataRow, string Column)
		{
		}
	}
}
