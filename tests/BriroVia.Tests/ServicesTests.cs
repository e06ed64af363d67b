using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Nb4W4rDicAHvwKk6dq7;
using Xunit;

namespace BriroVia.Tests
{
    // Analytics and crash reports, the remote banner and the log.
    public class ServicesTests
    {
        private static string S(int id) => RedK47D6Q0EhlUjlpLq.ReadResourceString(id);

        private static string Log(DeviceRun run, int nameId) => File.ReadAllText(Path.Combine(run.DataDir, "cache", S(nameId)));

        [Fact]
        public void TheLogHoldsTheStartsMessagesAndTheTrackedEvents()
        {
            DeviceRun run = DeviceRun.Start("wait 2");
            string log = Log(run, 4792);
            Assert.Contains(S(34458), log);
            Assert.Contains(S(6432), log);
            Assert.Contains("[AppCenter] Analytics event " + S(34588), log);
            Assert.Contains("[AppCenter] Analytics event " + S(34272), log);
        }

        [Fact]
        public void ASecondStartFindsTheFirstStartsLogRotated()
        {
            string data = DeviceRun.NewDataDir();
            DeviceRun.Start("wait 1", data, "--extra", S(6628) + "=room/102/100");
            DeviceRun second = DeviceRun.Start("wait 1", data);
            Assert.Contains(S(6494) + "room/102/100", Log(second, 34404));
            Assert.DoesNotContain("room/102/100", Log(second, 4792));
            Assert.Contains(S(34458), Log(second, 4792));
        }

        [Fact]
        public void ACrashReportCarriesThePreviousLogWhenThereIsOne()
        {
            // A launch extra "room/5" lacks its y: HandleLaunchExtra dies of it.
            DeviceRun first = DeviceRun.Start("wait 1", null, "--extra", S(6628) + "=room/5");
            Assert.Equal(1, first.ExitCode);
            Assert.Contains("[AppCenter] Analytics event " + S(34770), Log(first, 4792));

            string data = DeviceRun.NewDataDir();
            DeviceRun.Start("wait 1", data);
            DeviceRun crashed = DeviceRun.Start("wait 1", data, "--extra", S(6628) + "=room/5");
            Assert.Equal(1, crashed.ExitCode);
            Assert.Contains("Crash System.IndexOutOfRangeException", crashed.Errors);
            Assert.Contains("attachments: " + S(34404), crashed.Errors);
            string log = Log(crashed, 4792);
            Assert.Contains("[AppCenter] Analytics event " + S(34728), log);
            Assert.Contains("[AppCenter] Analytics event " + S(42594), log);
        }

        [Fact]
        public async Task WithWifiOnTheTitleShowsTheBannerOfTheLocalServer()
        {
            byte[] image = File.ReadAllBytes(Path.Combine(System.AppContext.BaseDirectory, "Assets", "Content", "sprites", "table.png"));
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            try
            {
                int port = ((IPEndPoint)server.LocalEndpoint).Port;
                Task<string> request = Task.Run(() => ServeOnce(server, image));
                string data = DeviceRun.NewDataDir();
                Directory.CreateDirectory(Path.Combine(data, "shared_prefs"));
                File.WriteAllText(Path.Combine(data, "shared_prefs", S(4984) + ".xml"), "<?xml version='1.0' encoding='utf-8' standalone='yes' ?>\n<map>\n"
                    + "    <string name=\"banner_address\">http://127.0.0.1:" + port + "/banner?info=</string>\n</map>\n");

                DeviceRun off = DeviceRun.Start("wait 1 pace 1 screen", data);
                Assert.DoesNotContain(off.LastScreen, line => line.StartsWith("CCSprite - "));
                Assert.False(request.IsCompleted);

                DeviceRun on = DeviceRun.Start("wait 1 pace 1 screen", data, "--wifi", "on");
                Assert.Contains("CCSprite - 0 608 300 160", on.LastScreen);
                string requestLine = await request;
                Assert.StartsWith("GET /banner?info=", requestLine);
                Assert.Contains("1527205010", requestLine);
            }
            finally
            {
                server.Stop();
            }
        }

        // Answers one HTTP request with the image; returns its request line.
        private static string ServeOnce(TcpListener server, byte[] image)
        {
            using (TcpClient client = server.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string requestLine = reader.ReadLine();
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: image/png\r\nContent-Length: " + image.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(image, 0, image.Length);
                return requestLine;
            }
        }
    }
}
