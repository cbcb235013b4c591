/*
 * Checks that with expiration detection on and the time service unreachable, pressing start only
 * raises an alert and the game stays in the Main scene.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class ExpiryCheckTests : GameTest
{
    [Fact]
    public void WithTheCheckOnAnUnreachableTimeServiceKeepsTheStartClosed()
    {
        // Port 0 lets the system pick a free port; stopping the listener right away leaves nothing
        // listening there, so the routed request is refused.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string asked = null;
        Engine.WebRoute = url =>
        {
            asked = url;
            return "http://127.0.0.1:" + closedPort + "/";
        };
        MainSceneBuilder.Launch();
        MainView view = MainSceneBuilder.Open(v => v.isEnableExpirationDetection = true);
        Assert.StartsWith("http://api.m.taobao.com/", asked);

        Click(view.startGameBtn);
        Assert.False(view.alert.gameObject.activeSelf);
        // Up to 250 frames of 20 ms give the failed request time to finish, clicking start again
        // each time.
        for (int i = 0; i < 250 && !view.alert.gameObject.activeSelf; i++)
        {
            Engine.Frame();
            Thread.Sleep(20);
            Click(view.startGameBtn);
        }

        Assert.True(view.alert.gameObject.activeSelf);
        Engine.Frame();
        Assert.Equal("Main", Engine.SceneName);
    }
}
