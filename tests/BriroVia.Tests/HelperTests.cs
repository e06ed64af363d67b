using CocosSharp;
using ExtensionMethods;
using Keys2;
using Xunit;

namespace BriroVia.Tests
{
    // CGRect and MyExtensions: the geometry and conversions that placing and dragging rest on.
    public class HelperTests
    {
        [Fact]
        public void ARectContainsItsMinimumEdgeButNotItsMaximum()
        {
            CGRect rect = CGRect.Make(10, 20, 100, 50);
            Assert.True(CGRect.ContainsPoint(rect, new CCPoint(10, 20)));
            Assert.True(rect.ContainsPoint(new CCPoint(109.9f, 69.9f)));
            Assert.False(CGRect.ContainsPoint(rect, new CCPoint(110, 40)));
            Assert.False(CGRect.ContainsPoint(rect, new CCPoint(50, 70)));
            Assert.False(CGRect.ContainsPoint(rect, new CCPoint(9.9f, 40)));
        }

        [Fact]
        public void ANegativeSizeIsStandardisedForMinMidMax()
        {
            CGRect rect = CGRect.Make(100, 50, -40, -20);
            Assert.Equal(60, CGRect.GetMinX(rect));
            Assert.Equal(80, CGRect.GetMidX(rect));
            Assert.Equal(100, CGRect.GetMaxX(rect));
            Assert.Equal(30, CGRect.GetMinY(rect));
            Assert.Equal(40, CGRect.GetMidY(rect));
            Assert.Equal(50, CGRect.GetMaxY(rect));
            Assert.True(CGRect.ContainsPoint(rect, new CCPoint(70, 35)));
        }

        [Fact]
        public void RectsThatOnlyTouchDoNotIntersect()
        {
            CGRect table = CGRect.Make(0, 0, 100, 100);
            Assert.True(CGRect.IntersectsRect(table, CGRect.Make(99, 99, 10, 10)));
            Assert.False(CGRect.IntersectsRect(table, CGRect.Make(100, 0, 10, 10)));
            Assert.False(CGRect.IntersectsRect(table, CGRect.Make(0, 100, 10, 10)));
            Assert.True(CGRect.IntersectsRect(table, CGRect.Make(150, 150, -60, -60)));
        }

        [Fact]
        public void ValuesConvertTheWayPlistDataIsRead()
        {
            Assert.Equal(2.5f, new ItemValue("2.5kg").FloatValue());
            Assert.Equal(12, new ItemValue("12.7").IntValue());
            Assert.Equal(0, new ItemValue("abc").IntValue());
            Assert.True(new ItemValue("YES").BoolValue());
            Assert.True(new ItemValue("true").BoolValue());
            Assert.False(new ItemValue("NO").BoolValue());
            Assert.False(new ItemValue("0").BoolValue());
            Assert.Equal(0f, ((object)null).FloatValue());
            Assert.True("cup".IsEqualToString("cup"));
            Assert.False(((string)null).IsEqualToString(null));
        }
    }
}
