/*
 * Runs ImageToByteService on its own and watches the listener for the Kripto picture. It checks
 * that rounds repeat until Stop and that Stop returns at once even during the sleep between
 * rounds.
 */
using System.Diagnostics;
using ImageToBytes.Services;

namespace ImageToBytes.Tests;

public class ServiceTests
{
    public ServiceTests()
    {
        TestHost.Reset();
        // The service reads settings.json itself, so this file is what gives it the one-minute
        // sleep and the listener's address.
        TestHost.WriteSettings();
        // Today's default publication is done, so a round sends only the new Kripto picture.
        TestHost.Execute("INSERT INTO \"KriptoCurrency\" (\"Code\", \"Price\") VALUES ('BTC', 98000); INSERT INTO \"CheckSending\" VALUES ('Default', CURRENT_DATE, 1)");
    }

    /// <summary>
    /// Polls the received bodies until one names kripto_currency.jpg or the timeout passes.
    /// </summary>
    private static bool KriptoSent(TimeSpan timeout) => SpinWait.SpinUntil(() => TestHost.Received.Any(body => body.Contains("kripto_currency.jpg")), timeout);

    // Lets the round end, stops the service and tells whether Stop came back without waiting out the sleep.
    private static bool StoppedAtOnce(ImageToByteService service)
    {
        Thread.Sleep(1000);
        var stopwatch = Stopwatch.StartNew();
        service.Stop();
        // Ten seconds is well under the one-minute sleep, so true means Stop cut the sleep short.
        return stopwatch.Elapsed < TimeSpan.FromSeconds(10);
    }

    [Fact]
    public void StartedServiceDoesRoundsUntilStopped()
    {
        var service = new ImageToByteService();

        service.Start();
        var sent = KriptoSent(TimeSpan.FromSeconds(60));

        Assert.True(StoppedAtOnce(service));
        Assert.True(sent);
        Assert.True(File.Exists("Images/Kripto/kripto_currency_caption.txt"));
    }

    [Fact]
    public void RoundThatFailsSleepsBeforeTheNext()
    {
        // With CheckSending renamed, the round's query fails. Restoring the table a second later
        // leaves a five-second window in which a fresh round would send Kripto, and none does
        // because the failed round sleeps first.
        TestHost.Execute("ALTER TABLE \"CheckSending\" RENAME TO \"CheckSendingAway\"");
        var service = new ImageToByteService();

        service.Start();
        Thread.Sleep(1000);
        TestHost.Execute("ALTER TABLE \"CheckSendingAway\" RENAME TO \"CheckSending\"");
        var sent = KriptoSent(TimeSpan.FromSeconds(5));

        Assert.True(StoppedAtOnce(service));
        Assert.False(sent);
    }
}
