using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Dice.Tests
{
    /// <summary>
    /// The game's integration tests (the MonoBehaviours of 003_Dice/src that report through IntegrationTest),
    /// each run as its scene ran: the boot objects plus the test's MonoBehaviour on the engine stand-in, in a fresh
    /// Boot process (examples/Boot, --test NAME), against the server stand-in started here on a free loopback port
    /// and reached through http_proxy. The processes run side by side (each has its own data folder) and start
    /// together when the class does.
    /// </summary>
    public class IntegrationTests : IClassFixture<IntegrationTests.BootRuns>
    {
        private readonly BootRuns _runs;

        public IntegrationTests(BootRuns runs)
        {
            _runs = runs;
        }

        [Theory]
        [InlineData("AdjustInventoryTest")]
        [InlineData("AidEndpointTests")]
        [InlineData("AlertTests", Skip = "Needs its scene's AlertDialog view (Canvas/AlertDialog/Dialog/Title and Button): test scenes are not written")]
        [InlineData("AuthTests")]
        [InlineData("AwardsTests")]
        [InlineData("BotGameTurnsTests")]
        [InlineData("BuddiesRivalsTests")]
        [InlineData("ChatTests")]
        [InlineData("CommunityEventManagerTests")]
        [InlineData("ConfigTests")]
        [InlineData("CookieCutterTests")]
        [InlineData("CreateByUsernameTests", Skip = "Needs its scene's SearchBuddyUsernameViewModel (inspector field _searchBuddyUsernameViewModel): test scenes are not written")]
        [InlineData("CreateGameTests")]
        [InlineData("CreateRandomGameTests")]
        [InlineData("DLContentTests")]
        [InlineData("DMSTowerStateTests")]
        [InlineData("DMSTowerViewModelTests")]
        [InlineData("DiskBasedCacheTests")]
        [InlineData("DiskLRUCacheTests")]
        [InlineData("EventManagerTests")]
        [InlineData("EventsTests")]
        [InlineData("FadeStackTest", Skip = "Needs its scene's FadeStack (inspector field fadeStack): test scenes are not written")]
        [InlineData("FastPlayLeaderboardTests")]
        [InlineData("FastPlayManagerTests")]
        [InlineData("GameDtoTests")]
        [InlineData("GameListPresenceTests")]
        [InlineData("GameRollDataTests")]
        [InlineData("GameplayTests")]
        [InlineData("GamesTests")]
        [InlineData("GooglePlayReceiptTests")]
        [InlineData("IncentivizedAdTests", Skip = "Needs a rewarded video loaded by the ad network (AdsManager.IsIncentivizedAdAvailable): ads answer no ad here")]
        [InlineData("InventoryTests")]
        [InlineData("LRUCacheTests")]
        [InlineData("LeanplumTests")]
        [InlineData("LevelBadgeTests")]
        [InlineData("LevelUpOverlayViewModelTests")]
        [InlineData("LocalStorageTests")]
        [InlineData("MainMenuViewModelTests")]
        [InlineData("MarqueeTests")]
        [InlineData("MultipleVmTests", Skip = "Needs its scene's two views of TestViewModelA/B and their Buttons (inspector fields): test scenes are not written")]
        [InlineData("PVPWageringTests")]
        [InlineData("ProtobufTests")]
        [InlineData("PushApprovalTests")]
        [InlineData("RankedPlaySeasonsTests")]
        [InlineData("RewardsTests")]
        [InlineData("ScrollToMeTests", Skip = "Needs its scene's scroll view, ScrollToMe targets and midline (inspector fields): test scenes are not written")]
        [InlineData("StandingsViewModelTest")]
        [InlineData("StatsManagerTests")]
        [InlineData("StorefrontTests", Skip = "Needs its scene's StorefrontViewModel view (inspector field _storefrontViewModel): test scenes are not written")]
        [InlineData("SuggestedUsersTests")]
        [InlineData("TextTests")]
        [InlineData("TextureManagerTests")]
        [InlineData("ToasterTests")]
        [InlineData("TournamentCellViewModelTests")]
        [InlineData("TournamentLeaderboardCellViewModelTests")]
        [InlineData("TournamentLeaderboardViewModelTests")]
        [InlineData("TournamentLobbyMainMenuCellViewModelTests")]
        [InlineData("TournamentMainMenuCellViewModelTests")]
        [InlineData("TournamentManagerTests")]
        [InlineData("TournamentSeasonsCellViewModelTests", Skip = "Needs its scene's SeasonsLeaderboardViewModel (the cells read it as a service): test scenes are not written")]
        [InlineData("TournamentViewModelTests")]
        [InlineData("TowersTests")]
        [InlineData("TreeClimbTests")]
        [InlineData("VanityItemManagerTests")]
        [InlineData("ViewStackTests", Skip = "Needs its scene's TestViewModel views (inspector field views): test scenes are not written")]
        public void SceneRunsToPass(string test)
        {
            // Blocks until this test's process has ended; its run has been under way since the
            // fixture was built.
            BootRuns.Outcome outcome = _runs.Of(test);
            Assert.True(outcome.ExitCode == 0, outcome.Output);
        }

        /// <summary>The server stand-in and one Boot process per test that is not skipped.</summary>
        public sealed class BootRuns : IDisposable
        {
            // The test's own 60 s, plus the process start and the boot.
            private static readonly TimeSpan ProcessTimeout = TimeSpan.FromSeconds(90);

            /// <summary>
            /// Stopped only in Dispose, once every test has waited for its run.
            /// </summary>
            private readonly GameServer.Server _server = new GameServer.Server();
            /// <summary>
            /// One task per test name that is not skipped, keyed by that name.
            /// </summary>
            private readonly Dictionary<string, Task<Outcome>> _runs;

            public sealed class Outcome
            {
                public int ExitCode;
                public string Output;
            }

            public BootRuns()
            {
                int port = FreePort();
                _server.Start(port);
                // At least two processes at a time, or one per processor when there are more: on a
                // 4-core machine four Boot runs go at once and the rest wait.
                var gate = new SemaphoreSlim(Math.Max(2, Environment.ProcessorCount));
                // The names come from the theory's own InlineData attributes, so that list is the
                // only place to add a test; skipped entries get no process, and the first data
                // value is the name.
                MethodInfo theory = typeof(IntegrationTests).GetMethod(nameof(SceneRunsToPass));
                _runs = theory.GetCustomAttributes<InlineDataAttribute>()
                    .Where(a => a.Skip == null)
                    .Select(a => (string)a.GetData(theory).First()[0])
                    .ToDictionary(name => name, name => Task.Run(async () =>
                    {
                        await gate.WaitAsync();
                        try
                        {
                            // Run blocks its pool thread for the whole life of the process, and
                            // the semaphore slot is released even if it throws.
                            return Run(name, port);
                        }
                        finally
                        {
                            gate.Release();
                        }
                    }));
            }

            public Outcome Of(string test)
            {
                // Only names with a started run are in the dictionary, and xUnit never calls this
                // for skipped cases.
                return _runs[test].GetAwaiter().GetResult();
            }

            private static int FreePort()
            {
                // Binding port 0 lets the OS choose a free port, which is released again for the
                // server to take.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                return port;
            }

            private static Outcome Run(string test, int port)
            {
                // Uses the dotnet host named by DOTNET_HOST_PATH when it is set, otherwise dotnet
                // from the PATH, to run Boot.dll from this test's output folder.
                var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false
                };
                start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Boot.dll"));
                start.ArgumentList.Add("--test");
                start.ArgumentList.Add(test);
                foreach (string name in new[] { "HTTP_PROXY", "HTTPS_PROXY", "no_proxy", "NO_PROXY", "all_proxy", "ALL_PROXY" })
                {
                    start.Environment.Remove(name);
                }
                start.Environment["http_proxy"] = "http://127.0.0.1:" + port;
                start.Environment["https_proxy"] = "http://127.0.0.1:" + port;
                // SSL_CERT_FILE points the child's certificate checks at the file GameServer.Proxy
                // gives for this port.
                start.Environment["SSL_CERT_FILE"] = GameServer.Proxy.CertificateFile(port);

                var output = new StringBuilder();
                using (var process = new Process { StartInfo = start })
                {
                    // Stdout and stderr lines arrive through separate events, so both append under
                    // a lock on the same builder; the null Data that marks the end of a stream is
                    // skipped.
                    DataReceivedEventHandler collect = (sender, e) =>
                    {
                        if (e.Data != null)
                        {
                            lock (output)
                            {
                                output.AppendLine(e.Data);
                            }
                        }
                    };
                    process.OutputDataReceived += collect;
                    process.ErrorDataReceived += collect;
                    process.Start();
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    // On timeout the whole process tree is killed and the outcome gets exit code
                    // -1 and a note of the limit, so the test fails with a reason instead of
                    // hanging.
                    if (!process.WaitForExit((int)ProcessTimeout.TotalMilliseconds))
                    {
                        process.Kill(true);
                        process.WaitForExit();
                        return new Outcome { ExitCode = -1, Output = "Boot --test " + test + " did not end in " + ProcessTimeout.TotalSeconds + " s\n" + Tail(output) };
                    }
                    // The second wait, without a timeout, lets the asynchronous stdout and stderr
                    // readers finish, so Tail sees every line.
                    process.WaitForExit();
                    return new Outcome { ExitCode = process.ExitCode, Output = Tail(output) };
                }
            }

            /// <summary>The verdict line of Boot first, then the last lines the scene logged.</summary>
            private static string Tail(StringBuilder output)
            {
                string[] lines;
                lock (output)
                {
                    lines = output.ToString().Split('\n');
                }
                // The verdict is the last line starting with PASS or FAIL; the tail is the last 60
                // lines, so of 200 lines it skips the first 140, and a shorter log is shown whole.
                string verdict = lines.LastOrDefault(l => l.StartsWith("PASS ") || l.StartsWith("FAIL ")) ?? "(no verdict)";
                return verdict + "\n--- last lines of the run:\n" + string.Join("\n", lines.Skip(Math.Max(0, lines.Length - 60)));
            }

            public void Dispose()
            {
                // xUnit disposes the fixture after the class's tests have each waited for their
                // run, so the server stops once no started process still needs it.
                _server.Stop();
            }
        }
    }
}
