/*
 * Runs the built sample program as a separate mono process and checks its console output. The
 * first test checks that services are built and their constructor calls happen in order, and that
 * each channel reaches its operations. The second holds port 8733 on loopback, the port these
 * tests expect the program's host to use, and checks that the program reports the failure, calls
 * no operation and still reaches its closing prompt.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

namespace LanviNix.WCFUnity.Sample.Tests
{
    // One class, so that the runs never share the port at once.
    public class ProgramTests
    {
        static string Run()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WCFUnity.Sample.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(start))
            {
                // Closing input at once means the program's closing wait for a key gets no input
                // instead of blocking the test.
                process.StandardInput.Close();
                // Output is read to its end before waiting, so a full pipe cannot stall the child;
                // the 60 s limit below then fails the test instead of hanging it.
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                return output;
            }
        }

        [Fact]
        public void MainCallsEveryOperationThroughUnityBuiltServices()
        {
            string output = Run();

            // Each "." stands for any one character and each \s+ for line breaks, so only the
            // order of messages is checked; the optional group allows a second ServiceC to be
            // built before one is injected into ServiceA.
            Assert.Matches(@"Build up Service C \s+Build up Service B \s+Service B constructor calling to serviceC.OperationG\s+"
                + @"Service C . Operation G .\( test \) Return test\s+Operation G calling operaton H\s+Service C . Operation H .\( \) Return \d+\s+"
                + @"Build up Service A\s+Service A constructor calling to serviceB.OperationD\s+Service B . Operation D .\( test1 , test2 \) \s+"
                + @"(Build up Service C \s+)?IServiceC injected to ServiceA parameter \s+Service A . Operation A \( \)\s+"
                + @"channel A calling to Operation B\s+Service A . Operation B . \( \d+ \) \s+"
                + @"channel A calling to Operation C\s+Service A . Operation C . \( channelA operation C \) ", output);
            // Matched apart from the first pattern, so the two channel sequences may appear in
            // either order.
            Assert.Matches(@"Service B . Operation D .\( channelB , operation D \) \s+channel B calling to Operation E\s+"
                + @"Service B . Operation E .\( \d+ , \d+ \) \s+channel B calling to Operation F\s+Service B . Operation F .\(  \) \s+"
                + @"Service B operation F calling to serviceC.OperationJ\s+Service C . Operation J .\( 1 \) \s+"
                + @"\*\*\* press any key to exit \.\.\. \*\*\*", output);
            // The body of OperationG with argument test prints only once in the whole run.
            Assert.Single(Regex.Matches(output, "Operation G .\\( test \\)"));
        }

        [Fact]
        public void MainReportsAHostThatCannotOpenAndCallsNoOperation()
        {
            TcpListener taken = new TcpListener(IPAddress.Loopback, 8733);
            taken.Start();
            try
            {
                string output = Run();

                Assert.DoesNotContain("channel A calling", output);
                Assert.Contains("Address already in use", output);
                Assert.Contains("*** press any key to exit ... ***", output);
            }
            finally
            {
                // Frees the port even when an assertion fails, so later runs can bind it.
                taken.Stop();
            }
        }
    }
}
