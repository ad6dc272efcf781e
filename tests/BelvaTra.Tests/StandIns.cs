using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BelvaTra;
using CalnoTia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelvaTra.Tests
{
    /// <summary>A stand-in of stubs/ run as a peer process; its output is kept line by line.</summary>
    public sealed class StandIn : IDisposable
    {
        public static readonly string Root = FindRoot();
        private readonly Process process;
        private readonly List<string> lines = new List<string>();

        public StandIn(string name, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono",
                Path.Combine(Root, "stubs", name, "bin", "Debug", "net48", name + ".exe") + " " + args)
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true,
            };
            process = Process.Start(info);
            // Read on a thread of its own: an asynchronous read would hold one of the few pool
            // threads that Mono starts with, which TcpHelper's one-second connect wait needs.
            new Thread(() =>
            {
                string line;
                while ((line = process.StandardOutput.ReadLine()) != null) lock (lines) lines.Add(line);
            }) { IsBackground = true }.Start();
            WaitFor("listening");
        }

        private static string FindRoot()
        {
            string dir = Path.GetDirectoryName(typeof(StandIn).Assembly.Location);
            while (!File.Exists(Path.Combine(dir, "build.sh"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public void Send(string command)
        {
            process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
        }

        /// <summary>The first line, from index 'from' on, that holds the text.</summary>
        public string WaitFor(string text, int from = 0, int timeoutMs = 15000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < timeoutMs)
            {
                lock (lines)
                {
                    string found = lines.Skip(from).FirstOrDefault(l => l.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
                    if (found != null) return found;
                }
                // Cards update through Control.Invoke, so the test thread keeps pumping messages.
                Application.DoEvents();
                Thread.Sleep(50);
            }
            throw new TimeoutException("no '" + text + "' in:\n" + string.Join("\n", Lines.Skip(from)));
        }

        public int Count { get { lock (lines) return lines.Count; } }

        public List<string> Lines { get { lock (lines) return new List<string>(lines); } }

        /// <summary>Sends a command and returns the first new line that holds the text.</summary>
        public string Ask(string command, string text, int timeoutMs = 15000)
        {
            int from = Count;
            Send(command);
            return WaitFor(text, from, timeoutMs);
        }

        public void Dispose()
        {
            try { process.Kill(); } catch (InvalidOperationException) { }
        }
    }

    public static class Helpers
    {
        public static BCMMainService Service { get { return BCSingleton<BCMMainService>.Get(); } }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length
                    && m.GetParameters().Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(ok => ok))
                .Invoke(target, args);
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .GetValue(target);
        }

        public static void WaitUntil(Func<bool> condition, int timeoutMs = 15000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs) throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }
    }

    /// <summary>
    /// One server stand-in (port 10091) and one printer stand-in (port 9201) for the whole run;
    /// the agent's server is set to them, and no printer is registered at the start.
    /// </summary>
    public sealed class Peers : IDisposable
    {
        public const string Serial = "STANDIN0001";
        public const string Model = "SLP-STANDIN";
        public readonly StandIn Server = new StandIn("ServerStandIn", "10091");
        public readonly StandIn Printer = new StandIn("PrinterStandIn", "9201 " + Model + " " + Serial + " 30");

        public Peers()
        {
            // Tests run on several runner threads that stop pumping when they end; without this a
            // control created in one test leaves its thread's context to later async work.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            // The runner's threads come from the pool; TcpHelper's one-second connect wait needs
            // a free pool thread to complete in.
            ThreadPool.SetMinThreads(16, 16);
            Environment.SetEnvironmentVariable("BELVATRA_PRINTERS", "127.0.0.1:9201");
            Helpers.Service.Settings.SaveServerInfo("127.0.0.1", "10091");
            Helpers.Service.InitDeviceList();
            Helpers.Service.DeviceList.RemoveAll();
            Helpers.Service.UpdateServerState();
        }

        /// <summary>Registers the printer stand-in and starts its service, as jobs 4 and 5 do.</summary>
        public DeviceManager LoggedIn()
        {
            DeviceManager dm = Helpers.Service.DeviceList[Serial];
            if (dm != null && dm.ServerConnected) return dm;
            if (dm == null)
            {
                // Added the way job 4 adds it, through the add panel.
                DeviceInfo devInfo = new DeviceInfo { PortType = DeviceProtocolCode.ETHERNET, PortName = "127.0.0.1:9201" };
                UC_DeviceAddPanel panel = new UC_DeviceAddPanel();
                panel.setInfo(ref devInfo);
                Helpers.Call(panel, "btn_ok_Click", null, EventArgs.Empty);
                Assert.NotNull(Helpers.Service.DeviceList[Serial]);
            }
            else
            {
                Helpers.Service.DeviceList.StopService(Serial);
                RelayReleased();
            }
            int from = Server.Count;
            Assert.True(Helpers.Service.DeviceList.RunService(Serial));
            Server.WaitFor(Serial + " logged in", from);
            dm = Helpers.Service.DeviceList[Serial];
            Helpers.WaitUntil(() => dm.ServerConnected);
            return dm;
        }

        /// <summary>Forgets the printers in memory, as a restart does; the registry keeps them.</summary>
        public void Restart()
        {
            Helpers.Service.DeviceList.StopServiceAll();
            Helpers.Field<List<DeviceManager>>(Helpers.Service.DeviceList, "devices").Clear();
            RelayReleased();
        }

        /// <summary>
        /// A stopped relay's listener thread lets go of port 9100 a moment later; a relay started
        /// before that cannot bind, and the test host hides the thread's exception.
        /// </summary>
        private static void RelayReleased()
        {
            Helpers.WaitUntil(() =>
            {
                TcpListener probe = new TcpListener(IPAddress.Any, 9100);
                try { probe.Start(); probe.Stop(); return true; }
                catch (SocketException) { return false; }
            });
        }

        public void Dispose()
        {
            Helpers.Service.DeviceList.RemoveAll();
            Server.Dispose();
            Printer.Dispose();
        }
    }

    [CollectionDefinition("peers")]
    public class PeersCollection : ICollectionFixture<Peers> { }
}
