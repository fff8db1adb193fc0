/*
 * Defines the IServiceC dependency and an implementation whose methods carry Enterprise Library
 * policy-injection call handlers: caching on OperationG, logging on OperationH and exception
 * handling on OperationJ. These handlers act only when calls go through an intercepted instance.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.PolicyInjection.CallHandlers;


namespace LanviNix.WCFUnity.Sample
{
   public interface IServiceC
    {
        String OperationG(String p);
        int OperationH();
        void OperationJ(int p);
    }

   public class ServiceC:IServiceC
    {
       public ServiceC(){
           Console.WriteLine("Build up Service C ");
       }

       #region IServiceC Members
       
       /// <summary>
       /// The arguments give the cache expiration as hours, minutes and seconds, which here is ten
       /// minutes.
       /// </summary>
       [CachingCallHandler(0,10,0)]
       public String OperationG(String p)
       {
           Console.WriteLine("Service C . Operation G .( " + p + " ) Return "+ p);
           Console.WriteLine("Operation G calling operaton H");
           // The random result is discarded, and OperationG returns its input unchanged, which is
           // the value the cache keeps.
           OperationH();
           return p;
       }

       [LogCallHandler]
       public int OperationH()
       {
           Random r = new Random();
           int a = r.Next();
           Console.WriteLine("Service C . Operation H .( ) Return " + a.ToString());
           return a;
       }

       [ExceptionCallHandler("test")]
       public void OperationJ(int p)
       {
           Console.WriteLine("Service C . Operation J .( " + p.ToString() + " ) ");
           // Only negative input throws, and the exception goes to the exception policy named in
           // the handler attribute above.
           if (p < 0)
           {
               throw new ApplicationException();
           }
       }

       #endregion
    }
}
