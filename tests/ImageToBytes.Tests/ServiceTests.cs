using ImageToBytes.Services;

namespace ImageToBytes.Tests;

public class ServiceTests
{
    [Fact]
    public void StartedServiceDoesRoundsUntilStopped()
    {
        TestHost.Reset();
        TestHost.WriteSettings();
        var service = new ImageToByteService();

        service.Start();
        var sent = SpinWait.SpinUntil(() => TestHost.Received.Any(body => body.Contains("kripto_currency.jpg")), TimeSpan.FromSeconds(60));
        service.Stop();

        Assert.True(sent);
        Assert.True(File.Exists("Images/Kripto/kripto_currency_caption.txt"));
    }
}
