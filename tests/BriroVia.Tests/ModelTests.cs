using System;
using System.IO;
using System.Text;
using Attachments;
using AppUtilities;
using ExtensionMethods;
using Collections2;
using Storage;
using Xunit;

namespace BriroVia.Tests
{
    // The plist model: loading the house, saving and restoring play all rest on a plist read by
    // DataSerializer and written back by the model reading back equal.
    public class ModelTests
    {
        [Fact]
        public void TheShippedHouseReadsBackEqualAfterWritingAndGzip()
        {
            byte[] xml = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Assets", "house.plist"));
            var house = (PropertyBag)DataSerializer.Deserialize(xml);
            var rooms = (ObjectList)house.ObjectForKey("rooms");
            Assert.True(rooms.Count >= 2);

            byte[] written = Encoding.UTF8.GetBytes(house.ToXmlPropertyList());
            var again = (PropertyBag)DataSerializer.Deserialize(DeviceRun.Gzip(written));
            Assert.True(house.Equals(again));
            Assert.Equal(rooms.Count, ((ObjectList)again.ObjectForKey("rooms")).Count);
        }

        [Fact]
        public void ValuesOfEveryKindSurviveTheRoundTrip()
        {
            string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict>"
                + "<key>name</key><string>cup &amp; saucer</string><key>w</key><integer>1024</integer>"
                + "<key>scale</key><real>0.5</real><key>movable</key><true/><key>door</key><false/>"
                + "<key>when</key><date>2026-12-10T10:00:00Z</date><key>parts</key><dict><key>x</key><integer>-3</integer></dict>"
                + "<key>types</key><array><string>Cup</string><integer>7</integer></array></dict></plist>";
            var bag = (PropertyBag)DataSerializer.Deserialize(Encoding.UTF8.GetBytes(xml));
            var again = (PropertyBag)DataSerializer.Deserialize(Encoding.UTF8.GetBytes(bag.ToXmlPropertyList()));

            Assert.True(bag.Equals(again));
            Assert.Equal("cup & saucer", again.ObjectForKey("name").StringValue());
            Assert.Equal(1024, again.ObjectForKey("w").IntValue());
            Assert.Equal(0.5f, again.ObjectForKey("scale").FloatValue());
            Assert.True(again.ObjectForKey("movable").BoolValue());
            Assert.False(again.ObjectForKey("door").BoolValue());
            Assert.Equal(-3, ((PropertyBag)again.ObjectForKey("parts")).ObjectForKey("x").IntValue());
            Assert.Equal(new DateTime(2026, 12, 10, 10, 0, 0, DateTimeKind.Utc), ((DateTime)again.ObjectForKey("when")).ToUniversalTime());

            bag.SetObjectForKey("mug", "name");
            Assert.False(bag.Equals(again));
        }

        [Fact]
        public void AMissingKeyIsTheMarkerAndReadsAsNothing()
        {
            var bag = new PropertyBag();
            Assert.IsType<ObjectMarker>(bag.ObjectForKey("nothing"));
            Assert.Equal(0, bag.ObjectForKey("nothing").IntValue());
            Assert.False(bag.ObjectForKey("nothing").BoolValue());
            Assert.Null(bag.ObjectForKey("nothing").StringValue());
        }
    }
}
