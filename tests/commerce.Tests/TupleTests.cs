using commerce.Infrastructure;
using Xunit;

namespace commerce.Tests
{
    public class TupleTests
    {
        [Fact]
        public void Tuples_compare_by_content_and_null_rules_hold()
        {
            var a = new Tuple<int, string>(1, "x");
            var b = new Tuple<int, string>(1, "x");
            Assert.True(a == b);
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.False(a == new Tuple<int, string>(1, "y"));
            Assert.False(a == null);
            Assert.True((Tuple<int, string>)null == null);
            Assert.False(a.Equals(new Tuple<int, string, int>(1, "x", 0)));
        }
    }
}
