using Xunit;

namespace RemoteControlPlayer.Tests
{
    public class OperatePPTTests
    {
        [Fact]
        public void WithoutPowerPointOpenLeavesNoSessionSoSlidesCannotMove()
        {
            OperatePPT ppt = new OperatePPT();
            ppt.PPTOpen("/tmp/show.pptx");

            Assert.False(ppt.NextSlide());
            Assert.False(ppt.PreviousSlide());
            ppt.PPTClose();
        }
    }
}
