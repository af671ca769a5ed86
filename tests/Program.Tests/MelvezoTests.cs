using Melvezo;
using Xunit;

namespace Program.Tests
{
    /// <summary>The framework's timers and delayed messages, on their own.</summary>
    public class MelvezoTests
    {
        [Fact]
        public void ALingeredUpdateThatRearmsItselfFromItsActionFiresAgain()
        {
            int fired = 0;
            LingeredUpdate update = null;
            update = new LingeredUpdate(() => { if (++fired == 1) update.Reset(1f); }, 1f);

            update.Update(1f);
            update.Update(1f);

            Assert.Equal(2, fired);
        }
    }
}
