/*
 * Checks the countdown timer on a real clock: started at 3 it ticks 2, 1, 0, and the action set
 * for second 1 runs right after that tick.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;

[Collection("phone")]
public class TimerTests
{
    [Fact]
    public void CountsDownASecondAtATimeAndRunsTheActionAtItsSecond()
    {
        using (new PhoneHarness())
        {
            var seen = new List<int>();
            var completed = new ManualResetEventSlim();
            var timer = new beltenix.Helpers.Timer();
            timer.OnTicked += seconds => seen.Add(seconds);
            timer.InvokeAt(1, () => seen.Add(100));
            timer.OnCompleted += completed.Set;
            timer.Start(3);
            // The bounded wait makes a timer that never completes fail the test instead of hanging
            // it.
            Assert.True(completed.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { 2, 1, 100, 0 }, seen);
        }
    }
}
