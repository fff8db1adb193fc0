/*
 * Defines the contract for service B and an implementation that depends on IServiceC. Its
 * injection constructor calls OperationG twice with the same argument while the object is being
 * built. OperationF forwards to OperationJ with a positive value.
 */
using System;
using System.ServiceModel;
using Unity;

namespace LanviNix.WCFUnity.Sample
{
    [ServiceContract]
    public interface IServiceBContract
    {
        [OperationContract]
        void OperationD(String p1, String p2);
        [OperationContract]
        void OperationE(int p1, int p2);
        [OperationContract]
        void OperationF();
    }

    [ServiceBehavior]
    public class ServiceB :  IServiceBContract
    {

        IServiceC serviceC;

        /// <summary>
        /// This constructor leaves serviceC null, so OperationF only works on an instance built
        /// through the injection constructor below.
        /// </summary>
        public ServiceB(){}


        [InjectionConstructor]
        public ServiceB(IServiceC serviceC)
        {
            Console.WriteLine("Build up Service B ");
            this.serviceC = serviceC;
            Console.WriteLine("Service B constructor calling to serviceC.OperationG");
            this.serviceC.OperationG("test");
            // Because the second call repeats the first exactly, the caching handler on
            // ServiceC.OperationG can answer it from its cache when the call is intercepted, so
            // its output may print only once.
            this.serviceC.OperationG("test");
        }

        #region IServiceBContract Members

        public void OperationD(string p1, string p2)
        {
            Console.WriteLine("Service B . Operation D .( " + p1 + " , " + p2 + " ) ");
        }

        public void OperationE(int p1, int p2)
        {
            Console.WriteLine("Service B . Operation E .( " + p1.ToString() + " , " + p2.ToString() + " ) ");
        }

        public void OperationF()
        {
            Console.WriteLine("Service B . Operation F .(  ) ");
            Console.WriteLine("Service B operation F calling to serviceC.OperationJ");
            // With an argument of 1, the negative-input check in OperationJ never throws.
            serviceC.OperationJ(1);
        }

        #endregion
    }
}
