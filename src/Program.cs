/*
 * Hosts ServiceA and ServiceB in-process, then calls them over WCF through client channels built
 * from the named endpoint configurations "clientA" and "clientB". The steps run in order: open
 * both hosts, create the channels, call all six contract operations, then close the factories
 * before the hosts. On failure, the code aborts whichever hosts exist, prints the error and waits
 * for input; the final block waits for one more line in every case.
 */
using System;
using System.ServiceModel;

namespace LanviNix.WCFUnity.Sample
{
    class Program
    {
        static void Main(string[] args)
        {
            // These are declared outside the try so both catch blocks can tell which hosts were
            // created and abort only those.
            ServiceHost serviceHostA = null;
            ServiceHost serviceHostB = null;
            try
            {

                serviceHostA = new ServiceHost(typeof(ServiceA));
                serviceHostB = new ServiceHost(typeof(ServiceB));

                // Both hosts must be listening before any channel call below, or those calls fail
                // with a communication error.
                serviceHostA.Open();
                serviceHostB.Open();

                 ChannelFactory<IServiceAContract>  channelFactoryA = new ChannelFactory<IServiceAContract>("clientA");
                 ChannelFactory<IServiceBContract> channelFactoryB = new ChannelFactory<IServiceBContract>("clientB");

                 IServiceAContract channelA = channelFactoryA.CreateChannel();
                 IServiceBContract channelB = channelFactoryB.CreateChannel();

                Random r = new Random();
                Console.WriteLine("channel A calling to Operation A");
                channelA.OperationA();

                Console.WriteLine("channel A calling to Operation B");
                // Random.Next returns a non-negative int, so these arguments are never below zero.
                channelA.OperationB(r.Next());

                Console.WriteLine("channel A calling to Operation C");
                channelA.OperationC("channelA operation C");

                Console.WriteLine("channel B calling to Operation D");
                channelB.OperationD("channelB","operation D");

                Console.WriteLine("channel B calling to Operation E");
                channelB.OperationE(r.Next(), r.Next());

                Console.WriteLine("channel B calling to Operation F");
                channelB.OperationF();

                // The client factories close first, so no channel is still open against a host
                // that is shutting down.
                channelFactoryA.Close();
                channelFactoryB.Close();
                serviceHostA.Close();
                serviceHostB.Close();


            }
            catch (CommunicationException e)
            {
                // Abort is used instead of Close because Close throws on a faulted host; the null
                // check covers a failure before the host was constructed.
                if (serviceHostA != null)
                    serviceHostA.Abort();
                if (serviceHostB != null)
                    serviceHostB.Abort();

                // Only the message is printed here, while the general handler below prints the
                // whole exception.
                Console.WriteLine(e.Message);
                Console.ReadLine();
            }
            catch (Exception e)
            {
                if (serviceHostA != null)
                    serviceHostA.Abort();
                if (serviceHostB != null)
                    serviceHostB.Abort();

                Console.WriteLine(e);
                Console.ReadLine();
            }
            finally
            {

                Console.WriteLine("\n*** press any key to exit ... ***\n");
                Console.ReadLine();
            }
        }
    }
}
