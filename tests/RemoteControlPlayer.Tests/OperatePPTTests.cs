/*
 * Checks that when PowerPoint cannot be started, PPTOpen throws, both slide moves report false,
 * and PPTClose returns without throwing.
 */
using System;
using Xunit;

namespace RemoteControlPlayer.Tests
{
    public class OperatePPTTests
    {
        [Fact]
        public void WithoutPowerPointOpenFailsAndLeavesNoSessionSoSlidesCannotMove()
        {
            OperatePPT ppt = new OperatePPT();
            Assert.ThrowsAny<Exception>(() => ppt.PPTOpen("/tmp/show.pptx"));

            Assert.False(ppt.NextSlide());
            Assert.False(ppt.PreviousSlide());
            ppt.PPTClose();
        }
    }
}
