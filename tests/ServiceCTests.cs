/*
 * Checks, in process, what the handlers marked on ServiceC do when IServiceC comes from the shared
 * container: caching of OperationG, logging of OperationH and the exception policy of OperationJ.
 * Output captures what an action writes to the console, and Count tallies a text's occurrences in
 * it.
 */
using System;
using System.IO;
using Unity;
using Xunit;

namespace LanviNix.WCFUnity.Sample.Tests
{
    public class ServiceCTests
    {
        readonly IServiceC serviceC = UnityServiceBehavior.Container.Resolve<IServiceC>();

        static string Output(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Console.Out is global; the finally restores it even when the action throws.
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        static int Count(string text, string part)
        {
            // Splitting "aXbX" on "X" gives three pieces, so two occurrences.
            return text.Split(new[] { part }, StringSplitOptions.None).Length - 1;
        }

        [Fact]
        public void OperationGRunsItsBodyOncePerArgument()
        {
            // New Guids keep results cached by earlier calls from answering these ones.
            string p = Guid.NewGuid().ToString();
            string q = Guid.NewGuid().ToString();
            string first = null, second = null;
            string output = Output(() =>
            {
                first = serviceC.OperationG(p);
                // A second resolved IServiceC still gets the cached value, because the cache is
                // shared by all wrapped objects and keyed by method and argument text.
                second = UnityServiceBehavior.Container.Resolve<IServiceC>().OperationG(p);
                serviceC.OperationG(q);
            });

            Assert.Equal(p, first);
            Assert.Equal(p, second);
            Assert.Equal(1, Count(output, "Operation G .( " + p + " )"));
            Assert.Equal(1, Count(output, "Operation G .( " + q + " )"));
        }

        [Fact]
        public void OperationHIsLoggedWithItsReturnValue()
        {
            int result = 0;
            string output = Output(() => result = serviceC.OperationH());

            Assert.Contains("Log: calling OperationH", output);
            Assert.Contains("Service C . Operation H .( ) Return " + result, output);
            Assert.Contains("Log: OperationH returned " + result, output);
        }

        [Fact]
        public void OperationJExceptionGoesThroughPolicyTestAndIsRethrown()
        {
            // The caller gets the original ApplicationException type back, after the policy line
            // is printed.
            string output = Output(() => Assert.Throws<ApplicationException>(() => serviceC.OperationJ(-1)));
            Assert.Contains("Exception policy test: System.ApplicationException", output);

            output = Output(() => serviceC.OperationJ(1));
            Assert.Contains("Service C . Operation J .( 1 )", output);
            Assert.DoesNotContain("Exception policy", output);
        }
    }
}
