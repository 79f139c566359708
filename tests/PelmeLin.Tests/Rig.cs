using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)] // Forms keeps static state

namespace PelmeLin.Tests
{
    using Phone = PelmeLin.Phone.Phone;

    /// <summary>
    /// The shop's server stand-in (with an optional change to its catalogue), the proxy that sends
    /// the app's made-up hosts to it, its console (the OTPs), a temp folder, on demand an FTP
    /// server, and the phone a test drives.
    /// </summary>
    public sealed class Rig : IDisposable
    {
        public static readonly string Today = DateTime.Today.ToString("dd-MM-yyyy");
        private readonly WebApplication server;
        private readonly StringWriter console = new StringWriter();
        private readonly TextWriter oldOut = Console.Out;
        private readonly HttpClient http = new HttpClient();
        private readonly Process ftp;
        private readonly List<Phone> phones = new List<Phone>();

        public Rig(Action<JsonNode> tweak = null, bool ftp = false)
        {
            Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pelmelin-" + Guid.NewGuid().ToString("N")[..8])).FullName;
            FtpRoot = Directory.CreateDirectory(Path.Combine(Dir, "ftp")).FullName;
            Directory.CreateDirectory(Path.Combine(FtpRoot, "PROFILE"));
            Directory.CreateDirectory(Path.Combine(FtpRoot, "CORDERS"));
            var catalog = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "catalog.json")));
            tweak?.Invoke(catalog);
            var dataFile = Path.Combine(Dir, "catalog.json");
            File.WriteAllText(dataFile, catalog.ToJsonString());

            int ftpPort = FreePort();
            if (ftp)
            {
                this.ftp = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m pyftpdlib -p {ftpPort} -w -d {FtpRoot} -u shopftp -P shopftp123")
                    { RedirectStandardError = true, RedirectStandardOutput = true });
                this.ftp.BeginErrorReadLine(); // its log is not wanted
                this.ftp.BeginOutputReadLine();
                WaitFor(() => { try { using var c = new TcpClient("127.0.0.1", ftpPort); return true; } catch (SocketException) { return false; } }, "the FTP server");
            }

            Console.SetOut(TextWriter.Synchronized(console));
            server = PelmeLin.Server.ShopServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--ftproot", FtpRoot, "--ftpserver", "127.0.0.1:" + ftpPort }, dataFile);
            server.StartAsync().GetAwaiter().GetResult();
            Url = server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            HttpClient.DefaultProxy = new WebProxy(Url); // the app's hosts are made up
        }

        public string Dir { get; }
        public string FtpRoot { get; }
        public string Url { get; }
        public Phone Phone { get; private set; }

        /// <summary>What crashed in any phone this rig started.</summary>
        public List<Exception> Crashes => phones.SelectMany(p => p.Crashes).ToList();

        /// <summary>Starts a phone (a later one replaces the one before) and returns its first screen.</summary>
        public string Start(string id = "phone1", bool connected = true)
        {
            Phone?.Dispose();
            Phone = new Phone(id, Path.Combine(Dir, "phones", id));
            phones.Add(Phone);
            return Phone.Start(connected);
        }

        /// <summary>Runs the commands one by one; each must be understood. Returns the screen after the last.</summary>
        public string Do(params string[] commands)
        {
            string screen = null;
            foreach (var command in commands)
            {
                screen = Phone.Do(command);
                Assert.False(screen.StartsWith("error:"), $"{command} -> {screen}\n{Phone.Screen()}");
            }
            return screen;
        }

        /// <summary>Polls the screen until it holds text (timers, e.g. the OTP countdown).</summary>
        public string Until(string text, int seconds = 10)
        {
            string screen = "";
            WaitFor(() => (screen = Phone.Screen()).Contains(text), $"\"{text}\" on the screen", seconds);
            return screen;
        }

        /// <summary>The latest OTP the server sent for the device.</summary>
        public string Otp(string id)
        {
            var match = Regex.Matches(console.ToString(), $@"OTP for {Regex.Escape(id)}: (\d+)").LastOrDefault();
            Assert.True(match != null, "no OTP was sent for " + id);
            return match.Groups[1].Value;
        }

        /// <summary>Registers and confirms the device through the server, as the registration form would.</summary>
        public string Approved(string id = "phone1")
        {
            Get($"Register.aspx?unid={id}&mobno=9876543210&username=Ravi%20Kumar&email=ravi@mail.example&compname=Ravi%20Stores&par_add1=Market%20Yard&gstin=27ABCDE1234F1Z5&remarks=&regid=&apnsid=");
            Assert.Contains("\"result\":1", Get($"ChkOtp.aspx?unid={id}&otp={Otp(id)}"));
            return id;
        }

        /// <summary>
        /// Cuts the app off from the server (its requests fail as with no network) or joins it again. An
        /// HttpClient keeps the proxy of its first request: a page's own client fails only if that one does.
        /// </summary>
        public void Reachable(bool yes) => HttpClient.DefaultProxy = new WebProxy(yes ? Url : "http://127.0.0.1:" + FreePort());

        /// <summary>The server's answer to a page, e.g. "getCart.aspx?unid=phone1".</summary>
        public string Get(string page) => http.GetStringAsync(Url + "/adhoc/store/" + page).GetAwaiter().GetResult();

        public void Dispose()
        {
            Phone?.Dispose();
            server.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)server).Dispose();
            Console.SetOut(oldOut);
            if (ftp != null && !ftp.HasExited)
            {
                ftp.Kill();
                ftp.WaitForExit(5000);
            }
            ftp?.Dispose();
            try { Directory.Delete(Dir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void WaitFor(Func<bool> condition, string what, int seconds = 10)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, $"gave up waiting for {what}");
                Thread.Sleep(50);
            }
        }
    }
}
