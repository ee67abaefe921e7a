/*
 * Checks the retry helpers: Retry stops at the first true result, and RetryThrower returns false
 * after every attempt throws.
 */
using System;
using QuaraTro.Utilities;
using Xunit;

namespace Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void RetryStopsAtFirstSuccessAndRetryThrowerSwallowsUntilTheLastTry()
        {
            int calls = 0;
            Assert.True(Small.Retry(5, () => ++calls == 3));
            Assert.Equal(3, calls);
            calls = 0;
            Assert.False(Small.RetryThrower(3, () => { calls++; throw new TimeoutException(); }));
            Assert.Equal(3, calls);
        }
    }
}
