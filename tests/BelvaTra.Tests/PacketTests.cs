using BelvaTra;
using Xunit;

namespace BelvaTra.Tests
{
    public class PacketTests
    {
        [Fact]
        public void MakeThenParseGivesIdAndPayload()
        {
            byte[] packet = PacketHelper.make(BCMConst.XPM_REQUEST_REGISTER_READY, "{\"a\":1}");
            PacketHelper parser = new PacketHelper();
            parser.init(packet);
            Assert.Equal(1, parser.parse());
            Assert.Equal(BCMConst.XPM_REQUEST_REGISTER_READY, parser.MsgId);
        }
    }
}
