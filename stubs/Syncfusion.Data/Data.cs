// Stand-in for the Syncfusion.Data assembly (namespace Syncfusion.Data): the data-side types that the
// app and the grid stand-in use. Written from the callers in src.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Syncfusion.Data
{
    /// <summary>A source that can load further items on demand.</summary>
    public interface ISupportIncrementalLoading
    {
        bool HasMoreItems { get; }
        void LoadMoreItemsAsync(uint count);
    }

    public enum SummaryType
    {
        CountAggregate,
        DoubleAggregate
    }

    public interface ISummaryColumn
    {
        string Name { get; }
        string MappingName { get; }
        string Format { get; }
        SummaryType SummaryType { get; }
    }

    /// <summary>The records of a source as a grid shows them: those that pass Filter.</summary>
    public class RecordsView : IEnumerable
    {
        readonly List<object> records = new List<object>();
        readonly IEnumerable source;

        public RecordsView(IEnumerable source)
        {
            this.source = source ?? throw new ArgumentNullException(nameof(source));
            if (source is INotifyCollectionChanged changing)
                changing.CollectionChanged += (s, e) => RefreshFilter();
            RefreshFilter();
        }

        public Predicate<object> Filter { get; set; }

        /// <summary>Evaluates Filter again over every item of the source.</summary>
        public void RefreshFilter()
        {
            var filter = Filter;
            records.Clear();
            foreach (var item in source)
                if (filter == null || filter(item))
                    records.Add(item);
        }

        public IEnumerator GetEnumerator() => records.GetEnumerator();
    }
}
