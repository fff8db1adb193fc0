/*
 * Defines the three-operation WCF contract for service A and an implementation whose operations
 * only print their arguments. A Unity container building ServiceA picks the constructor marked
 * InjectionConstructor. That constructor stores the service B dependency and calls its OperationD
 * straight away. The container then fills the service C dependency through the setter marked
 * Dependency.
 */
using System;
using System.ServiceModel;
using Unity;

namespace LanviNix.WCFUnity.Sample
{
    [ServiceContract]
    public interface IServiceAContract
    {
        [OperationContract]
        void OperationA();
        [OperationContract]
        void OperationB(int p);
        [OperationContract]
        void OperationC(String p);
    }

    [ServiceBehavior]
    public class ServiceA : IServiceAContract
    {
        IServiceBContract serviceB;

        IServiceC serviceC;
        
        /// <summary>
        /// The parameterless constructor leaves both dependency fields null.
        /// </summary>
        public ServiceA(){}


        [InjectionConstructor]
        public ServiceA(IServiceBContract serviceB)
        {
            Console.WriteLine("Build up Service A");
            
            this.serviceB = serviceB;
            Console.WriteLine("Service A constructor calling to serviceB.OperationD");
            this.serviceB.OperationD("test1","test2");
        }

        /// <summary>
        /// The property is set-only, so Unity can inject into it but nothing can read it back
        /// through it.
        /// </summary>
        [Dependency]
        public IServiceC ServiceC
        {
            set
            {
                serviceC = value;
                Console.WriteLine("IServiceC injected to ServiceA parameter ");

            }
        }

        #region IServiceAContract Members

        public void OperationA()
        {
                Console.WriteLine("Service A . Operation A ( )" );
        }

        public void OperationB(int p)
        {
            Console.WriteLine("Service A . Operation B . ( " + p.ToString() + " ) ");
        }

        public void OperationC(String p)
        {
            Console.WriteLine("Service A . Operation C . ( " + p + " ) ");
        }

        #endregion
    }
}
