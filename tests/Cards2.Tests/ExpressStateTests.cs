/*
 * Checks that ExpressData.StateID maps logistics state strings to text resource ids: "finish" in
 * lower case and "Agent" in mixed case both map, and "LOST" maps to the failed text.
 */
using NS_CardExpress;
using Xunit;

namespace Cards2.Tests
{
    public class ExpressStateTests
    {
        [Theory]
        [InlineData("TRANSPORT", "IDS_Express_STATE_TRANSPORT")]
        [InlineData("finish", "IDS_Express_STATE_FINISH")]
        [InlineData("Agent", "IDS_Express_STATE_AGENT")]
        [InlineData("LOST", "IDS_Express_STATE_FAILED")]
        public void StateID_MapsTheLogisticsStateToItsText(string state, string id)
        {
            Assert.Equal(id, ExpressData.StateID(state));
        }
    }
}
